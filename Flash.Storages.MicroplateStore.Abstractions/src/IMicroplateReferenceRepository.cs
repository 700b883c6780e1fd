using Flash.DataModel.Microplate;

namespace Flash.Storages.MicroplateStore.Abstractions;

/// <summary>
/// The plate-type definitions (labware) known to the instrument, found by the barcode patterns.
/// </summary>
public interface IMicroplateReferenceRepository
{
    /// <summary>The first definition whose barcode pattern matches the barcode, or null.</summary>
    IMicroplateReference? GetFirstOrNull(string barcode);

    /// <summary>Whether more than one definition matches the barcode.</summary>
    bool HasMultiplePlateDefinition(string barcode);

    /// <summary>Replaces all definitions.</summary>
    void Update(IEnumerable<IMicroplateReference> microplateReferences);
}
