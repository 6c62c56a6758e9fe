/*
 * Groups static process utilities (access check, start, stop, lookup by id) with a per-instance
 * list of process violations stored as JSON in rpblacklist.json. The static methods catch their
 * exceptions and report failure through a log entry, a false or a null. The violation methods read
 * the file on every call and write the whole list back through SaveList. New entries start with a
 * count of 1, and changes to an entry must go through UpdatePeriodicProcessViolation, which
 * replaces it whole.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AntiLoggerGlobal.Imports;
using AntiLoggerGlobal.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace AntiLoggerGlobal.Helper
{
    public class ProcessHelper
    {
        private const string fileName = "rpblacklist.json";
        private IAbLog log;
        private string filePath;

        public ProcessHelper(AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            // The file path is built once from the app-data folder of the given application.
            this.filePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), fileName);
        }

        /// <summary>
        /// Checks if Process is accessible
        /// </summary>
        /// <param name="process">Process to check is accessible</param>
        /// <returns>True/false</returns>
        public static bool IsAccessible(Process process)
        {
            // Asks the system for a handle to the process with the access mask passed as the first
            // argument; a zero handle means the request was refused.
            IntPtr hProcess = Imports.Imports.OpenProcess(
                1024,
                false,
                process.Id);

            if (hProcess != IntPtr.Zero)
            {
                // The handle is only used to test access, so it is closed at once to avoid a leak.
                Imports.Imports.CloseHandle(hProcess);
                return true;
            }

            // When OpenProcess fails, the process still counts as accessible if its MainModule can be read.
            try
            {
                // Reading MainModule throws when the process cannot be inspected; any exception
                // here, of whatever kind, makes the method return false.
                _ = process.MainModule!.FileName;
                _ = process.MainModule.BaseAddress;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a given process
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool StartProcess(Process process, IAbLog logger)
        {
            try
            {
                // restart the process
                if (process.Start())
                {
                    logger.Debug($"{process.ProcessName} has been started.");
                    return true;
                }
                else
                {
                    logger.Debug($"{process.ProcessName} was not able to be started.");
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops a given process
        /// </summary>
        /// <param name="process"></param>
        public static void StopProcess(Process process, IAbLog logger)
        {
            try
            {
                // kill process
                process.Kill();

                if (process.HasExited)
                {
                    // ExitCode can only be read once the process has exited, which the HasExited
                    // check above ensures.
                    logger.Debug($"{process.ProcessName} should be killed now. IsExited: {process.HasExited.ToString()}; ExitCode: {process.ExitCode.ToString()}");
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns the actual Process of given PID
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public static Process? GetProcess(int processId, IAbLog logger)
        {
            try
            {
                // Only ArgumentException and InvalidOperationException are turned into null; any
                // other exception reaches the caller.
                return Process.GetProcessById(processId);
            }
            catch (ArgumentException e)
            {
                logger.Debug("Could not get Process by ID. " + e.Message);
                return null;
            }
            catch (InvalidOperationException e)
            {
                logger.Debug("Could not get Process by ID. " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Adds an entry to the rp blacklist
        /// </summary>
        /// <param name="processName"></param>
        public void AddPeriodicProcessViolation(string processName)
        {
            if (File.Exists(this.filePath))
            {
                // Read errors such as malformed JSON are not caught and reach the caller.
                var processList = SerializationHelper.JsonDeserializeFromFile<List<ProcessViolationEntry>>(this.filePath);

                // Check if already in list
                if (!processList.Any(x => x.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase)))
                {
                    // An existing name is not counted up here; it is only logged, so a repeat
                    // violation must be recorded through UpdatePeriodicProcessViolation.
                    processList.Add(new ProcessViolationEntry()
                    {
                        ProcessName = processName,
                        BlacklistingCount = 1
                    });
                    SaveList(processList);

                    log.Info($"Added {processName} to ProcessViolationEntries.");
                }
                else
                {
                    log.Info($"{processName} already exists.");
                }
            }
            else
            {
                // With no file yet, the list is created with only this process.
                SaveList(new List<ProcessViolationEntry> { new ProcessViolationEntry()
                {
                    ProcessName = processName,
                    BlacklistingCount = 1
                } });
            }
        }

        /// <summary>
        /// Updates the given list
        /// </summary>
        /// <param name="entry"></param>
        public void UpdatePeriodicProcessViolation(ProcessViolationEntry entry)
        {
            if (File.Exists(this.filePath))
            {
                var processList = SerializationHelper.JsonDeserializeFromFile<List<ProcessViolationEntry>>(this.filePath);

                // Check if already in list
                if (processList.Any(x => x.ProcessName.Equals(entry.ProcessName, StringComparison.OrdinalIgnoreCase)))
                {
                    // FindIndex runs only after Any found a match, so the index is never -1.
                    int indexOfEntry = processList.FindIndex(x => x.ProcessName.Equals(entry.ProcessName, StringComparison.OrdinalIgnoreCase));
                    // The stored entry is replaced as a whole, so every field of the passed entry,
                    // including BlacklistingCount and IsReported, overwrites the saved one.
                    processList[indexOfEntry] = entry;
                    SaveList(processList);

                    log.Info($"Updated {entry.ProcessName} to ProcessViolationEntries. ViolationCount: {entry.BlacklistingCount.ToString()}; IsReported {entry.IsReported.ToString()}");
                }
            }
            else
            {
                // If the file exists but has no entry of that name, nothing is written; only a
                // missing file leads to a new list holding the entry.
                SaveList(new List<ProcessViolationEntry> { entry });
            }
        }

        /// <summary>
        /// Returns a list of all periodic Process Violations
        /// </summary>
        /// <returns></returns>
        public List<ProcessViolationEntry> GetPeriodicProcessViolations()
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<List<ProcessViolationEntry>>(filePath);
            }
            catch (Exception e)
            {
                // Any read error lands here, not only a missing file.
                this.log.Error("ProcessViolationEntries are not available. An empty is created.");
                this.log.Error(e.Message);

                // An empty file is written only when none exists, so a file that is present but
                // cannot be read is left as it is.
                if (!File.Exists(this.filePath))
                    SaveList(new List<ProcessViolationEntry>());

                return new List<ProcessViolationEntry>();
            }
        }

        /// <summary>
        /// Returns the desired periodic Process Violation
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public ProcessViolationEntry? GetPeriodicProcessViolation(string processName)
        {
            // The result may be empty but is checked for null as well before it is searched.
            List<ProcessViolationEntry>? processList = this.GetPeriodicProcessViolations();

            if (processList == null || processList.Count == 0)
                return null;

            // This calls GetPeriodicProcessViolations again and so reads the file a second time.
            if (this.GetPeriodicProcessViolations().Any(x => x.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    // Find returns null when no name matches, so a null result means the process
                    // has no recorded violation.
                    return processList.Find(x => x.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase));
                }
                catch (ArgumentNullException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the current periodic Process Violation entries
        /// </summary>
        /// <param name="processList"></param>
        private void SaveList(List<ProcessViolationEntry> processList)
        {
            // Write errors are only logged; callers get no result and cannot tell whether the list
            // was saved.
            try
            {
                SerializationHelper.JsonSerializeToFile(processList, filePath);
                this.log.Info("ProcessViolationEntries updated successfully");
            }
            catch (Exception ex)
            {
                this.log.Error("ProcessViolationEntries cannot be updated");
                this.log.Error(ex.Message);
            }
        }
    }
}
