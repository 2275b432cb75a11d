/*
 * Covers the command-line parser, StringTools text and number helpers, regex capture, EnumTools
 * and the As conversion. ArgContainer maps each Switch value to an ArgHandler; ParseArgs fills in
 * each handler's Found, IsValid and Value, and reports errors through an optional callback. The
 * other facts call one helper per assertion with inputs chosen to reach its edge cases.
 */
using System.Text.RegularExpressions;
using GarreTro;
using static GarreTro.CmdLineTools;

namespace GarreTro.Tests;

public class TextToolsTests
{
    private enum Switch { Out, Quiet, Count }

    /// <summary>
    /// A handler made with a validator takes a value and passes it to the validator; quiet has none
    /// and accepts no value.
    /// </summary>
    private static ArgContainer<Switch> Switches() => new()
    {
        [Switch.Out] = new ArgHandler("out", (handler, value) => value != null, "output file"),
        [Switch.Quiet] = new ArgHandler("quiet", "no output"),
        [Switch.Count] = new ArgHandler("count", (handler, value) => value.IsIntNumber(), "how many"),
    };

    [Fact]
    public void ParseArgsSplitsAtTheFirstColonAndHelpTextLinesUpTheKeys()
    {
        var switches = Switches();

        // Keys are matched without regard to case or the surrounding spaces, and the split is at
        // the first colon, so c:\x stays whole.
        bool ok = ParseArgs([" OUT:c:\\x ", "quiet"], switches.Values);

        Assert.True(ok);
        Assert.True(switches[Switch.Out].IsValid);
        Assert.Equal("c:\\x", switches[Switch.Out].Value);
        Assert.True(switches[Switch.Quiet].IsValid);
        Assert.False(switches[Switch.Count].Found);
        // Keys are padded to the longest one, quiet with five letters, before " - " and the
        // description.
        Assert.Equal($"out   - output file{Environment.NewLine}quiet - no output{Environment.NewLine}count - how many{Environment.NewLine}",
            switches.HelpText);
    }

    [Fact]
    public void ParseArgsReportsUnknownSwitchesFailedHandlersAndStopsAtAnUnwantedValue()
    {
        var switches = Switches();
        var errors = new List<string>();

        // Parsing stops at quiet:yes, so out:file is never reached and out is not Found.
        bool ok = ParseArgs(["bogus", "count:x", "quiet:yes", "out:file"], switches.Values, errors.Add);

        Assert.False(ok);
        Assert.Equal(["Invalid parameter: bogus", "Could not verify parameter: count:x", "This arg does not take a value: quiet:yes"], errors);
        Assert.False(switches[Switch.Out].Found);
        // A null argument array makes ParseArgs return false.
        Assert.False(ParseArgs(null!, switches.Values));
    }

    [Fact]
    public void WildcardsBecomeAnchoredLazyPatterns()
    {
        // '*' becomes a lazy ".*?", '?' becomes ".", '.' is escaped, and the pattern is anchored
        // at both ends.
        string pattern = StringTools.WildcardToRegex("*.t?t");

        Assert.Equal(@"^.*?\.t.t$", pattern);
        Assert.Matches(pattern, "notes.txt");
        Assert.DoesNotMatch(pattern, "notes.text");
    }

    [Fact]
    public void BreakLineDrawsTheMessageOverAFixedLengthLine()
    {
        // By default the line is 25 characters long, with the message after three dashes and a
        // space and dashes filling the rest.
        Assert.Equal("--- Hi ------------------", StringTools.BreakLine(msg: "Hi"));
        // false turns off the fill after the message.
        Assert.Equal("--- Hi", StringTools.BreakLine('-', 25, "Hi", 3, false));
        // The result is cut at the length, so "=== Longer text" becomes nine characters.
        Assert.Equal("=== Longe", StringTools.BreakLine('=', 9, "Longer text", 3));
        // An indent equal to the length leaves no room for the message.
        Assert.Equal("-----", StringTools.BreakLine('-', 5, "Hi", 5));
    }

    [Fact]
    public void JoinElementsKeepsOneSeparatorAndResolvesDotsOnlyForPaths()
    {
        // Separators already on the elements are merged, so a single ";" stands between each pair.
        Assert.Equal("a;b;c", StringTools.JoinElements(";", "a;", ";b", "c"));
        // With ";" as the separator, ".." is kept as it is.
        Assert.Equal("a;..", StringTools.JoinElements(";", "a", ".."));
        Assert.Equal("/a/c", "/a/b".JoinToElement("/", "../c"));
        // "." segments are dropped.
        Assert.Equal("/a/b/c", StringTools.JoinElements("/", "/a/b/.", "./c"));
        // A blank element is left out.
        Assert.Equal("x", StringTools.JoinElements("/", " ", "x"));
    }

