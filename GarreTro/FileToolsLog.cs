/*
 * Handler signature for log messages, each tagged with a FileToolsMsgType.
 */
namespace GarreTro;

public delegate void FileToolsLog(FileToolsMsgType type, string msg);
