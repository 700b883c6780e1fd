// Stands in for the outside lab data server ("Suite"): the endpoints the backend's Suite connector
// calls (paths relative to SuiteUrl, except the audit trail, which is relative to the host), plus
// /_stub/* endpoints to seed plates, see what was received and reset the state.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuiteServer;

public static class SuiteEndpoints
{
    private const string AuditTrailPath = "instrument/v0/audit-trail/events";
    private const string LogsTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";

    public static void Map(WebApplication app, string basePath, string acceptVersion)
    {
        var suite = app.MapGroup(basePath);

        suite.MapGet("test-connection", (HttpContext ctx) => TestConnection(ctx, acceptVersion));
        suite.MapGet("v2/plate", (HttpRequest req, SuiteState state) => Json(state.QueryPlates(
            req.Query["barcode"], req.Query["name"], req.Query["sourceId"], req.Query["statusesIn"], req.Query["uuid"])));
        suite.MapGet("v2/plate/{uuid}", GetPlate);
        suite.MapGet("v2/plate{uuid}", GetPlate); // the connector writes "v2/plate" + id with no slash
        suite.MapPost("v2/plate", PostPlate);
        suite.MapGet("v2/lockPlate/{uuid}", LockPlate);
        suite.MapDelete("lockPlate/{uuid}", UnlockPlate);
        suite.MapPut("plate-barcode/{uuid}", SetBarcode);
        suite.MapPost("plate/{uuid}/notification", Notify);
        suite.MapPost("plate/{uuid}/run-step/{runStepId}/image/{position}", UploadImage);
        suite.MapPost("service/log", UploadSupportPackage);
        suite.MapPost("register", Register);
        suite.MapGet("labwareFiles", LabwareFiles);
        app.MapPost(AuditTrailPath, AuditTrailEvent);
        if (basePath.Trim('/').Length > 0)
        {
            suite.MapPost(AuditTrailPath, AuditTrailEvent);
        }

        app.MapPost("/_stub/plates", SeedPlates);
        app.MapGet("/_stub/received", (SuiteState state) => Json(state.Received()));
        app.MapPost("/_stub/reset", (SuiteState state) =>
        {
            state.Reset();
            return Results.Ok();
        });
    }

    private static IResult TestConnection(HttpContext ctx, string acceptVersion)
    {
        ctx.Response.Headers["Accept-version"] = acceptVersion;
        var sent = ctx.Request.Headers["Accept-version"].ToString();
        if (sent.Length > 0 && sent != acceptVersion)
        {
            // The connector reads "201" / this text in the body as an API version mismatch.
            return Error(StatusCodes.Status406NotAcceptable, 201,
                $"Incompatible software versions: instrument {sent}, suite {acceptVersion}");
        }

        return Results.Text("OK");
    }

    private static IResult GetPlate(string uuid, SuiteState state) =>
        state.GetPlate(uuid) is { } plate ? Json(plate) : PlateNotFound(uuid);

