// Stands in for the outside lab data server ("Suite"): reads a multipart/form-data body into its
// named parts as raw bytes, whether or not a part carries a file name.
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace SuiteServer;

public sealed class MultipartParts
{
    private readonly Dictionary<string, (byte[] Data, string? ContentType, string? FileName)> _parts = new();

    public static async Task<MultipartParts?> ReadAsync(HttpRequest request)
    {
        if (!MediaTypeHeaderValue.TryParse(request.ContentType, out var mediaType) ||
            !mediaType.MediaType.Equals("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var boundary = HeaderUtilities.RemoveQuotes(mediaType.Boundary).Value;
        if (string.IsNullOrEmpty(boundary))
        {
            return null;
        }

        var result = new MultipartParts();
        var reader = new MultipartReader(boundary, request.Body);
        while (await reader.ReadNextSectionAsync() is { } section)
        {
            if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition))
            {
                continue;
            }

            using var buffer = new MemoryStream();
            await section.Body.CopyToAsync(buffer);
            var name = HeaderUtilities.RemoveQuotes(disposition.Name).Value ?? string.Empty;
            var fileName = HeaderUtilities.RemoveQuotes(disposition.FileName).Value;
            result._parts[name] = (buffer.ToArray(), section.ContentType, fileName);
        }

        return result;
    }

    public byte[]? Bytes(string name) => _parts.TryGetValue(name, out var part) ? part.Data : null;

    public string? ContentType(string name) => _parts.TryGetValue(name, out var part) ? part.ContentType : null;

    public string? FileName(string name) => _parts.TryGetValue(name, out var part) ? part.FileName : null;

    public string? Text(string name) => Bytes(name) is { } data ? System.Text.Encoding.UTF8.GetString(data) : null;
}
