using System.Text.RegularExpressions;
using Flash.DataModel.Microplate;
using Flash.Storages.MicroplateStore.Abstractions;

namespace Flash.Storages.MicroplateStore;

/// <inheritdoc />
public class MicroplateReferenceRepository : IMicroplateReferenceRepository
{
    private volatile IReadOnlyList<IMicroplateReference> _references = Array.Empty<IMicroplateReference>();

    public IMicroplateReference? GetFirstOrNull(string barcode)
    {
        return Matching(barcode).FirstOrDefault();
    }

    public bool HasMultiplePlateDefinition(string barcode)
    {
        return Matching(barcode).Skip(1).Any();
    }

    public void Update(IEnumerable<IMicroplateReference> microplateReferences)
    {
        _references = microplateReferences.ToList();
    }

    private IEnumerable<IMicroplateReference> Matching(string barcode)
    {
        if (string.IsNullOrEmpty(barcode))
        {
            return Enumerable.Empty<IMicroplateReference>();
        }

        return _references.Where(r => !string.IsNullOrEmpty(r.BarcodePattern) && Regex.IsMatch(barcode, r.BarcodePattern));
    }
}
