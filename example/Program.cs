// Does the host program's part, then blocks, ignores, records and whitelists one file with the library.
using AbCommons.Models;
using AbLog;
using AntiLoggerGlobal.Helper;
using AntiLoggerGlobal.Models;
using System.Windows;

// The file argument is required; a second argument, if given, is taken as a process id.
if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- <file> [pid]");
    // A nonzero exit code marks the usage error; a full run ends with 0.
    return 1;
}

// AppName names the program's folder under the local application data, where the helpers keep
// their lists.
var appInfo = new AppInformation { AppName = "Security.Example" };
var log = new ConsoleLog();
// Creating an Application makes it Application.Current; this text becomes the Description of
// entries migrated from an old blocked list.
new Application().Resources["AntiLoggerGlobal.Threat.Old.Description"] = "Blocked by an earlier version.";

var entry = new ThreatEntry { Name = Path.GetFileName(args[0]), Path = Path.GetFullPath(args[0]) };
if (args.Length > 1)
{
    // The host names a running threat after its process, as its scan lists it.
    entry.Process = ProcessHelper.GetProcess(int.Parse(args[1]), log);
    // GetProcess gives null for a process that is not running, so the file name stays as the name;
    // int.Parse throws on a non-numeric argument.
    entry.Name = entry.Process?.ProcessName ?? entry.Name;
}

var blocklist = new BlocklistHelper(appInfo, log);
// Blocking renames the file to its path plus ".antilogger.blocked" and gives false when no file
// exists there.
Console.WriteLine("Blocked: " + blocklist.BlockEntry(entry));
foreach (var blocked in blocklist.GetBlockedEntries())
{
    Console.WriteLine($"  {blocked.Name}: {blocked.BlockedFilename}, {blocked.Status} since {blocked.BlockDate}");
}
Console.WriteLine("IsBlocked: " + blocklist.IsBlocked(entry));
// BlockedEntry copies Name, Path and Description from the entry, and the path is enough to rename
// the file back.
Console.WriteLine("Unblocked: " + blocklist.UnblockEntry(new BlockedEntry(entry)));

var ignorelist = new IgnorelistHelper(appInfo, log);
// A name already on the list in any letter case is refused.
Console.WriteLine("Ignored: " + ignorelist.AddItem(entry));
foreach (var ignored in ignorelist.GetList())
{
    Console.WriteLine($"  {ignored.Name}: {ignored.Path}, {ignored.Status}");
}
Console.WriteLine("Unignored: " + ignorelist.RemoveItem(entry));

var processes = new ProcessHelper(appInfo, log);
// The same name again in another case keeps one entry with a count of 1.
processes.AddPeriodicProcessViolation(entry.Name);
foreach (var violation in processes.GetPeriodicProcessViolations())
{
    Console.WriteLine($"  Violation {violation.ProcessName}: {violation.BlacklistingCount}, reported: {violation.IsReported}");
}

// Loading gives null when nothing was saved, hence the empty-list fallback below.
WhitelistHelper.SaveWhitelist(new Whitelist { ProcessNames = { entry.Name } }, appInfo, log);
Console.WriteLine("Whitelist: " + string.Join(", ", WhitelistHelper.LoadLocalWhitelist(appInfo, log)?.ProcessNames ?? new List<string>()));
return 0;
