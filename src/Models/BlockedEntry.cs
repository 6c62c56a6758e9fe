using System;

namespace AntiLoggerGlobal.Models
{
    /// <summary>
    /// A blocked threat with the name its file was renamed to.
    /// </summary>
    public class BlockedEntry : ThreatEntry
    {
        public string? BlockedFilename { get; set; }

        public DateTime BlockDate { get; set; }

        public BlockedEntry()
        {
        }

        public BlockedEntry(ThreatEntry? entry)
        {
            if (entry != null)
            {
                this.Name = entry.Name;
                this.Path = entry.Path;
                this.Description = entry.Description;
            }
        }
    }
}
