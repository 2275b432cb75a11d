/*
 * Handler signature that hands a text message to listeners, with its sender.
 */
namespace GarreTro;

public delegate void FSWatcherLogging(object sender, string msg);
