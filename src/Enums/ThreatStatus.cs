/*
 * Holds a threat's handling state; the helpers set IsBlocked or IsIgnored.
 */
namespace AntiLoggerGlobal.Enums
{
    public enum ThreatStatus
    {
        IsUnhandled,
        IsIgnored,
        IsBlocked,
        IsStopped,
        Reset
    }
}
