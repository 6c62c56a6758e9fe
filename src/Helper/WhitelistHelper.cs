/*
 * Stores and loads a Whitelist object as JSON in Whitelist.json under the application's local
 * app-data folder, and holds a fixed list of process names. The methods are static and take the
 * application data and the logger as arguments. Save errors are logged and swallowed, while a
 * missing file on load gives null.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AntiLoggerGlobal.Enums;
using AntiLoggerGlobal.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace AntiLoggerGlobal.Helper
{
    public class WhitelistHelper
    {
        private const string fileName = "Whitelist.json";
        /// <summary>
        /// The list is public, static and mutable, so a change made by any caller is seen by all
        /// others for the rest of the run.
        /// </summary>
        public static List<string> InternalProcessWhitelist = new List<string>()
        {
            // default processes that should greater no problems on startup
            @"svchost",
            @"explorer",
            @"System",
            @"winlogon",
            @"wininit",
            @"audiodg",
            @"conhost",
            @"MSCamS64",
            @"naPrdMgr",
            @"OSPPSVC",
            @"PresentationFontCache",
            @"SearchIndexer",
            @"services",
            @"smss",
            @"spoolsv",
            @"System Idle Process",
            @"UNS",
            @"WmiApSrv",
            @"WmiPrvSE",
            @"wmpnetwk",
            @"WUDFHost",
            @"taskmgr",
            @"iexplore",
            @"MsPMSPSv",
            @"mdm",
            @"lsass",
            @"csrss",
        };

        /// <summary>
        /// Any write error is logged and swallowed, so the caller cannot tell whether the whitelist
        /// was saved.
        /// </summary>
        public static void SaveWhitelist(Whitelist whitelist, AppInformation appInfo, IAbLog log)
        {
            try
            {
                SerializationHelper.JsonSerializeToFile(whitelist, Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), fileName));
            }
            catch (Exception e)
            {
                log.Error("Not able to save current whitelist.");
                log.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns null only when the file is missing; other errors, such as malformed JSON, reach
        /// the caller.
        /// </summary>
        public static Whitelist? LoadLocalWhitelist(AppInformation appInfo, IAbLog log)
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<Whitelist>(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), fileName));
            }
            catch (FileNotFoundException e)
            {
                log.Error("Whitelist is locally not available");
                log.Error(e.Message);
                return null;
            }
        }
    }
}
