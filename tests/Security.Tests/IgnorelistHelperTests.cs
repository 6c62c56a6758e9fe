/*
 * Tests that the ignore list is created as Ignorelist.json on first read and marks added entries
 * IsIgnored. They also check that a name already present in any case is refused and that removing
 * an entry twice gives false.
 */
using AntiLoggerGlobal.Enums;
using AntiLoggerGlobal.Helper;
using AntiLoggerGlobal.Models;
using Xunit;

namespace AntiLoggerGlobal.Tests
{
    public class IgnorelistHelperTests : TestFolder
    {
        /// <summary>
        /// No file exists at this path; ignoring only records the entry.
        /// </summary>
        private readonly ThreatEntry entry = new ThreatEntry { Name = "a.exe", Path = "/x/a.exe" };

        [Fact]
        public void IgnoreUnignoreAndList()
        {
            var helper = new IgnorelistHelper(this.AppInfo, this.Log);
            Assert.Empty(helper.GetList());
            Assert.True(File.Exists(Path.Combine(this.Folder, "Ignorelist.json")));

            Assert.True(helper.AddItem(this.entry));
            Assert.Equal(ThreatStatus.IsIgnored, Assert.Single(helper.GetList()).Status);
            // Only Name is set, and it differs from the stored one just in case.
            Assert.False(helper.AddItem(new ThreatEntry { Name = "A.EXE" }));
            Assert.True(helper.RemoveItem(this.entry));
            Assert.False(helper.RemoveItem(this.entry));
        }

        [Fact]
        public void AddItemCreatesListWithFirstEntry()
        {
            var helper = new IgnorelistHelper(this.AppInfo, this.Log);

            Assert.True(helper.AddItem(this.entry));
            Assert.Equal("a.exe", Assert.Single(helper.GetList()).Name);
        }
    }
}
