using System.Collections.Generic;

namespace AntiLoggerGlobal.Models
{
    /// <summary>
    /// The user whitelist saved as Whitelist.json: process names, as in WhitelistHelper.InternalProcessWhitelist.
    /// </summary>
    public class Whitelist
    {
        public List<string> ProcessNames { get; set; } = new List<string>();
    }
}
