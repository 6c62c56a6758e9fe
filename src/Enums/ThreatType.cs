/*
 * Sorts threats into kinds, with None as the default value.
 */
namespace AntiLoggerGlobal.Enums
{
    public enum ThreatType
    {
        None,
        KeyLogger,
        ClipboardMonitor,
        Extension,
        Others
    }
}
