/*
 * Kinds of message a FileToolsLog handler receives: ordinary or error.
 */
namespace GarreTro;

public enum FileToolsMsgType
{
    Normal,
    Error,
}
