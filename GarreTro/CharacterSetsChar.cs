/*
 * Shared character sets: the quote marks and the whitespace characters.
 */
namespace GarreTro;

public static class CharacterSetsChar
{
    public static readonly char[] Quotes = ['"', '\''];
    public static readonly char[] WhiteSpace = [' ', '\t', '\r', '\n', '\v', '\f'];
}
