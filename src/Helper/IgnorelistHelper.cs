/*
 * Keeps the ignored threat entries as a JSON list in Ignorelist.json under the application's local
 * app-data folder. Nothing is cached in memory: each public method reads the file again, changes
 * the list and writes all of it back through SaveList. AddItem spots duplicates by name, while
 * RemoveItem finds its entry by path, both ignoring case. A missing file means an empty list:
 * AddItem then creates it, GetList writes an empty one, and RemoveItem returns false.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AntiLoggerGlobal.Enums;
using AntiLoggerGlobal.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AntiLoggerGlobal.Helper
{
    public class IgnorelistHelper
    {
        private const string _fileName = "Ignorelist.json";

        private readonly IAbLog _log;
        private readonly string _filePath;

        public IgnorelistHelper(AppInformation appInfo, IAbLog log)
        {
            this._log = log;

            // The full file path is built once here, so later changes to the app-data location are
            // not seen by this instance.
            _filePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), _fileName);
        }

        /// <summary>
        /// Returns false both for a duplicate name and for a failed save, so callers cannot tell
        /// these two cases apart.
        /// </summary>
        public bool AddItem(ThreatEntry entry)
        {
            if (File.Exists(_filePath))
            {
                // Errors while reading the file, such as malformed JSON, are not caught here and
                // reach the caller.
                var ignoreList = SerializationHelper.JsonDeserializeFromFile<List<ThreatEntry>>(_filePath);

                // Check if already in list
                if (!ignoreList.Any(x => x.Name.Equals(entry.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    ignoreList.Add(entry);
                    // The status is set on the caller's object before the save, so it stays
                    // IsIgnored even when SaveList then fails.
                    entry.Status = ThreatStatus.IsIgnored;
                    if (!SaveList(ignoreList))
                    {
                        return false;
                    }

                    _log.Info($"Added {entry.Name} to ignorelist.");
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // With no file yet, a new list holding only this entry is written.
                entry.Status = ThreatStatus.IsIgnored;
                return SaveList(new List<ThreatEntry> { entry });
            }
        }

        public bool RemoveItem(ThreatEntry entry)
        {
            if (File.Exists(_filePath))
            {
                List<ThreatEntry> unignorelist = SerializationHelper.JsonDeserializeFromFile<List<ThreatEntry>>(_filePath);
                ThreatEntry? neededEntry;

                try
                {
                    // The match is by Path, so an entry added under one name is removed by its
                    // path, whatever its name.
                    neededEntry = unignorelist.Find(x => x.Path.Equals(entry.Path, StringComparison.OrdinalIgnoreCase));
                }
                catch (ArgumentNullException e)
                {
                    neededEntry = null;
                    _log.Error("Could not remove item " + entry.Name + " from ignore list, because the corresponding name could not be found in the json file.");
                    _log.Error(e.Message);

                    return false;
                }

                if (neededEntry != null)
                {
                    _log.Info("Intended entry name has been found in the json file");

                    unignorelist.Remove(neededEntry);
                    if (!SaveList(unignorelist))
                    {
                        return false;
                    }

                    _log.Info($"Removed {entry.Name} from ignorelist.");
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A missing file counts as nothing to remove, and no file is created.
                return false;
            }
        }

        /// <summary>
        /// Only a missing file is handled, by writing an empty list; other read errors reach the
        /// caller.
        /// </summary>
        public List<ThreatEntry> GetList()
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<List<ThreatEntry>>(_filePath);
            }
            catch (FileNotFoundException e)
            {
                _log.Error("Ignorelist is not available. An empty is created.", e);

                SaveList(new List<ThreatEntry>());

                return new List<ThreatEntry>();
            }
        }

        /// <summary>
        /// Turns any write error into a logged false, so callers only need to check the result.
        /// </summary>
        private bool SaveList(List<ThreatEntry> ignoreList)
        {
            try
            {
                SerializationHelper.JsonSerializeToFile(ignoreList, _filePath);
                _log.Info("Ignorelist updated successfully");
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Ignorelist cannot be updated", ex);
                return false;
            }
        }
    }
}
