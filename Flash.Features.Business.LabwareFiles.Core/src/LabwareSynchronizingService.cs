using Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.LabwareFiles.Core;

/// <summary>
/// Writes each labware file the Suite sends into Config/Labware (a file of the same name is replaced) and has the
/// cache read them again.
/// </summary>
internal class LabwareSynchronizingService : ILabwareSynchronizingService
{
    public const string LABWARE_FOLDER = "Config/Labware";
    private readonly ILabwareFilesApiService _labwareFilesApiService;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public LabwareSynchronizingService(ILabwareFilesApiService labwareFilesApiService, ICacheService cacheService, ICSWLogger logger)
    {
        _labwareFilesApiService = labwareFilesApiService;
        _cacheService = cacheService;
        _logger = logger;
    }

    public async Task UpdateLabwareFilesAsync()
    {
        var files = await _labwareFilesApiService.GetLabwareFilesAsync();
        Directory.CreateDirectory(LABWARE_FOLDER);
        var written = new List<string>();
        foreach (var file in files.Where(f => !string.IsNullOrWhiteSpace(f.FileName)))
        {
            var path = Path.Combine(LABWARE_FOLDER, Path.GetFileName(file.FileName));
            await File.WriteAllTextAsync(path, file.FileContent ?? string.Empty);
            written.Add(path);
        }

        _logger.LogInfo($"Labware files from the Suite: {string.Join(", ", written)}");
        try
        {
            _cacheService.ProcessFileConfigurations(written.ToArray());
        }
        catch (Exception ex)
        {
            _logger.LogWarn($"Labware files written, but not all reloaded into the cache: {ex.Message}");
        }
    }
}
