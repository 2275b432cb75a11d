/*
 * Identifies the log target; Logger's static methods always pass Main.
 */
namespace GarreTro;

public enum LoggerId
{
    Main,
}
