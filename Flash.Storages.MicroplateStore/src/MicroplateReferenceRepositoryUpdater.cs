using Flash.Configuration.Microplate;
using Flash.DataModel.Microplate;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.MicroplateStore;

/// <summary>
/// Reads every labware file (Config/Labware/*.json, one plate type each) into the repository;
/// a file that does not read is logged and left out.
/// </summary>
public class MicroplateReferenceRepositoryUpdater : IMicroplateReferenceRepositoryUpdater
{
    public static readonly string LabwareDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Labware");

    private readonly IMicroplateReferenceRepository _repository;
    private readonly ICSWLogger _logger;

    public MicroplateReferenceRepositoryUpdater(IMicroplateReferenceRepository repository, ICSWLogger logger)
    {
        _repository = repository;
        _logger = logger;
    }

    public void UpdateFromFiles()
    {
        var references = new List<IMicroplateReference>();
        var files = Directory.Exists(LabwareDirectory)
            ? Directory.GetFiles(LabwareDirectory, "*.json").OrderBy(f => f, StringComparer.Ordinal)
            : Enumerable.Empty<string>();

        foreach (var file in files)
        {
            try
            {
                references.Add(JsonConvert.DeserializeObject<MicroplateReference>(File.ReadAllText(file)));
            }
            catch (Exception e)
            {
                _logger.LogError($"Labware file {file} not read", e);
            }
        }

        _repository.Update(references);
        _logger.LogInfo($"{references.Count} plate definition(s) loaded from {LabwareDirectory}");
    }
}
