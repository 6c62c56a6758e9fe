/*
 * Tests the static calls against a real sleep process and checks that IsAccessible holds only
 * while a process runs. The rest covers the periodic violation list in rpblacklist.json, matched
 * by process name without regard to case.
 */
using AntiLoggerGlobal.Helper;
using AntiLoggerGlobal.Models;
using System.Diagnostics;
using Xunit;

namespace AntiLoggerGlobal.Tests
{
    public class ProcessHelperTests : TestFolder
    {
        [Fact]
        public void StartStopAndGetProcess()
        {
            var process = new Process { StartInfo = new ProcessStartInfo("sleep", "30") };

            // StartProcess starts the given Process object, so its Id is valid afterwards.
            Assert.True(ProcessHelper.StartProcess(process, this.Log));
            Assert.Equal(process.Id, ProcessHelper.GetProcess(process.Id, this.Log)!.Id);
            ProcessHelper.StopProcess(process, this.Log);
            Assert.True(process.WaitForExit(5000));
            // After the process exits, GetProcess gives null rather than throwing.
            Assert.Null(ProcessHelper.GetProcess(process.Id, this.Log));
        }

        [Fact]
        public void IsAccessibleOnlyWhileProcessRuns()
        {
            Assert.True(ProcessHelper.IsAccessible(Process.GetCurrentProcess()));

            // The true program exits at once; WaitForExit makes sure it has ended before the
            // check.
            var process = Process.Start("true");
            process.WaitForExit();
            Assert.False(ProcessHelper.IsAccessible(process));
        }

        [Fact]
        public void PeriodicProcessViolations()
        {
            var helper = new ProcessHelper(this.AppInfo, this.Log);
            string file = Path.Combine(this.Folder, "rpblacklist.json");

            helper.AddPeriodicProcessViolation("keylog");
            Assert.True(File.Exists(file));
            // The same name in another case adds no second entry, and the count stays 1.
            helper.AddPeriodicProcessViolation("KeyLog");
            Assert.Equal(1, Assert.Single(helper.GetPeriodicProcessViolations()).BlacklistingCount);

            // Update finds the stored entry by name and replaces its count and reported flag.
            helper.UpdatePeriodicProcessViolation(new ProcessViolationEntry { ProcessName = "keylog", BlacklistingCount = 2, IsReported = true });
            var updated = helper.GetPeriodicProcessViolation("KEYLOG")!;
            Assert.Equal((2, true), (updated.BlacklistingCount, updated.IsReported));
            Assert.Null(helper.GetPeriodicProcessViolation("other"));

            // With the file deleted, the list reads as empty instead of failing.
            File.Delete(file);
            Assert.Empty(helper.GetPeriodicProcessViolations());
        }
    }
}
