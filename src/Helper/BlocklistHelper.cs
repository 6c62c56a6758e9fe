using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AntiLoggerGlobal.Enums;
using AntiLoggerGlobal.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace AntiLoggerGlobal.Helper
{
    /// <summary>
    /// Persists blocked entries in blocked.json under the app's local data folder; a block is a
    /// process kill plus a rename of the file to "&lt;path&gt;.antilogger.blocked", and an unblock
    /// renames it back.
    /// </summary>
    public class BlocklistHelper
    {
        private const string BlockedFileExtension = "antilogger.blocked";
        private const string BlockFilename = "blocked.json";

        private AppInformation appInfo;
        private IAbLog log;

        /// <summary>
        /// Loaded in the constructor; BlockEntry and UnblockEntry set it to the list they write.
        /// </summary>
        public List<BlockedEntry> BlockedEntries { get; set; }

        public BlocklistHelper(AppInformation appInfo, IAbLog log)
        {
            this.appInfo = appInfo;
            this.log = log;
            // Runs the legacy migration at construction, so creating this helper can rename and
            // rewrite blocked.json.
            this.BlockedEntries = GetBlockedEntries();
        }

        /// <summary>
        /// Blocks specific Threat Entry. To achieve that, the related process gets stopped and the file gets the new extension ".antilogger.blocked" to remember the original filepath and extension. Entry will be saved in json File
        /// </summary>
        /// <param name="entry">refers to entry to block</param>
        /// <returns>true = successfull, false = failed</returns>
        public bool BlockEntry(ThreatEntry? entry)
        {
            // A null entry or one without a running process still goes on to the rename step, so
            // files of programs that are not running can be blocked too.
            if (entry == null || entry.Process == null)
            {
                this.log.Info("No running process");
            }
            else
            {
                // Returns before anything is killed or renamed, so an inaccessible process leaves
                // the file and the list untouched.
                if (!ProcessHelper.IsAccessible(entry.Process))
                {
                    log.Info("Access to Process denied!");
                    return false;
                }

                // kill related process
                if (!entry.Process.HasExited)
                {
                    // The process must have exited before the rename, because a running executable's
                    // file is normally locked and File.Move would fail; Kill does not wait for that.
                    entry.Process.Kill();
                    this.log.Info("The service " + entry.Process.ProcessName + " has been stopped by AntiLogger in order to block it.");
                    entry.Process.WaitForExit();
                }
            }

            BlockedEntry blockedEntry = new BlockedEntry(entry);
            // Example: "C:\x\a.exe" becomes "C:\x\a.exe.antilogger.blocked"; the original path
            // stays recoverable by stripping the suffix.
            blockedEntry.BlockedFilename = this.AddFileExtension(entry.Path!, BlockedFileExtension);
            blockedEntry.Status = ThreatStatus.IsBlocked;
            // AddFileExtension returns an empty string on any failure, which is the only failure
            // signal from the rename.
            if (string.IsNullOrWhiteSpace(blockedEntry.BlockedFilename))
            {
                this.log.Error("Not able to rename file " + entry.Path);
                return false;
            }

            blockedEntry.BlockDate = DateTime.Now;

            if (!string.IsNullOrEmpty(blockedEntry.BlockedFilename))
            {
                List<BlockedEntry>? currentList = new List<BlockedEntry>();
                if (File.Exists(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename)))
                {
                    // Re-reads the file rather than using BlockedEntries, so entries written by
                    // other instances are kept.
                    currentList = SerializationHelper.JsonDeserializeFromFile<List<BlockedEntry>>(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                }

                // Duplicates are judged by exact, case-sensitive Path, unlike the case-insensitive
                // lookups in UnblockEntry and IsBlocked.
                if (!currentList!.Any(x => x.Path.Equals(blockedEntry.Path)))
                {
                    currentList.Add(blockedEntry);
                }

                SerializationHelper.JsonSerializeToFile(currentList, Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                this.BlockedEntries = currentList;
            }

            // Success means the renamed file exists on disk, not that the list was saved.
            return File.Exists(blockedEntry.BlockedFilename);
        }

        /// <summary>
        /// UnBlocks specific Threat Entry. To achieve that, file gets renamed back to its original path and extension. Entry will be removed from json File
        /// </summary>
        /// <param name="entry">refers to entry to unblock</param>
        /// <returns>true = successfull, false = failed</returns>
        public bool UnblockEntry(BlockedEntry entry)
        {
            // Looks up the in-memory list, so an entry blocked by another instance after this helper
            // was created is not found here.
            BlockedEntry? neededEntry = this.BlockedEntries.Find(x => x.Path.Equals(entry.Path, StringComparison.OrdinalIgnoreCase));
            if (neededEntry != null)
            {
                // A failed rename keeps the entry while its blocked file is still there to restore.
                if (!this.RemoveFileExtension(neededEntry) && File.Exists(neededEntry.BlockedFilename))
                {
                    return false;
                }

                this.log.Info("Unblocked " + entry.Name + " successful.");
            }
            else
            {
                this.log.Error("Blocked Entry \"" + entry.BlockedFilename + "\" not found");
                return false;
            }

            if (!string.IsNullOrEmpty(neededEntry.Path))
            {
                List<BlockedEntry>? currentList = new List<BlockedEntry>();
                if (File.Exists(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename)))
                {
                    currentList = SerializationHelper.JsonDeserializeFromFile<List<BlockedEntry>>(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                }

                // Case-sensitive match, so an entry whose stored Path differs only in case from
                // entry.Path stays in the file.
                if (currentList!.Any(x => x.Path.Equals(entry.Path)))
                {
                    BlockedEntry? deleteEntry = currentList.Find(x => x.Path.Equals(entry.Path));

                    currentList.Remove(deleteEntry!);
                }

                SerializationHelper.JsonSerializeToFile(currentList, Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                this.BlockedEntries = currentList;
            }

            // Success means the original path exists again after the rename back.
            return File.Exists(neededEntry.Path);
        }

        /// <summary>
        /// Returns entries which are currently in blocked List
        /// </summary>
        /// <returns>List with blockedEntries</returns>
        public List<BlockedEntry> GetBlockedEntries()
        {
            List<BlockedEntry>? result = null;
            List<BlockedEntry>? newResult = null;

            // Exception Handling, Workaround to move old entries into new structers
            try
            {
                // A file holding the old format, a plain list of path strings, fails to
                // deserialize here and falls into the migration branch below.
                result = SerializationHelper.JsonDeserializeFromFile<List<BlockedEntry>>(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
            }
            catch (FileNotFoundException)
            {
                this.log.Error("Blocklist is not available. An empty list has been created.");
                // Creates an empty blocked.json so later reads find a file.
                SerializationHelper.JsonSerializeToFile(new List<BlockedEntry>(), Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                return new List<BlockedEntry>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // The file is there but cannot be read now, e.g. locked: it is left as it is.
                this.log.Error(e.Message);
                return new List<BlockedEntry>();
            }
            catch (Exception e)
            {
                this.log.Error("Found old corrupt data. Will handle this now");
                this.log.Error(e.Message);

                // Opening the old entries and Transmit them into the new structure
                try
                {
                    List<string>? oldResult = SerializationHelper.JsonDeserializeFromFile<List<string>>(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));

                    if (oldResult!=null)
                    {
                        newResult = new List<BlockedEntry>();
                        foreach (var oldResultValue in oldResult)
                        {
                            // check, if entry exists
                            if (!File.Exists(oldResultValue))
                            {
                                log.Info("Old Entry is not there anymore. So will not be moved to ");
                                continue;
                            }

                            BlockedEntry oldBlockedEntry = new BlockedEntry(new ThreatEntry()
                            {
                                Name = Path.GetFileName(oldResultValue).Substring(0, Path.GetFileName(oldResultValue).Length - BlockedFileExtension.Length - 1),
                                Path = oldResultValue,
                                Description = (string)Application.Current.Resources["AntiLoggerGlobal.Threat.Old.Description"]
                            });

                            newResult.Add(oldBlockedEntry);
                            log.Info("moved old entry to new app");
                        }
                    }
                }
                catch (Exception)
                {
                    log.Error("Was no able to transmit old block data to new app.");
                }
                finally
                {
                    if (newResult != null)
                    {
                        result = newResult;
                    }
                    else
                    {
                        log.Warn("Old blocked Entries are null");
                        result = new List<BlockedEntry>();
                    }

                    // Renaming the old blocked.json file, so it will not be used in next application start
                    File.Move(
                        Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename),
                        Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename) + ".old",
                        true);

                    // writing new entries into blocked.json
                    SerializationHelper.JsonSerializeToFile(result, Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(this.appInfo), BlockFilename));
                }
            }

            // Exception Handling ends here

            if (result == null)
            {
                return new List<BlockedEntry>();
            }

            return result;
        }

        /// <summary>
        /// Checks if given entry is in the list of blocked Entries or not
        /// </summary>
        /// <param name="entry"> refers to entry which needs to be checked</param>
        /// <returns>true if entry is blocked or false if not</returns>
        public bool IsBlocked(ThreatEntry entry)
        {
            var blockedEntries = this.GetBlockedEntries();
            return blockedEntries.Any(x => x.Path.Equals(entry.Path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// This function renames the file by appending the given extension to its filename
        /// </summary>
        /// <param name="path"> Path of file</param>
        /// <param name="extension"> extension wich should be added to filename</param>
        /// <returns>New Filename</returns>
        private string AddFileExtension(string path, string extension)
        {
            string result = string.Empty;
            try
            {
                result = string.Format("{0}.{1}", path, extension);
                File.Move(path, result);
                log.Info($"Blockroutine (AddFileExtension) succeeded by moving from {path} to {result}");
            }
            catch (Exception e)
            {
                this.log.Error("Unable to block entry \"" + path + "\" by renaming the file.");
                this.log.Error(e.Message);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// This function removes the added extension from filename
        /// </summary>
        /// <param name="entry">entry to be modified</param>
        /// <returns>true/false</returns>
        private bool RemoveFileExtension(BlockedEntry entry)
        {
            try
            {
                File.Move(entry.BlockedFilename!, entry.Path!);
                this.log.Info($"Blockroutine (RemoveFileExtension) succeeded by changing file from {entry.BlockedFilename} to {entry.Path}");
                return true;
            }
            catch (Exception e)
            {
                this.log.Error("Unable to unblock entry \"" + entry.BlockedFilename + "\" by renaming the file.");
                this.log.Error(e.Message);
                return false;
            }
        }
    }
}
