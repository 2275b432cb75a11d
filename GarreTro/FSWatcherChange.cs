/*
 * Handler signature for a watcher's change event, with sender and FSEventArgs.
 */
namespace GarreTro;

public delegate void FSWatcherChange(object sender, FSEventArgs e);
