/*
 * Copies servicing results from local storage to the primary removable disk, and reports plate
 * geometry for a barcode. A single capture becomes one PNG whose folder is built from the
 * instrument serial number, plate barcode and well number, and whose name encodes the capture
 * settings. Thermocycling logs are copied as a whole folder tree through DirectoryCopy. Instrument
 * settings are read from the cache on each access, and plate definitions come from the microplate
 * reference repository.
 */
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.RemovableDisk.Abstractions;
using Flash.DataModel.Service;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.MicroplateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using System;
using System.IO;

namespace Flash.Features.Business.Maintenance.Servicing.Core;

public class ServicingService
{
    private readonly ICacheService _cacheService;
    private readonly IRemovableDiskService _diskService;
    private readonly IMicroplateReferenceRepository _microplateReferenceRepository;
    private readonly ICSWLogger _logger;
    /// <summary>
    /// This is a relative path, so source files are resolved against the process's current working
    /// directory.
    /// </summary>
    private readonly string _resultDirectory = "Storage";

    public ServicingService(
        IRemovableDiskService diskService,
        ICacheService cacheService,
        IMicroplateReferenceRepository microplateReferenceRepository,
        ICSWLogger logger)
    {
        _diskService = diskService;
        _cacheService = cacheService;
        _microplateReferenceRepository = microplateReferenceRepository;
        _logger = logger;
    }

    /// <summary>
    /// Settings are read from the cache on every access rather than stored.
    /// </summary>
    private InstrumentSettingsJson Setting => _cacheService.GetInstrumentSettingsJson();

    public ServiceResponseCode CopySingleCaptureToDisk(ImagerSingleCaptureData imagerSingleCaptureData)
    {
        var disk = _diskService.GetPrimaryRemovableDisk();
        // Without a removable disk nothing is read or written, and a response code is returned
        // instead of an exception.
        if (disk == null)
        {
            return ServiceResponseCode.NoValidRemovableDiskWasFound;
        }

        // Get serial number to define folder
        var serialNumber = Setting.GetSerialNumber();

        // Get well number of single capture plate
        var microplateReference = _microplateReferenceRepository.GetFirstOrNull(imagerSingleCaptureData.Barcode);
        // The well number comes from the plate reference found for the capture's barcode,
        // evaluated at the capture's position.
        var wellNumber = microplateReference!.GetWellNumber(imagerSingleCaptureData.MicroplatePos);
        var sectionAlphabet = microplateReference!.GetSectionAlphabet(imagerSingleCaptureData.MicroplatePos);
        // The timestamp is local time to the second as 14 digits (4-digit year, then month, day,
        // 24-hour hour, minute, second), so otherwise identical captures taken in different
        // seconds get distinct file names.
        var currentDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");

        // Define disk destination path 
        var destinationFolderPath =
            Path.Combine(disk.RootDirectory.ToString(),
                serialNumber,
                imagerSingleCaptureData.Barcode,
                wellNumber.ToString().PadLeft(2, '0'));

        // Converting the single capture related info into the image name
        var destinationFileName = $"{imagerSingleCaptureData.CameraFilter}_{imagerSingleCaptureData.LedFilter}_{imagerSingleCaptureData.Exposure}_{imagerSingleCaptureData.Gain}_{imagerSingleCaptureData.LedPower}_{currentDateTime}.PNG";

        // Create the folder structure if folder does not exist yet
        if (!Directory.Exists(destinationFolderPath))
        {
            // CreateDirectory builds every missing level of <disk root>/<serial>/<barcode>/<well>;
            // well 7 is padded to "07", while well 12 stays "12".
            Directory.CreateDirectory(destinationFolderPath);
        }

        // Destination file path to be copied into.
        var destinationFilePath = Path.Combine(destinationFolderPath, destinationFileName);

        // Source file path to be copied from.
        var sourceFilePath = Path.Combine(_resultDirectory, "SingleCapture", "image.PNG");

        // Overwrite is true, so a file with the same name already on the disk is replaced. The
        // source is always Storage/SingleCapture/image.PNG, and copy failures propagate as
        // exceptions because this method has no catch.
        File.Copy(sourceFilePath, destinationFilePath, true);
        return ServiceResponseCode.NoError;
    }

