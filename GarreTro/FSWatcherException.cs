/*
 * Handler signature that hands an exception to listeners, with its sender.
 */
namespace GarreTro;

public delegate void FSWatcherException(object sender, Exception ex);