    private static async Task<IResult> PostPlate(HttpRequest req, SuiteState state)
    {
        if (await ReadJsonAsync(req) is not JObject plate)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "A plate JSON object is expected");
        }

        plate["modificationDate"] = DateTime.UtcNow.ToString("o");
        var stored = state.PutPlate(plate);
        state.Record("postedPlates", new JObject { ["userName"] = Header(req, "userName"), ["plate"] = stored.DeepClone() });
        return Json(stored);
    }

    private static IResult LockPlate(string uuid, HttpRequest req, SuiteState state)
    {
        var instrumentId = Header(req, "instrumentid")?.ToLowerInvariant();
        if (string.IsNullOrEmpty(instrumentId))
        {
            return Error(StatusCodes.Status400BadRequest, "MissingInstrumentId", "Header instrumentid is required");
        }

        if (state.GetPlate(uuid) is not { } plate)
        {
            return PlateNotFound(uuid);
        }

        var owner = state.TryLock(uuid, instrumentId);
        return owner == instrumentId ? Json(plate) : LockedElsewhere(uuid, owner);
    }

    private static IResult UnlockPlate(string uuid, HttpRequest req, SuiteState state)
    {
        var instrumentId = Header(req, "instrumentid")?.ToLowerInvariant();
        if (string.IsNullOrEmpty(instrumentId))
        {
            return Error(StatusCodes.Status400BadRequest, "MissingInstrumentId", "Header instrumentid is required");
        }

        if (state.GetPlate(uuid) is not { } plate)
        {
            return PlateNotFound(uuid);
        }

        return state.TryUnlock(uuid, instrumentId) ? Json(plate) : LockedElsewhere(uuid, state.LockOwner(uuid));
    }

    private static async Task<IResult> SetBarcode(string uuid, HttpRequest req, SuiteState state)
    {
        var barcode = (await ReadJsonAsync(req) as JObject)?.Value<string>("barcode");
        if (barcode == null)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "{\"barcode\": \"...\"} is expected");
        }

        if (!state.SetBarcode(uuid, barcode))
        {
            return PlateNotFound(uuid);
        }

        state.Record("barcodes", new JObject { ["uuid"] = uuid, ["barcode"] = barcode, ["userName"] = Header(req, "userName") });
        return Results.Ok();
    }

    private static async Task<IResult> Notify(string uuid, HttpRequest req, SuiteState state)
    {
        if (await ReadJsonAsync(req) is not JObject notification)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "A notification JSON object is expected");
        }

        if (state.GetPlate(uuid) == null)
        {
            return PlateNotFound(uuid);
        }

        state.Record("notifications", new JObject { ["uuid"] = uuid, ["notification"] = notification });
        return Results.Ok();
    }

    private static async Task<IResult> UploadImage(string uuid, string runStepId, string position, HttpRequest req, SuiteState state)
    {
        if (state.GetPlate(uuid) == null)
        {
            return PlateNotFound(uuid);
        }

        var form = await MultipartParts.ReadAsync(req);
        var file = form?.Bytes("file");
        var checksum = form?.Text("checksum");
        if (file == null || string.IsNullOrEmpty(checksum))
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "Multipart parts 'file' and 'checksum' are required");
        }

        var md5 = Convert.ToHexString(MD5.HashData(file));
        if (!md5.Equals(checksum, StringComparison.OrdinalIgnoreCase))
        {
            return Error(StatusCodes.Status400BadRequest, "ChecksumMismatch", $"MD5 of the file is {md5.ToLowerInvariant()}, checksum sent {checksum}");
        }

        if (ZipEntries(file) is not { } entries)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidZip", "The file is not a zip archive");
        }

        state.Record("images", new JObject
        {
            ["uuid"] = uuid,
            ["runStepId"] = runStepId,
            ["position"] = position,
            ["checksum"] = checksum,
            ["cannonicalPath"] = form!.Text("cannonicalPath"),
            ["creationDate"] = form.Text("creationDate"),
            ["contentType"] = form.ContentType("file"),
            ["size"] = file.Length,
            ["entries"] = entries,
        });
        return Results.Ok();
    }

    private static async Task<IResult> UploadSupportPackage(HttpRequest req, SuiteState state)
    {
        string? start = req.Query["logsStartTime"], end = req.Query["logsEndTime"];
        if (!IsLogsTime(start) || !IsLogsTime(end))
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidQuery", $"logsStartTime and logsEndTime are expected as {LogsTimeFormat}");
        }

        var checksum = Header(req, "checksum");
        var form = await MultipartParts.ReadAsync(req);
        var file = form?.Bytes("file");
        if (file == null || string.IsNullOrEmpty(checksum))
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "Multipart part 'file' and header 'checksum' are required");
        }

        var sha1 = SHA1.HashData(file);
        var sha1Hex = Convert.ToHexString(sha1);
        if (!sha1Hex.Equals(checksum, StringComparison.OrdinalIgnoreCase) && checksum != Convert.ToBase64String(sha1))
        {
            return Error(StatusCodes.Status400BadRequest, "ChecksumMismatch", $"SHA1 of the file is {sha1Hex.ToLowerInvariant()}, checksum sent {checksum}");
        }

        if (ZipEntries(file) is not { } entries)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidZip", "The file is not a zip archive");
        }

        state.Record("supportPackages", new JObject
        {
            ["fileName"] = form!.FileName("file"),
            ["logsStartTime"] = start,
            ["logsEndTime"] = end,
            ["checksum"] = checksum,
            ["size"] = file.Length,
            ["entries"] = entries,
        });
        return Results.Ok();
    }

    private static IResult Register(HttpRequest req, SuiteState state)
    {
        var entry = new JObject { ["instrumentid"] = Header(req, "instrumentid") };
        foreach (var name in new[] { "nickname", "serialNumber", "deviceName", "cswVersion", "instrumentType", "instrumentVersion" })
        {
            entry[name] = Header(req, name);
        }

        if (string.IsNullOrEmpty(entry.Value<string>("serialNumber")))
        {
            return Error(StatusCodes.Status400BadRequest, "MissingSerialNumber", "Header serialNumber is required");
        }

        state.Record("registrations", entry);
        return Results.Ok();
    }

    private static IResult LabwareFiles(SuiteState state)
    {
        var files = new JArray(state.LabwareFiles().Children<JObject>().Select(f => new JObject
        {
            ["name"] = f.Value<string>("name"),
            ["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(f.Value<string>("content") ?? string.Empty)),
        }));
        return Json(files);
    }

    private static async Task<IResult> AuditTrailEvent(HttpRequest req, SuiteState state)
    {
        if (await ReadJsonAsync(req) is not JObject auditEvent ||
            string.IsNullOrEmpty(auditEvent.Value<string>("eventAction")) || auditEvent["eventActionDate"] == null)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "eventAction and eventActionDate are required");
        }

        state.Record("auditEvents", new JObject { ["userName"] = Header(req, "userName"), ["event"] = auditEvent });
        return Results.Ok();
    }

    private static async Task<IResult> SeedPlates(HttpRequest req, SuiteState state)
    {
        var body = await ReadJsonAsync(req);
        var plates = body as JArray ?? (body is JObject one ? new JArray(one) : null);
        if (plates == null)
        {
            return Error(StatusCodes.Status400BadRequest, "InvalidBody", "A plate JSON object or array is expected");
        }

        return Json(new JArray(plates.Children<JObject>().Select(state.PutPlate)));
    }

    private static async Task<JToken?> ReadJsonAsync(HttpRequest req)
    {
        using var reader = new StreamReader(req.Body);
        var text = await reader.ReadToEndAsync();
        try
        {
            return string.IsNullOrWhiteSpace(text) ? null : SuiteState.Parse(text);
        }
        catch (JsonReaderException)
        {
            return null;
        }
    }

    private static JArray? ZipEntries(byte[] file)
    {
        try
        {
            using var zip = new ZipArchive(new MemoryStream(file), ZipArchiveMode.Read);
            return new JArray(zip.Entries.Select(e => e.FullName));
        }
        catch (InvalidDataException)
        {
            return null;
        }
    }

    private static bool IsLogsTime(string? value) =>
        DateTime.TryParseExact(value, LogsTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);

    private static string? Header(HttpRequest req, string name) =>
        req.Headers.TryGetValue(name, out var value) ? value.ToString() : null;

    private static IResult PlateNotFound(string uuid) =>
        Error(StatusCodes.Status404NotFound, "PlateNotFound", $"No plate {uuid}");

    private static IResult LockedElsewhere(string uuid, string? owner) =>
        Error(StatusCodes.Status409Conflict, "PlateLockedByAnotherInstrument", $"Plate {uuid} is locked by instrument {owner}");

    private static IResult Error(int status, object code, string message) =>
        Results.Content(new JObject { ["code"] = JToken.FromObject(code), ["message"] = message }.ToString(Formatting.None),
            "application/json", statusCode: status);

    private static IResult Json(JToken token) => Results.Content(token.ToString(Formatting.None), "application/json");
}
