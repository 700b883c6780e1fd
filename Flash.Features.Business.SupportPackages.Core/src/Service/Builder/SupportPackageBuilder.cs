/*
 * Describes what a support package will contain, without writing anything. A list of source
 * directories is resolved into file lists; each directory has a search pattern, an archive folder
 * and optional time and name filters. On Linux, a list of shell commands whose output should be
 * captured is added. BuildPackage runs both steps and bundles them with a name built from the
 * instrument serial number and the current UTC time. SupportPackageGenerator later reads the
 * resulting SupportPackage: it copies the files and runs the commands into a zip.
 */
using System.Text.RegularExpressions;
using Flash.Common;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.JournalLogs.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Configuration.Extensions;
using Flash.DataModel.Suite;
using Flash.Features.Business.SupportPackages.Core.Service.Generator;
using Flash.Features.Business.SupportPackages.Core.Service.Package;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Misc.Extensions;
using Flash.Utils.Time;


namespace Flash.Features.Business.SupportPackages.Core.Service.Builder;

internal sealed class SupportPackageBuilder(
    ICacheService cacheService,
    ISystemClock systemClock,
    ICSWLogger logger,
    IJournalLogsService journalLogsService,
    ISystemInformationProvider systemInformationProvider) : ISupportPackageBuilder
{
    private const string INSTRUMENT_METADATA = "InstrumentMetadata";
    private const string NETWORK_ENTRY = "Network";
    private const string SUPPORT_PACKAGE_EXTENSION = "zip";

    /// <summary>
    /// Archive folder shared by the netplan and network directory copies and by the networks and
    /// hostname command outputs.
    /// </summary>
    private readonly string _networkFolder = Path.Combine(INSTRUMENT_METADATA, NETWORK_ENTRY);

    /// <summary>
    /// The list is rebuilt on every access, so the hardware diagnostics pattern is read again from
    /// the cache settings each time. Relative directories such as Logs and Config resolve against
    /// the process's current directory.
    /// </summary>
    private IEnumerable<DirectoryDescriptor> SupportPackageDirectories =>
        new List<DirectoryDescriptor> {
            new() {
                // Four descriptors read the Logs folder. The csw and inst logs are time-filtered,
                // the norvolio_log_db csv files are copied whole, and a final catch-all takes
                // every other file there unfiltered. Exclusion patterns are matched against bare
                // file names. install.log is kept out of the time-filtered inst set, but the
                // catch-all's anchored pattern does not match it, so it still arrives unfiltered.
                // Names like csw.1.log or inst.log do match that pattern and are left to their own
                // descriptors.
                Directory = "Logs",
                SearchPattern = "csw*.log",
                EntryName = "Logs",
                ContentShouldBeFiltered = true
            },
            new() {
                Directory = "Logs",
                SearchPattern = "inst*.log",
                EntryName = "Logs",
                ContentShouldBeFiltered = true,
                FileNamesToBeExcludedRegExpPattern = @"install.log"
            },
            new() {
                Directory = "Logs",
                SearchPattern = "norvolio_log_db_*.csv",
                EntryName = "Logs",
                ContentShouldBeFiltered = false,
            },
            new() {
                Directory = "/opt/ralsatra/norvolio/Logs",
                SearchPattern = "norvolio_log*.txt",
                EntryName = "Logs",
                ContentShouldBeFiltered = true,
            },
            new() {
                Directory = "HardwareDiagnostics",
                SearchPattern = cacheService.GetSupportPackageSettings().FilePattern,
                EntryName = "HardwareDiagnostics",
                ContentShouldBeFiltered = true
            },
            new() {
                Directory = "Config",
                SearchPattern = "*.*",
                EntryName = Path.Combine(INSTRUMENT_METADATA, "Config"),
                ContentShouldBeFiltered = false
            },
            new()
            {
                Directory = "/etc/InstrumentSerial/",
                EntryName = Path.Combine(INSTRUMENT_METADATA, "InstrumentSerial"),
                ContentShouldBeFiltered = false,
                SearchPattern = "*.*"
            },
            new() {
                Directory = "/etc/netplan/",
                EntryName = _networkFolder,
                ContentShouldBeFiltered = false,
                SearchPattern = "*.*"
            },
            new()
            {
                Directory = "/etc/network/",
                EntryName = _networkFolder,
                ContentShouldBeFiltered = false,
                SearchPattern = "*.*"
            },
            // Add other log files not filtered like tty.log ..., exclude previously added csw*.log/inst*.log and excluded norvolio_log*.txt/norvolio_log_db_*.csv.
            new()
            {
                Directory = "Logs",
                SearchPattern = "*.*",
                EntryName = "Logs",
                ContentShouldBeFiltered = false,
                FileNamesToBeExcludedRegExpPattern = @"^(csw(.[0-9]*)?.log|inst(.[0-9]*)?.log|norvolio_log(.*)?.txt|norvolio_log_db_(.*)?.csv)$"
            },
        };

    /// <summary>
    /// A directory that does not exist yields null and is dropped, so the package only lists
    /// folders present on this machine. An existing but empty folder is kept, with no files.
    /// </summary>
    public SupportPackage BuildPackage(SupportPackageBuildOptions buildOptions)
    {
        var packageName = ComposePackageName();
        var supportPackageDirectories = SupportPackageDirectories
            .Select(dir => GetSupportPackageFiles(dir, buildOptions))
            .Where(dir => dir is not null)
            .ToList();
        
        var cmdExecutables = GetCmdExecutables(buildOptions);

        var supportPackage = new SupportPackage(packageName, supportPackageDirectories, cmdExecutables);
        return supportPackage;
    }

    /// <summary>
    /// Example: serial number 123 and a settings format that renders the current UTC time as stamp
    /// give SP_123_stamp.zip. The format string comes from the support package settings, so
    /// whatever it renders ends up in the file name.
    /// </summary>
    private string ComposePackageName()
    {
        var instrumentSerialNumberJson = cacheService.GetInstrumentSettingsJson().SerialNumber;

        var dateTime = systemClock.UtcNow.ToString(cacheService.GetSupportPackageSettings().FileNameFormatZip);

        return $"SP_{instrumentSerialNumberJson}_{dateTime}.{SUPPORT_PACKAGE_EXTENSION}";
    }

    /// <summary>
    /// Returns an empty list when not on Linux. Otherwise each entry pairs an archive file name
    /// with a command and its arguments. Several entries share one archive name (network-info.txt,
    /// local-info.txt, systemctl-info.txt). The generator groups them and writes them into that
    /// single file in list order, so the order here is the order in the output.
    /// </summary>
    private IReadOnlyCollection<SupportPackageCmdExecutable> GetCmdExecutables(SupportPackageBuildOptions buildOptions)
    {
        if(!systemInformationProvider.IsLinux)
        {
            return [];
        }

        var bootNandDescription = GlobalConstants.FlashServices.Boot_Nand.GetDescription();
        var bootResetDescription = GlobalConstants.FlashServices.Boot_Reset.GetDescription();
        var cameraServiceName = cacheService.GetImagerModuleSettings().CameraSetting.TCPServiceName;

        // Network info
        const string networkInfo = "network-info.txt";
        var networkInfoFullPath = Path.Combine(INSTRUMENT_METADATA, NETWORK_ENTRY, networkInfo);
        var suiteHtmlFullPath = Path.Combine(INSTRUMENT_METADATA, NETWORK_ENTRY, "suite.html");
        var systemctlInfoFullPath = Path.Combine(INSTRUMENT_METADATA, NETWORK_ENTRY, "systemctl-info.txt");
        var localInfoFullPath = Path.Combine(INSTRUMENT_METADATA, NETWORK_ENTRY, "local-info.txt");

        // Date/time information is gathered in the zone of the machine on which the Instrument Support Package is generated.
        // To avoid conversions in the support team, let's convert the logs from to dates to the machine zone
        var logsFromDateTime = buildOptions.LogsFrom.ToLocalTime();
        var logsToDateTime = buildOptions.LogsTo.ToLocalTime();

        var suiteConnectionSettings = cacheService.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings);
        // The hostname and port come from the configured suite URL and feed the ping, wget and
        // openssl checks below. The scheme is discarded.
        SuiteConnectionSettings.SplitUrl(suiteConnectionSettings.Url, out var hostname, out _, out var port);

        var list = new List<SupportPackageCmdExecutable>();

        list.Add(new SupportPackageCmdExecutable(Path.Combine(_networkFolder, "networks"),
                                        "cat",
                                         "/etc/networks"));

        list.Add(new SupportPackageCmdExecutable(Path.Combine(_networkFolder, "hostname"),
                                        "cat",
                                         "/etc/hostname"));

        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "netstat",
                                         "-an"));

        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "ip",
                                        "a"));

        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "ip",
                                        "r"));

        // Each remote check runs under timeout 15, so that command is stopped after at most 15
        // seconds of waiting.
        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "timeout",
                                        $"15 ping -c 5 \"{hostname}\""));

        list.Add(new SupportPackageCmdExecutable(suiteHtmlFullPath,
                                        "timeout",
                                        $"15 wget --no-check-certificate --verbose \"https://{hostname}:{port}\""));
        
        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "netstat",
                                        "-tnp"));

        list.Add(new SupportPackageCmdExecutable(networkInfoFullPath,
                                        "timeout",
                                        $"15 openssl s_client -showcerts -connect \"{hostname}:{port}\""));

        list.Add(new SupportPackageCmdExecutable(localInfoFullPath,
                                        "date",
                                        null));

        list.Add(new SupportPackageCmdExecutable(localInfoFullPath,
                                       "date",
                                        "-u"));

        list.Add(new SupportPackageCmdExecutable(localInfoFullPath,
                                        "locale",
                                        null));

        list.Add(new SupportPackageCmdExecutable(systemctlInfoFullPath,
                                        "systemctl",
                                        "status systemd-networkd"));

        list.Add(new SupportPackageCmdExecutable(systemctlInfoFullPath,
                                        "systemctl",
                                        "status network-manager"));

        list.Add(new SupportPackageCmdExecutable(systemctlInfoFullPath,
                                        "systemctl",
                                        null));

        // Journal 
        list.Add(new SupportPackageCmdExecutable(Path.Combine("Logs", "flash-service.log"),
                                        "journalctl",
                                        journalLogsService.GetJournalLogsGenerationArguments(logsFromDateTime, logsToDateTime, [bootNandDescription, bootResetDescription])));

        // Both journalctl entries use the local-time window computed above. The first covers the
        // two boot services; this one covers the camera service, whose name comes from the imager
        // settings. Because the command is journalctl, their lines go through the timestamp
        // rewrite in the generator.
        list.Add(new SupportPackageCmdExecutable(Path.Combine("Logs", "svcCamera.log"),
                                        "journalctl",
                                        journalLogsService.GetJournalLogsGenerationArguments(logsFromDateTime, logsToDateTime, [cameraServiceName])));

        return list;
    }

    /// <summary>
    /// Returns null, with a warning, when the directory is missing. Otherwise files are searched
    /// recursively. When ContentShouldBeFiltered is set, a file is kept if the span between its
    /// creation and last write times overlaps the requested window, widened by one minute on each
    /// side. Names matching the exclusion regex are then dropped.
    /// </summary>
    private SupportPackageDirectory? GetSupportPackageFiles(DirectoryDescriptor directoryDescriptor, SupportPackageBuildOptions request)
    {
        // Path.Combine with a single argument returns it as is, so this is simply the descriptor's
        // directory.
        var packageSubFolder = Path.Combine(directoryDescriptor.Directory);

        if (!Directory.Exists(packageSubFolder))
        {
            logger.LogWarn($@"Folder {packageSubFolder} not found");
            return null;
        }

        // Example: a window of 10:00 to 11:00 becomes 09:59 to 11:01. A file created at 08:00 and
        // last written at 10:30 is kept, because 10:30 is not before 09:59 and 08:00 is not after
        // 11:01. A file created and written at 09:00 is dropped. The test compares raw ticks of
        // the UTC file times against these values.
        var logsFromDateTime = request.LogsFrom.AddMinutes(-1);
        var logsToDateTime = request.LogsTo.AddMinutes(1);

        // process only files that has LastModification or CreationTime bigger then Parameter
        var filesToPack = new DirectoryInfo(packageSubFolder)
        .GetFiles(directoryDescriptor.SearchPattern, SearchOption.AllDirectories)
        .WhereIf(directoryDescriptor.ContentShouldBeFiltered, fi => Math.Max(fi.LastWriteTimeUtc.Ticks, fi.CreationTimeUtc.Ticks) >= logsFromDateTime.Ticks 
            && Math.Min(fi.LastWriteTimeUtc.Ticks, fi.CreationTimeUtc.Ticks) <= logsToDateTime.Ticks)
        .WhereIf(!string.IsNullOrEmpty(directoryDescriptor.FileNamesToBeExcludedRegExpPattern), fi => Regex.IsMatch(fi.Name, directoryDescriptor.FileNamesToBeExcludedRegExpPattern) == false)
        .Select(fi =>
        {
            // The relative path keeps the subfolder structure. Logs/sub/a.log yields sub/a.log, so
            // the file is read from Logs/sub/a.log and stored as EntryName/sub/a.log.
            var relativePath = Path.GetRelativePath(directoryDescriptor.Directory, fi.FullName);
            var filePath = Path.Combine(directoryDescriptor.Directory, relativePath);
            var entryPath = Path.Combine(directoryDescriptor.EntryName, relativePath);

            return new SupportPackageFile(filePath, entryPath);
        })
        .ToList();

        // The source directory name and the filter flag travel with the file list. An empty list
        // is still returned as a directory.
        return new SupportPackageDirectory(directoryDescriptor.Directory, directoryDescriptor.ContentShouldBeFiltered, filesToPack);
    }

    /// <summary>
    /// One source to scan. Directory and SearchPattern select the files, and EntryName is the
    /// archive folder they go under. ContentShouldBeFiltered turns on the time-window test.
    /// FileNamesToBeExcludedRegExpPattern, when non-empty, drops matching file names.
    /// </summary>
    private sealed class DirectoryDescriptor
    {
        public bool ContentShouldBeFiltered { get; init; }

        public string Directory { get; init; }
        public string EntryName { get; init; }
        public string FileNamesToBeExcludedRegExpPattern { get; init; }
        public string SearchPattern { get; init; }

        public override string ToString()
        {
            return $@"{SearchPattern} | Content Should Be Filtered: {ContentShouldBeFiltered} | {Directory} | File names to be excluded : {string.Join(@";", FileNamesToBeExcludedRegExpPattern)}";
        }
    }
}

/// <summary>
/// Holds the log time window. Equal bounds are accepted; only a start after the end throws.
/// </summary>
internal sealed class SupportPackageBuildOptions
{
    public SupportPackageBuildOptions(DateTime logsFrom, DateTime logsTo)
    {
        if (logsFrom > logsTo)
        {
            throw new ArgumentException($@"The {logsFrom} parameter cannot be greater than the {logsTo} parameter.", nameof(logsFrom));
        }

        LogsFrom = logsFrom;
        LogsTo = logsTo;
    }

    public DateTime LogsFrom { get; }
    public DateTime LogsTo { get; }
}