    public ServiceResponseCode CopySingleThermocyclingToDisk(CyclerSingleThermocyclingData cyclerSingleThermocyclingData)
    {
        var disk = _diskService.GetPrimaryRemovableDisk();
        if (disk == null)
        {
            return ServiceResponseCode.NoValidRemovableDiskWasFound;
        }

        try
        {
            // Get serial number to define source folder
            var serialNumber = Setting.GetSerialNumber();

            // Define source and destination folders
            var sourceFolderPath =
                Path.Combine(_resultDirectory, "SingleThermocycling", cyclerSingleThermocyclingData.ModuleIndex.ToString());
            // The destination is <disk root>/ThermocyclingServicingLogs/<serial>/<barcode>/<module
            // index>, mirroring the source folder Storage/SingleThermocycling/<module index>.
            var destinationFolderPath = Path.Combine(disk.RootDirectory.ToString(), "ThermocyclingServicingLogs",
                serialNumber, cyclerSingleThermocyclingData.Barcode, cyclerSingleThermocyclingData.ModuleIndex.ToString()
            );

            // Create the folder structure if folder does not exist yet
            if (!Directory.Exists(destinationFolderPath))
            {
                Directory.CreateDirectory(destinationFolderPath);
            }

            // Subfolders are copied recursively. A missing source folder throws
            // DirectoryNotFoundException, which is an IOException, so it is caught below and
            // returned as the log-saving error code.
            DirectoryCopy(sourceFolderPath, destinationFolderPath, true);
            return ServiceResponseCode.NoError;
        }
        catch (IOException e)
        {
            _logger.LogException("Error occurred during saving logs form the thermocycling", e);
            return ServiceResponseCode.ErrorWhenSavingLogsFromTheThermocycling;
        }
    }

    public PlateRowColDefinitionData GetPlateRowColDefinition(string barcode)
    {
        var microplateReference = _microplateReferenceRepository.GetFirstOrNull(barcode);

        // The counts and section counts from the row and column definitions are cast to int for
        // the returned data.
        var plateRowColDefinition = new PlateRowColDefinitionData()
        {
            RowCount = (int)microplateReference!.RowDefinition.Count,
            ColCount = (int)microplateReference!.ColDefinition.Count,
            SectionRowCount = (int)microplateReference!.RowDefinition.Sections,
            SectionColCount = (int)microplateReference!.ColDefinition.Sections
        };

        return plateRowColDefinition;
    }

    /// <summary>
    /// Copies every file of the source folder into the destination, overwriting files of the same
    /// name, then repeats this for each subfolder when copySubDirs is true.
    /// </summary>
    private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        // Get the subdirectories for the specified directory.
        var dir = new DirectoryInfo(sourceDirName);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
        }

        // Subfolders are listed before the destination is created, so a destination nested
        // directly in the source is not picked up as one of them.
        var dirs = dir.GetDirectories();
        // If the destination directory doesn't exist, create it.

        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        // Get the files in the directory and copy them to the new location.
        var files = dir.GetFiles();
        foreach (var file in files)
        {
            var tempPath = Path.Combine(destDirName, file.Name);
            file.CopyTo(tempPath, true);
        }

        // If copying subdirectories, copy them and their contents to new location.
        if (copySubDirs)
        {
            foreach (var subdir in dirs)
            {
                var tempPath = Path.Combine(destDirName, subdir.Name);
                // Each recursion level creates its own destination folder before copying, so the
                // source tree structure is rebuilt beneath destDirName.
                DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
            }
        }
    }
}
