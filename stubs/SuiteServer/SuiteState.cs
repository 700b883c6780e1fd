// Stands in for the outside lab data server ("Suite"): its in-memory state (plates, plate locks,
// labware files) and a record of everything the instrument sent to it, so a caller can see it.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuiteServer;

public sealed class SuiteState
{
    private readonly object _sync = new();
    private readonly string? _seedFile;
    private readonly Dictionary<string, JObject> _plates = new();
    private readonly Dictionary<string, string> _locks = new();
    private readonly List<JObject> _labwareFiles = new();
    private readonly Dictionary<string, List<JObject>> _received = new();

    public SuiteState(string? seedFile)
    {
        _seedFile = seedFile;
        Reset();
    }

    /// <summary>Drops all state and loads the seed file again (plates, locks, labware files).</summary>
    public void Reset()
    {
        lock (_sync)
        {
            _plates.Clear();
            _locks.Clear();
            _labwareFiles.Clear();
            _received.Clear();
            if (string.IsNullOrEmpty(_seedFile) || !File.Exists(_seedFile))
            {
                return;
            }

            var seed = (JObject)Parse(File.ReadAllText(_seedFile));
            foreach (var plate in seed["plates"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                PutPlate(plate);
            }

            foreach (var lockEntry in (seed["locks"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                _locks[lockEntry.Name] = lockEntry.Value.ToString().ToLowerInvariant();
            }

            _labwareFiles.AddRange(seed["labwareFiles"]?.Children<JObject>() ?? Enumerable.Empty<JObject>());
        }
    }

    /// <summary>Stores a plate (new or replacing the one with its uuid); a plate without uuid gets one.</summary>
    public JObject PutPlate(JObject plate)
    {
        lock (_sync)
        {
            var uuid = plate.Value<string>("uuid");
            if (string.IsNullOrEmpty(uuid))
            {
                uuid = Guid.NewGuid().ToString();
                plate["uuid"] = uuid;
            }

            // The Suite always answers lists, never null, for these two.
            if (plate["dpcrRunSteps"] is not JArray)
            {
                plate["dpcrRunSteps"] = new JArray();
            }

            if (plate["plateOwners"] is not JArray)
            {
                plate["plateOwners"] = new JArray();
            }

            _plates[uuid] = plate;
            return (JObject)plate.DeepClone();
        }
    }

    public JObject? GetPlate(string uuid)
    {
        lock (_sync)
        {
            return _plates.TryGetValue(uuid, out var plate) ? (JObject)plate.DeepClone() : null;
        }
    }

    /// <summary>Plates matching every filter given (null or empty filters match all).</summary>
    public JArray QueryPlates(string? barcode, string? name, string? sourceId, string? statusesIn, string? uuid)
    {
        var statuses = string.IsNullOrEmpty(statusesIn) ? null : statusesIn.Split(',');
        lock (_sync)
        {
            var found = _plates.Values.Where(p =>
                Matches(p.Value<string>("barcode"), barcode) &&
                Matches(p.Value<string>("name"), name) &&
                Matches(GetCaseless(p["source"] as JObject, "sourceId"), sourceId) &&
                Matches(p.Value<string>("uuid"), uuid) &&
                (statuses == null || statuses.Contains(p["status"]?.ToString())));
            return new JArray(found.Select(p => p.DeepClone()));
        }
    }

    /// <summary>Sets the barcode of a plate; false when the plate is unknown.</summary>
    public bool SetBarcode(string uuid, string? barcode)
    {
        lock (_sync)
        {
            if (!_plates.TryGetValue(uuid, out var plate))
            {
                return false;
            }

            plate["barcode"] = barcode;
            return true;
        }
    }

    /// <summary>The instrument id holding the lock on a plate, or null.</summary>
    public string? LockOwner(string uuid)
    {
        lock (_sync)
        {
            return _locks.TryGetValue(uuid, out var owner) ? owner : null;
        }
    }

    /// <summary>Locks a plate to an instrument unless another one holds it; returns the holder after the call.</summary>
    public string TryLock(string uuid, string instrumentId)
    {
        lock (_sync)
        {
            if (!_locks.TryGetValue(uuid, out var owner))
            {
                _locks[uuid] = owner = instrumentId;
            }

            return owner;
        }
    }

    /// <summary>Unlocks a plate held by this instrument (or by none); returns false when another one holds it.</summary>
    public bool TryUnlock(string uuid, string instrumentId)
    {
        lock (_sync)
        {
            if (_locks.TryGetValue(uuid, out var owner) && owner != instrumentId)
            {
                return false;
            }

            _locks.Remove(uuid);
            return true;
        }
    }

    public JArray LabwareFiles()
    {
        lock (_sync)
        {
            return new JArray(_labwareFiles.Select(f => f.DeepClone()));
        }
    }

    /// <summary>Keeps what the instrument sent, under a kind (notifications, images, ...).</summary>
    public void Record(string kind, JObject entry)
    {
        entry["receivedAt"] = DateTime.UtcNow;
        lock (_sync)
        {
            if (!_received.TryGetValue(kind, out var list))
            {
                _received[kind] = list = new List<JObject>();
            }

            list.Add(entry);
        }
    }

    public JObject Received()
    {
        lock (_sync)
        {
            var result = new JObject();
            foreach (var (kind, list) in _received)
            {
                result[kind] = new JArray(list.Select(e => e.DeepClone()));
            }

            result["locks"] = JObject.FromObject(_locks);
            return result;
        }
    }

    /// <summary>Parses JSON keeping date strings as sent (no re-formatting).</summary>
    public static JToken Parse(string json)
    {
        using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
        return JToken.ReadFrom(reader);
    }

    private static bool Matches(string? value, string? filter) => string.IsNullOrEmpty(filter) || value == filter;

    private static string? GetCaseless(JObject? obj, string name) =>
        obj?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();
}
