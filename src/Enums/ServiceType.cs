/*
 * Names the two kinds of service a value can stand for: Scan or BrowserExtension.
 */
namespace AntiLoggerGlobal.Enums
{
    public enum ServiceType
    {
        Scan,
        BrowserExtension
    }
}
