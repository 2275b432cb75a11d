// The library's example: parses its switches with CmdLineTools, logs through Logger into a
// FileLogger, and writes every folder that EnvPaths knows into that log.
using GarreTro;
using static GarreTro.CmdLineTools;

var switches = new ArgContainer<Switch>
{
    [Switch.Log] = new ArgHandler("log", (handler, value) => !string.IsNullOrWhiteSpace(value), "log:<file>, the file that gets the folder list"),
};

if (!ParseArgs(args, switches.Values, Console.Error.WriteLine) || !switches[Switch.Log].IsValid)
{
    Console.Error.WriteLine("Usage: GarreTro.Example log:<file>");
    Console.Error.Write(switches.HelpText);
    return 1;
}

string logFile = switches[Switch.Log].Value!;
Logger.Factory.AddLogger(new FileLogger(logFile, clear: true));
EnvPaths.Test();
Logger.Flush();

Console.WriteLine($"Wrote the folder list to {Path.GetFullPath(logFile)}");
return 0;

enum Switch
{
    Log,
}
