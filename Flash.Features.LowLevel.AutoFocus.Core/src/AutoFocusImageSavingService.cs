/*
 * Saves the frames from one autofocus run to a folder under Storage named for the well and section
 * of the given microplate position, alongside a FocusData.txt index. The index lists each image's
 * Z and focus score, then the best Z. The size of each saved file is then logged. The folder name
 * and image format come from AutoFocusParameters, which reads the current cached settings on each
 * access.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Coordinate;
using Flash.DataModel.Microplate;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Core.Models;

namespace Flash.Features.LowLevel.AutoFocus.Core;

public sealed class AutoFocusImageSavingService : IAutoFocusImageSavingService
{
    private readonly ICSWLogger _logger;
    private readonly ISystemInformationProvider _systemInformationProvider;
    private readonly AutoFocusParameters _parameters;

    public AutoFocusImageSavingService(ICSWLogger logger,
        ISystemInformationProvider systemInformationProvider, AutoFocusParameters parameters)
    {
        _logger = logger;
        _systemInformationProvider = systemInformationProvider;
        _parameters = parameters;
    }

    public void SaveImages(MicroplatePos pos, double bestPosition, FocusFramesCollection focusFramesCollection)
    {
        var folder = Path.Combine("Storage", _parameters.SaveDirectory,
            $"well_{pos.WellRow}_{pos.WellCol}_Section_{pos.SectionRow}_{pos.SectionCol}");
        var i = 0;
        var details = new List<(string file, long size)>();

        // CreateDirectory does nothing if the folder already exists, and CreateText overwrites an
        // existing FocusData.txt, so a repeated run for the same position replaces the index.
        Directory.CreateDirectory(folder);
        using var focusData = File.CreateText(Path.Combine(folder, "FocusData.txt"));
        {
            foreach (var frame in focusFramesCollection.Frames)
            {
                // The counter starts at 1 and makes each name unique even when two frames share
                // the same Z.
                i++;
                // The Z value is formatted with three decimals and the counter is appended, then
                // every dot becomes an underscore so the only dot left is the extension's; a
                // formatted value of 12.500 on the second frame becomes 12_500_2.
                var uniqueFileName = $"{frame.Z.ToPrecisionOfPositionDouble(3):.000}_{i}".Replace('.', '_');
                var saveFileName = uniqueFileName + "." + _parameters.SaveFormat;
                var filePath = Path.Combine(folder, saveFileName);
                frame.Frame.Save(filePath, _systemInformationProvider.IsLinux);
                focusData.WriteLine("{0}: Z={1}; FocusScore={2}", saveFileName, frame.Z, frame.Focus);
                // The size is read only after Save returns, so the file must exist at filePath by
                // then.
                var fileSize = new FileInfo(filePath).Length;

                details.Add((filePath, fileSize));
            }
        
            // The best Z is written after all frames are listed, and the writer is flushed when it
            // is disposed at the end of the method.
            focusData.WriteLine($"\r\nBest Focus at Z={bestPosition}");
            LogSavedImages(details);
        }
    }

    private void LogSavedImages(IReadOnlyCollection<(string file, long size)> files)
    {
        // The size uses integer division, so files under 1024 bytes show as 0 KiB.
        var details = files.Select(x => $"Size: {x.size / 1024} KiB :: {x.file}");
        var message = string.Join(System.Environment.NewLine, details);
        _logger.LogInfo($"Autofocus, saved {files.Count} image(s){System.Environment.NewLine}" + message);
    }
}
