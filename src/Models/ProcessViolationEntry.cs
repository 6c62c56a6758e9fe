namespace AntiLoggerGlobal.Models
{
    /// <summary>
    /// A process with repeated violations, stored in rpblacklist.json.
    /// </summary>
    public class ProcessViolationEntry
    {
        public string ProcessName { get; set; } = string.Empty;

        public int BlacklistingCount { get; set; }

        public bool IsReported { get; set; }
    }
}
