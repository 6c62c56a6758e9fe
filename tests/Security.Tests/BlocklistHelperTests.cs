/*
 * Tests that blocking renames a program's file to its path plus ".antilogger.blocked", records it
 * in blocked.json and ends its running process. They also check that unblocking renames the file
 * back and drops the record, even through a new helper. Other tests cover the migration of an old
 * list of plain paths and lookups that ignore letter case. Each test works on real files in its
 * own folder from TestFolder.
 */
using AntiLoggerGlobal.Enums;
using AntiLoggerGlobal.Helper;
using AntiLoggerGlobal.Models;
using System.Diagnostics;
using System.Text.Json;
using System.Windows;
using Xunit;

namespace AntiLoggerGlobal.Tests
{
    public class BlocklistHelperTests : TestFolder
    {
        /// <summary>
        /// Writes a one-character file, so the entry points at an existing file that blocking can
        /// rename.
        /// </summary>
        private ThreatEntry NewFile(string name)
        {
            string path = Path.Combine(this.Folder, name);
            File.WriteAllText(path, "x");
            return new ThreatEntry { Name = name, Path = path };
        }

        [Fact]
        public void BlockEntryRenamesFileAndRecordsIt()
        {
            var entry = this.NewFile("a.exe");
            var helper = new BlocklistHelper(this.AppInfo, this.Log);

            Assert.True(helper.BlockEntry(entry));
            Assert.False(File.Exists(entry.Path));
            Assert.True(File.Exists(entry.Path + ".antilogger.blocked"));
            // A new helper reads the list from disk, so this checks that the record was stored and
            // not only held in memory.
            var stored = Assert.Single(new BlocklistHelper(this.AppInfo, this.Log).GetBlockedEntries());
            Assert.Equal((entry.Path, ThreatStatus.IsBlocked), (stored.Path, stored.Status));

            // A path with no file fails to block and adds no record.
            Assert.False(helper.BlockEntry(new ThreatEntry { Name = "b.exe", Path = Path.Combine(this.Folder, "b.exe") }));
            Assert.Single(helper.GetBlockedEntries());
        }

        [Fact]
        public void BlockEntryStopsRunningProgram()
        {
            string path = Path.Combine(this.Folder, "sleep");
            // Copying /bin/sleep gives a runnable program whose file the test owns; this test
            // needs a Unix system.
            File.Copy("/bin/sleep", path);
            var process = Process.Start(path, "30");

            Assert.True(new BlocklistHelper(this.AppInfo, this.Log).BlockEntry(new ThreatEntry { Name = process.ProcessName, Path = path, Process = process }));
            // Waits up to five seconds for the block to end the process.
            Assert.True(process.WaitForExit(5000));
            Assert.False(File.Exists(path));
            Assert.True(File.Exists(path + ".antilogger.blocked"));
        }

        [Fact]
        public void UnblockEntryRenamesFileBackAndDropsIt()
        {
            var entry = this.NewFile("a.exe");
            var helper = new BlocklistHelper(this.AppInfo, this.Log);
            helper.BlockEntry(entry);
            Assert.True(helper.UnblockEntry(new BlockedEntry(entry)));
            Assert.True(File.Exists(entry.Path));

            helper.BlockEntry(entry);
            var later = new BlocklistHelper(this.AppInfo, this.Log);
            // A helper that never blocked the entry still unblocks it from the stored list.
            Assert.True(later.UnblockEntry(new BlockedEntry(entry)));
            Assert.True(File.Exists(entry.Path));
            Assert.Empty(later.GetBlockedEntries());
            // Once the record is gone, unblocking again gives false.
            Assert.False(later.UnblockEntry(new BlockedEntry(entry)));
        }

        [Fact]
        public void GetBlockedEntriesCreatesFileAndMigratesOldList()
        {
            string file = Path.Combine(this.Folder, "blocked.json");
            // With no blocked.json, reading gives an empty list and creates the file.
            Assert.Empty(new BlocklistHelper(this.AppInfo, this.Log).GetBlockedEntries());
            Assert.True(File.Exists(file));

            // Migration takes the description from the current Application's resources, so one
            // must exist before the old list is read.
            new Application().Resources["AntiLoggerGlobal.Threat.Old.Description"] = "blocked before";
            string old = this.NewFile("a.exe.antilogger.blocked").Path;
            // Writes the old shape, a JSON array of blocked file paths; the second path has no
            // file.
            File.WriteAllText(file, JsonSerializer.Serialize(new[] { old, Path.Combine(this.Folder, "gone.exe.antilogger.blocked") }));

            // Only the path whose file exists is migrated, its name losing the
            // ".antilogger.blocked" suffix, and the old list is kept as blocked.json.old.
            var migrated = Assert.Single(new BlocklistHelper(this.AppInfo, this.Log).GetBlockedEntries());
            Assert.Equal(("a.exe", old, "blocked before"), (migrated.Name, migrated.Path, migrated.Description));
            Assert.True(File.Exists(file + ".old"));

            // An unreadable list does not stop a later block.
            File.WriteAllText(file, "x");
            Assert.True(new BlocklistHelper(this.AppInfo, this.Log).BlockEntry(this.NewFile("b.exe")));
        }

        [Fact]
        public void IsBlockedIgnoresLetterCase()
        {
            var entry = this.NewFile("a.exe");
            var helper = new BlocklistHelper(this.AppInfo, this.Log);
            helper.BlockEntry(entry);

            // Only Path is set, in upper case, so matching is by path without regard to case.
            Assert.True(helper.IsBlocked(new ThreatEntry { Path = entry.Path.ToUpperInvariant() }));
            Assert.False(helper.IsBlocked(new ThreatEntry { Path = Path.Combine(this.Folder, "b.exe") }));
        }
    }
}
