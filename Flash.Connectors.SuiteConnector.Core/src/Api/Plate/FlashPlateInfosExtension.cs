/*
 * Narrows a list of plate infos by optional criteria. Each filter returns the input list itself
 * when its criterion is null or empty, and otherwise a new list of exact, case-sensitive matches.
 * This lets callers chain the filters, and a missing query value simply skips that filter.
 */
using System.Collections.Generic;
using System.Linq;
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Core.Api.Plate
{
    internal static class FlashPlateInfosExtension
    {
        public static IReadOnlyList<FlashPlateInfo> FilterByBarcode(this IReadOnlyList<FlashPlateInfo> list, string barcode)
        {
            return !string.IsNullOrEmpty(barcode)
                ? list.Where(r => r.Barcode == barcode).ToList()
                : list;
        }

        public static IReadOnlyList<FlashPlateInfo> FilterByName(this IReadOnlyList<FlashPlateInfo> list, string name)
        {
            return !string.IsNullOrEmpty(name)
                ? list.Where(r => r.Name == name).ToList()
                : list;
        }

        public static IReadOnlyList<FlashPlateInfo> FilterBySourceId(this IReadOnlyList<FlashPlateInfo> list, string sourceId)
        {
            // The match is on the nested Source.SourceId of each plate, not on a field of the
            // plate itself.
            return !string.IsNullOrEmpty(sourceId)
                ? list.Where(r => r.Source.SourceId == sourceId).ToList()
                : list;
        }

        public static IReadOnlyList<FlashPlateInfo> FilterByStatus(this IReadOnlyList<FlashPlateInfo> list, string rawStatus)
        {
            if (string.IsNullOrEmpty(rawStatus))
            {
                return list;
            }

            // The raw status is a comma-separated list, and each plate's Status text must equal
            // one piece exactly; e.g. "A,B" keeps plates whose status prints as A or B. Pieces are
            // compared as split, without trimming.
            var statuses = rawStatus.Split(',');
            return list.Where(r => statuses.Contains(r.Status.ToString())).ToList();
        }

        public static IReadOnlyList<FlashPlateInfo> FilterByUuid(this IReadOnlyList<FlashPlateInfo> list, string uuid)
        {
            return !string.IsNullOrEmpty(uuid)
                ? list.Where(r => r.Uuid == uuid).ToList()
                : list;
        }

        public static FlashPlateInfo GetByUuid(this IReadOnlyList<FlashPlateInfo> list, string uuid)
        {
            // Returns the first plate with that uuid, or null when none matches; unlike the
            // filters, a null or empty uuid is compared as is rather than skipped.
            return list.FirstOrDefault(r => r.Uuid == uuid);
        }
    }
}