    [Fact]
    public void NaturalCompareOrdersDigitRunsByValue()
    {
        var list = new List<string> { "file10", "File2", "file1", "file2" };

        list.SortNatural();
        // The case-sensitive sort puts File2 ahead of the lowercase names, then compares digit
        // runs by value, so 2 comes before 10.
        Assert.Equal(["File2", "file1", "file2", "file10"], list);

        list.SortNaturalNoCase(descending: true);
        Assert.Equal("file10", list[0]);
        Assert.True(StringTools.NaturalCompareNoCase("ab", "abc") < 0);
        Assert.True(StringTools.NaturalCompareCase(null!, "a") < 0);
        // Digit runs compare by value, so 01 equals 1.
        Assert.Equal(0, StringTools.NaturalCompareCase("a01", "a1"));
        // Digit runs longer than a 32-bit int still compare by value.
        Assert.True(StringTools.NaturalCompareCase("log20271213140000", "log20251213140000") > 0);
    }

    [Fact]
    public void RemoveQuotesStripsMatchingQuotesAndTheLPrefix()
    {
        // A leading L before the quotes is removed as well.
        Assert.Equal("ab", StringTools.RemoveQuotes("L\"ab\"", false));
        // With true, the spaces inside the quotes are trimmed too.
        Assert.Equal("a b", StringTools.RemoveQuotes("' a b '", true));
        // Quotes that do not match are left in place.
        Assert.Equal("\"ab'", StringTools.RemoveQuotes("\"ab'", true));
        Assert.Equal("L'", StringTools.RemoveQuotes("L'", true));
    }

    [Fact]
    public void NumberParsingTakesHexAndDecimalForms()
    {
        // The 0x prefix, the h suffix and the &#x...; form (spaces around it allowed) all read as
        // hex; FFFFFFFF wraps to -1 as an int, and bad digits give 0.
        Assert.Equal(31, "0x1F".HexToInt());
        Assert.Equal(31, "1Fh".HexToInt());
        Assert.Equal(31u, " &#x1F; ".HexToUInt());
        Assert.Equal(-1, "FFFFFFFF".HexToInt());
        Assert.Equal(0, "0xZZ".HexToInt());
        Assert.Equal(-12, "-12".DecToInt());
        // A negative number gives 0 as an unsigned value.
        Assert.Equal(0u, "-12".DecToUInt());
        // IsDigits rejects a leading space, while IsUIntNumber accepts it.
        Assert.False(" 12".IsDigits());
        Assert.True(" 12".IsUIntNumber());
        Assert.True(".5".IsFPNumber());
        // A leading "." is accepted and a trailing one is not; an exponent is accepted only with
        // hasExponent.
        Assert.False("1.".IsFPNumber());
        Assert.True("1.5e-3".IsFPNumber(hasExponent: true));
    }

    [Fact]
    public void RegexToolsReturnTheGroupsOrEmptyStrings()
    {
        Assert.True("key=value".RegexCapture(@"(\w+)=(\w+)", out string key, out string value));
        Assert.Equal(("key", "value"), (key, value));

        // A pattern with no groups returns false and sets the output to an empty string.
        Assert.False("key=value".RegexCapture(@"\w+=\w+", out string capture));
        Assert.Equal(string.Empty, capture);

        // Gives the whole match first and then the group.
        Assert.True("a1b2".RegexMatchCapture(new Regex(@"b(\d)"), out string matched, out string digit));
        Assert.Equal(("b2", "2"), (matched, digit));
    }

    [Flags]
    private enum Access { None = 0, Read = 1, Write = 2 }

    private enum Color { Red = 1, Green = 2 }

    [Fact]
    public void ToEnumAcceptsDefinedValuesAndFlagCombinationsOnly()
    {
        Assert.True(EnumTools.ToEnum(2, out Color green));
        Assert.Equal(Color.Green, green);
        // 3 is not a defined Color, so the call returns false and the output takes the fallback
        // passed in.
        Assert.False(EnumTools.ToEnum(3, out Color notAColor, Color.Red));
        Assert.Equal(Color.Red, notAColor);
        Assert.True(EnumTools.ToEnum((byte)2, out Color fromByte));
        Assert.Equal(Color.Green, fromByte);

        // For a Flags enum a combination of defined bits is accepted; 7 also sets bit 4, which
        // Access does not define.
        Assert.True(EnumTools.ToEnum(3, out Access readWrite));
        Assert.Equal(Access.Read | Access.Write, readWrite);
        Assert.False(EnumTools.ToEnum((byte)7, out Access _));

        Assert.True(EnumTools.ToEnum("Read, Write", out Access parsed));
        Assert.Equal(readWrite, parsed);
        Assert.False(EnumTools.ToEnum("Blue", out Color _));
        // The names, separated by commas, in parentheses.
        Assert.Equal("(Red, Green)", EnumTools.BuildEnumList<Color>());
    }

    [Fact]
    public void AsConvertsStringsAndFallsBackToTheDefault()
    {
        Assert.Equal(12, "12".As<int>());
        // "dword:1" reads as true and "0" as false.
        Assert.True("dword:1".As<bool>());
        Assert.False("0".As<bool>());
        // A blank string falls back to the default passed in, as does a null object.
        Assert.Equal(5, " ".As(5));
        Assert.Equal("5", 5.As<string>());
        Assert.Equal(3, ((object?)null)!.As(3));
        // The string "true" throws FormatException instead of converting.
        Assert.Throws<FormatException>(() => "true".As<bool>());
    }
}
