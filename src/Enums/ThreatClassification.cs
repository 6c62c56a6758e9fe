/*
 * Grades a threat on five levels, with Unset as the default.
 */
namespace AntiLoggerGlobal.Enums
{
    public enum ThreatClassification
    {
        Unset,
        Neutral,
        Harmless,
        Dangerous,
        Critical
    }
}
