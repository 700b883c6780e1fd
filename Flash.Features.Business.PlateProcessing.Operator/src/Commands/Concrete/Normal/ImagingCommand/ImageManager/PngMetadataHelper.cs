/*
 * Reads and writes PNG text metadata by rewriting the whole file through a PNG chunk library.
 * InsertMetadata loads the file, inserts one tEXt chunk per entry ahead of the image data, and
 * overwrites the file, retrying if an attempt fails. ReadMetadata parses the tEXt chunks back into
 * a dictionary. Both methods encode text as Latin-1, so characters outside that set do not
 * round-trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Talbetra.Flash.Common.Logger;
using Koyashiro.PngChunkUtil;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public class PngMetadataHelper : IPngMetadataHelper
{
    private readonly ICSWLogger _logger;
    
    /// <summary>
    /// Separates the keyword from the text inside a tEXt chunk, as the PNG format defines.
    /// </summary>
    private const string NULL_SEPARATOR = "\0";
    private const string TEXT_TYPE = "tEXt";
    private const string IDAT_TYPE = "IDAT";
    
    public PngMetadataHelper(ICSWLogger logger)
    {
        _logger = logger;
    }

    public void InsertMetadata(string path, IReadOnlyDictionary<string, string> metadata)
    {
        // Each attempt rereads the file, so a retry starts from the current disk contents.
        // Attempts are 10 ms apart, and the third failure is logged and rethrown.
        for (int i = 0; i < 3; ++i) //trying 3 times
        {
            try
            {
                var currentBytes = File.ReadAllBytes(path);
                ApplyTextChunks(ref currentBytes, metadata);
                // FileMode.Create truncates the file, so the old bytes are fully replaced by the
                // rebuilt chunk list.
                using var fs = new FileStream(path, FileMode.Create);
                fs.Write(currentBytes);
                return;
            }
            catch (Exception e)
            {
                if (i < 2)
                {
                    _logger.LogWarn($"Unable to add metadata to {path}, try one more time. Error: {e}.");
                    Thread.Sleep(10);
                }
                else
                {
                    _logger.LogError($"Unable to add metadata to {path}, no more retry.", e);
                    throw;
                }
            }
        }
    }

    public IReadOnlyDictionary<string, string> ReadMetadata(string path)
    {
        IDictionary<string, string> metadata = new Dictionary<string, string>();
        var currentBytes = File.ReadAllBytes(path);
        List<Chunk> tmpChunks = PngReader.ReadBytes(currentBytes).ToList();

        var chunks = tmpChunks.Where(ch => ch.ChunkType == TEXT_TYPE).ToList();
        foreach (var chunk in chunks)
        {
            var decodedChunkText = Encoding.Latin1.GetString(chunk.ChunkDataBytes.ToArray());
            var splitChunkText = decodedChunkText.Split(NULL_SEPARATOR);
            // Text containing a further null byte splits into more parts and is skipped. A
            // repeated keyword makes Add throw.
            if (splitChunkText.Length == 2)
            {
                metadata.Add(splitChunkText[0], splitChunkText[1]);
                _logger.LogDebug("[KEY]: " + splitChunkText[0] + " [VALUE]: " + splitChunkText[1]);
            }
        }
        
        return new ReadOnlyDictionary<string, string>(metadata);
    }
    
    private void ApplyTextChunks(ref byte[] fileBytes, IReadOnlyDictionary<string, string> metadata)
    {
        List<Chunk> tmpChunks = PngReader.ReadBytes(fileBytes).ToList();
        
        byte[] textType = Encoding.ASCII.GetBytes(TEXT_TYPE);
        
        foreach (var chunk in metadata)
        {
            var (key, value) = chunk;
            // Looked up for each entry because every insert shifts the data chunk. Inserting at
            // its index keeps the entries in dictionary order just before the first IDAT. Without
            // an IDAT the index is -1, Insert throws, and the attempt fails.
            var idatChunkIndex = tmpChunks.FindIndex(c => c.ChunkType == IDAT_TYPE);
            var chunkData = Encoding.Latin1.GetBytes(key + NULL_SEPARATOR + value);
            // An entry the library rejects is dropped without any log.
            if (Chunk.TryCreate(textType, chunkData, out var textChunk))
            {
                tmpChunks.Insert(idatChunkIndex, textChunk);
            }
        }
        fileBytes = PngWriter.WriteBytes(tmpChunks.ToArray());
    }
}
