/*
 * Names the actions a user can apply to a threat entry.
 */
namespace AntiLoggerGlobal.Enums
{
    public enum ThreatOperation
    {
        Ignore,
        Unignore,
        Block,
        Unblock,
        OpenInBrowser
    }
}
