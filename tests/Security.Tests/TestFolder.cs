using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using AbLog.Commons.Interfaces;
using Xunit;

// Tests start processes; one at a time, so no child inherits a file that another test is still writing.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AntiLoggerGlobal.Tests
{
    /// <summary>
    /// Gives each test a program folder of its own under the local application data, removed afterwards.
    /// </summary>
    public abstract class TestFolder : IDisposable
    {
        protected readonly AppInformation AppInfo = new AppInformation { AppName = "Security.Tests." + Guid.NewGuid() };
        protected readonly IAbLog Log = new ConsoleLog();

        protected string Folder => ApplicationPathHelper.GetApplicationLocalAppDataPath(this.AppInfo);

        public void Dispose() => Directory.Delete(this.Folder, true);
    }
}
