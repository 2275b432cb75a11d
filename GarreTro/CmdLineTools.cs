/*
 * Parses command-line arguments of the form key or key:value against a set of ArgHandler objects.
 * For each handler it records whether the key was seen, what value came with it and whether its
 * check delegate accepted that value. ParseArgs changes the handlers passed in, so callers read
 * Found, Value, Result or IsValid from those same objects afterwards. ArgContainer keeps handlers
 * keyed by an enum and builds an aligned help listing from their keys and one-line help texts.
 */
using System.Linq.Expressions;
using System.Text;

namespace GarreTro;

public static class CmdLineTools
{
    public static bool ParseArgs(string[] args, IEnumerable<ArgHandler> handlers, Action<string>? errorLogger = null)
    {
        if (args == null || handlers == null) return false;

        var result = true;

        // Keys are trimmed and lower-cased, so matching ignores case; if two handlers share a
        // normalized key, the later one replaces the earlier.
        var argHandlers = new Dictionary<string, ArgHandler>();
        foreach (var handler in handlers)
        {
            argHandlers[handler.Key.Trim().ToLower()] = handler;
        }

        foreach (var arg in args)
        {
            // Only the first colon splits, so "path:C:\x" gives key "path" and value "C:\x". With
            // no colon, idx becomes the length, the whole arg is the key and value stays null.
            var idx = arg.IndexOf(':');
            if (idx < 0)
            {
                idx = arg.Length;
            }

            var key = arg.Substring(0, idx).Trim().ToLower();
            string? value = null;
            if (idx < arg.Length)
            {
                value = arg.Substring(idx + 1).Trim();
                // "verbose:" and "verbose" both end up with a null value.
                if (value == "")
                {
                    value = null;
                }
            }

            if (!argHandlers.ContainsKey(key))
            {
                errorLogger?.Invoke("Invalid parameter: " + arg);
                result = false;
                continue;
            }

            var handler = argHandlers[key];
            handler.Found = true;

            // A flag handler (one with no delegate) that is given a value stops parsing, and later
            // args are never looked at. Unknown keys and failed checks continue with the next arg
            // instead.
            if (handler.Handler == null && value != null)
            {
                errorLogger?.Invoke("This arg does not take a value: " + arg);
                result = false;
                break;
            }
            handler.Value = value;
            // A handler with no delegate counts as accepted. The delegate receives the handler
            // itself, so it can store parsed data in UserData.
            handler.Result = handler.Handler?.Invoke(handler, value) ?? true;
            if (!handler.Result)
            {
                errorLogger?.Invoke("Could not verify parameter: " + arg);
                result = false;
                continue;
            }

        }
        return result;
    }

    public class ArgContainer<TArgCode> : Dictionary<TArgCode, ArgHandler> where TArgCode : struct, Enum
    {
        public string HelpText
        {
            get
            {
                var length = 0;
                foreach (var arg in Values)
                {
                    // Only Values are read, so the enum keys never appear in the text. Keys "in"
                    // and "output" give a width of 6, producing "in     - ...".
                    if (arg.Key.Length > length)
                    {
                        length = arg.Key.Length;
                    }
                }

                var bld = new StringBuilder();

                foreach (var arg in Values)
                {
                    bld.AppendLine($"{arg.Key.PadRight(length)} - {arg.HelpTextOneLine}");
                }

                return bld.ToString();
            }
        }

    }

    public class ArgHandler
    {
        public string Key { get; }
        public Func<ArgHandler, string, bool>? Handler { get; }
        public string? HelpTextOneLine { get; }

        /// <summary>
        /// True only after ParseArgs saw the key and its check passed, or the handler had no check.
        /// </summary>
        public bool IsValid => Found && Result;
        public bool Found { get; set; } = false;
        public bool Result { get; set; } = false;
        public string? Value { get; set; } = null;
        public object? UserData { get; set; } = null;

        public ArgHandler(string key, Func<ArgHandler, string, bool> handler, string? helpTextOneLine = null)
        {
            Key = key;
            Handler = handler;
            HelpTextOneLine = helpTextOneLine;
        }

        public ArgHandler(string key, string? helpTextOneLine = null)
        {
            Key = key;
            Handler = null;
            HelpTextOneLine = helpTextOneLine;
        }
    }
}
