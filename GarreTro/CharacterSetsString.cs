namespace GarreTro;

public static class CharacterSetsString
{
    /// <summary>
    /// Line breaks for string.Split; "\r\n" comes first so it is taken as one break, not two.
    /// </summary>
    public static readonly string[] Linefeeds = ["\r\n", "\n", "\r"];
}
