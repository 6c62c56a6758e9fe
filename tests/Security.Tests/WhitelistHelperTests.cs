/*
 * Tests that loading gives null before any whitelist is saved and that saved process names come
 * back in their order.
 */
using AntiLoggerGlobal.Helper;
using AntiLoggerGlobal.Models;
using Xunit;

namespace AntiLoggerGlobal.Tests
{
    public class WhitelistHelperTests : TestFolder
    {
        [Fact]
        public void SaveAndLoadWhitelist()
        {
            // This is null, not an empty list, when nothing has been saved.
            Assert.Null(WhitelistHelper.LoadLocalWhitelist(this.AppInfo, this.Log));

            WhitelistHelper.SaveWhitelist(new Whitelist { ProcessNames = { "svchost", "keylog" } }, this.AppInfo, this.Log);
            Assert.Equal(new[] { "svchost", "keylog" }, WhitelistHelper.LoadLocalWhitelist(this.AppInfo, this.Log)!.ProcessNames);
        }
    }
}
