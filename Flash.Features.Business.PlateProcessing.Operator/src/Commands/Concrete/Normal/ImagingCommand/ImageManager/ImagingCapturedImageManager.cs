/*
 * Buffers captured frames in memory and later writes them to disk as PNG files with embedded
 * metadata. Callers append batches with AddRange, then call SaveToDiskAndCleanBuffer. That method
 * saves every buffered item in parallel, then disposes each frame and empties the list. Dispose
 * performs only the release, so frames not yet saved are discarded. The list is the only shared
 * state, and it must not be changed while a save is enumerating it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.Services.SystemInfo.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public class ImagingCapturedImageManager : IDisposable
{
    private readonly ICSWLogger _logger;
    private readonly IPngMetadataHelper _pngFileService;
    private readonly ISystemInformationProvider _systemInformationProvider;
    /// <summary>
    /// Owns the buffered frames: each one is disposed exactly when the list is cleared.
    /// </summary>
    private readonly List<ImagingCapturedImageData> _data;
    
    public ImagingCapturedImageManager(ICSWLogger logger, IPngMetadataHelper pngFileService, ISystemInformationProvider systemInformationProvider)
    {
        _logger = logger;
        _pngFileService = pngFileService;
        _systemInformationProvider = systemInformationProvider;
        _data = new List<ImagingCapturedImageData>();
    }

    public int ImageCount => _data.Count;

    public void AddRange(IList<ImagingCapturedImageData> collection)
    {
        _logger.LogDebug($"Adding a new {collection.Count()} frames to memory.");
        _data.AddRange(collection);
    }
    
    public void Dispose()
    {
        _logger.LogDebug("Start disposing");
        CleanAndReleaseBuffer();
        _logger.LogDebug("Disposing done");
    }

    public void SaveToDiskAndCleanBuffer()
    {
        _logger.LogDebug("SaveToDisk, start saving");
        // Items are processed concurrently, and a failure on one item is logged without stopping
        // the others.
        Parallel.ForEach(_data, (data) =>
        {
            // CreateDirectory succeeds if the folder already exists, so concurrent items for the
            // same well can both reach it safely.
            if (!Directory.Exists(data.WellPath))
            {
                _logger.LogDebug("SaveToDisk, create new directory, " + data.WellPath);
                Directory.CreateDirectory(data.WellPath);
            }
            try
            {
                data.Frame.Save(data.ImagePath, _systemInformationProvider.IsLinux);    
                _pngFileService.InsertMetadata(data.ImagePath, data.Metadata);
                // Reads the file back so the log reports how many text entries actually ended up
                // in the saved file.
                var metadata = _pngFileService.ReadMetadata(data.ImagePath);
                _logger.LogInfo($"Successfully saved image and added {metadata.Count} metadata to {data.ImagePath}");
            }
            catch (Exception e)
            {
                _logger.LogError("Couldn't save image under '" + data.ImagePath + "'. Ignoring an error and continuing the process.", e);
                try
                {
                    // Any failure, including one after the pixels were written, removes the file
                    // so that no image without its metadata is left behind.
                    File.Delete(data.ImagePath);
                }
                catch (Exception exception)
                {
                    _logger.LogError("Couldn't cleanup file '" + data.ImagePath + "' - Ignoring an error.", exception);
                }
            }
        });
        
        // Runs only after all items finish, because Parallel.ForEach blocks until every iteration
        // completes.
        CleanAndReleaseBuffer();
        _logger.LogDebug("SaveToDisk, saving done");
    }

    private void CleanAndReleaseBuffer()
    {
        foreach (var imagingCapturedImageData in _data)
        {
            _logger.LogDebug("Dispose, " + imagingCapturedImageData.ImagePath);
            
            imagingCapturedImageData.Frame.Dispose();
        }
        
        _data.Clear();
    }
}
