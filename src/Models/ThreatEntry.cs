using AntiLoggerGlobal.Enums;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace AntiLoggerGlobal.Models
{
    /// <summary>
    /// A suspicious program as it is ignored or blocked; stored in Ignorelist.json and blocked.json.
    /// </summary>
    public class ThreatEntry
    {
        public string Name { get; set; } = string.Empty;

        public string Path { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public ThreatStatus Status { get; set; }

        /// <summary>
        /// The running process of the program, if any; not stored.
        /// </summary>
        [JsonIgnore]
        public Process? Process { get; set; }
    }
}
