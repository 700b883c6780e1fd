/*
 * Decides what happens to one configuration file delivered by an update: keep the new copy,
 * restore the old copy, rename, delete, or merge selected fields from the old copy into its
 * variable file. Migrate picks at most one action by testing the InstrumentMigration lists in a
 * fixed order. Each list is matched against either the full new path or the path with the
 * ".{version}.{type}" part stripped. The private helpers act through IFileCommands, each after its
 * own existence checks. System-features files go first to PlexTypeService and then to
 * SystemFeaturesMigrator, which deletes the old copies the plex decision reads.
 */
namespace Flash.UpdateTool.Configuration.Services;

using System;
using System.IO;
using System.Linq;
using log4net;
using Newtonsoft.Json.Linq;
using Utils.FileSystem;
using Data;
using ConsoleTool.Core;
using ConsoleTool.Core.Helpers;
using Extensions;

public class MigratorService : IMigratorService
{
    private readonly IFileCommands _fileCommands;
    private readonly IPlexTypeService _plexTypeService;
    private readonly ISystemFeaturesMigrator _systemFeaturesMigrator;
    private readonly ILog _log;

    public MigratorService(
        ISystemFeaturesMigrator systemFeaturesMigrator, 
        IFileCommands fileCommands, 
        IPlexTypeService plexTypeService)
    {
        _systemFeaturesMigrator = systemFeaturesMigrator;
        _fileCommands = fileCommands;
        _plexTypeService = plexTypeService;
        _log = LogManager.GetLogger(typeof(MigratorService));
    }

    /// <summary>
    /// Branches are tried top to bottom and the first match wins, so a file named in several lists
    /// gets only the earliest action. An empty newFile or null settings does nothing.
    /// </summary>
    public void Migrate(
        string newFile,
        string oldFile,
        InstrumentMigration settings,
        string instrumentVersion,
        string instrumentType)
    {
        if (string.IsNullOrEmpty(newFile) || settings == null)
        {
            return;
        }

        // With version "D" and type "P1", "/cfg/Foo.D.P1.json" becomes "/cfg/Foo.json" and the
        // preferred old copy is "/cfg/Foo.json.old". A name without the suffix is left unchanged
        // by Replace.
        var versionType = $".{instrumentVersion}.{instrumentType}";
        var newFileWithoutPlateVersion = newFile.Replace(versionType, string.Empty);
        const string newOldExtension = ".old";
        var newOldFile = newFileWithoutPlateVersion + newOldExtension;
        var compatibleOldFile = BackwardCompatibilityHelper.GetCompatibleOldFileName(newOldFile);
        // Takes the ".old" name when it exists, otherwise the name from
        // BackwardCompatibilityHelper, whose existence is not checked here.
        var fileNameNewOrOldExtension = _fileCommands.Exists(newOldFile) ? newOldFile : compatibleOldFile;

        // RemoveFiles and SystemFeaturesToBeUpdated are matched against the full new path,
        // including any version/type suffix.
        if (settings.RemoveFiles.Any(f => PathExtensions.Equals(newFile, f)))
        {
            RemoveFiles(newFile, oldFile);
        }
        else if (settings.SystemFeaturesToBeUpdated.Any(f => PathExtensions.Equals(newFile, f)))
        {
            // No file is replaced for this entry; instrument settings are updated and the old
            // system-features copies removed.
            MigrateSystemFeatures(newFile, settings, instrumentVersion, instrumentType);
        }
        else if (settings.KeepOldFiles.Any(f => PathExtensions.Equals(newFileWithoutPlateVersion, f)) && !string.IsNullOrEmpty(fileNameNewOrOldExtension))
        {
            // KeepOldFiles is checked here against the stripped path and again further down
            // against the full path. This earlier check also requires a non-empty old-copy name.
            KeepOldVersion(newFile, fileNameNewOrOldExtension);
        }
        else if (settings.RenameFiles.Any(f => PathExtensions.Equals(newFileWithoutPlateVersion, f.Value)))
        {
            // RenameFiles maps an old file name (Key) to its new stripped path (Value). The old
            // copy is looked for as "<Key file name>.old" in the new file's directory, e.g. Key
            // "Bar.json" gives "/cfg/Bar.json.old".
            var renameSetting = settings.RenameFiles.First(f => PathExtensions.Equals(newFileWithoutPlateVersion, f.Value));
            var oldFileBeforeRename = $"{Path.GetDirectoryName(newFile)}{Path.DirectorySeparatorChar}{Path.GetFileName(renameSetting.Key)}{newOldExtension}";
            if (!_fileCommands.Exists(oldFileBeforeRename))
            {
                _log.Debug("Old file not found for '" + newFile + "', update skipped");
                return;
            }
            // Moves the old copy over the new file, so the previous contents survive under the new
            // name.
            RenameFile(oldFileBeforeRename, newFile);
        }
        else if ((string.IsNullOrEmpty(oldFile) || !_fileCommands.Exists(oldFile)) && !_fileCommands.Exists(fileNameNewOrOldExtension))
        {
            // Reached when neither the caller's oldFile nor the derived old copy exists; the
            // delivered file stays as it is.
            _log.Debug("Old file not found for '" + newFile + "', update skipped");
        }
        else if (settings.KeepOldFiles.Any(f => PathExtensions.Equals(newFile, f)))
        {
            // Full-path match on KeepOldFiles, using the caller's oldFile rather than the derived
            // ".old" name.
            KeepOldVersion(newFile, oldFile);
        }
        else if(settings.UpdateFileFields.Any( f => PathExtensions.Equals(newFileWithoutPlateVersion, f.Key)))
        {
            // UpdateFileFields maps a stripped path to the JSON paths whose values are carried
            // from the old file into the variable file.
            var currentVarSchema = settings.UpdateFileFields.First(f => PathExtensions.Equals(newFileWithoutPlateVersion, f.Key));
            // The merge target is preferably "<stripped name>.var.json.old", e.g.
            // "/cfg/Foo.var.json.old". When that is missing, the versioned
            // "/cfg/Foo.D.P1.var.json" is updated in place instead.
            var newVarFileNamePath = Path.Combine(Path.GetDirectoryName(newFileWithoutPlateVersion),
                $"{Path.GetFileNameWithoutExtension(newFileWithoutPlateVersion)}.var.json{newOldExtension}");
            var originalVarFile = Path.Combine(Path.GetDirectoryName(newFile),
                $"{Path.GetFileNameWithoutExtension(newFile)}.var.json");
            var removeExtraVar = true;
            if (!_fileCommands.Exists(newVarFileNamePath))
            {
                newVarFileNamePath = originalVarFile;
                removeExtraVar = false;
            }
            var partialModelFileName = Path.GetFileName(newFileWithoutPlateVersion);
            // The partial model is looked up by the stripped file name in the directory
            // PathResolver resolves for "PartialModels".
            var partialModelFullName = Path.Combine(PathResolver.ResolveValidPath("PartialModels"), partialModelFileName);
            // The merge is skipped unless the target variable file, the old file and the partial
            // model all exist.
            if (_fileCommands.Exists(newVarFileNamePath) && _fileCommands.Exists(oldFile) && _fileCommands.Exists(partialModelFullName))
            {
                UpdateFileFields(newVarFileNamePath, oldFile, partialModelFullName,  currentVarSchema.Value);
            }

            // When the ".old" variable file was the target, it replaces the versioned variable
            // file whether or not the merge ran, so the result ends up under the versioned name.
            if (removeExtraVar)
            {
                if (_fileCommands.Exists(originalVarFile)) _fileCommands.Delete(originalVarFile);
                if (_fileCommands.Exists(newVarFileNamePath)) _fileCommands.Move(newVarFileNamePath, originalVarFile);
            }
        }
        else
        {
            // For a versioned file whose derived old copy exists, that copy is the one acted on;
            // otherwise the caller's oldFile is used.
            var isPlateVersionMigration = newFile.Contains(versionType);
            var isVarFile = newFile.EndsWith(".var.json", StringComparison.InvariantCulture);
            var originalOldFileName = isPlateVersionMigration && !string.IsNullOrEmpty(fileNameNewOrOldExtension) && _fileCommands.Exists(fileNameNewOrOldExtension)
                ? fileNameNewOrOldExtension
                : oldFile;
            // Variable files keep the old copy's content. All other files keep the new content,
            // and their old copy is deleted.
            if (isVarFile)
            {
                KeepOldVersion(newFile, originalOldFileName);
            }
            else
            {
                KeepNewVersion(originalOldFileName);
            }
        }
    }

    public void MigrateSystemFeatures(string systemFeaturesPath, InstrumentMigration settings, string instrumentVersion, string instrumentType)
    {
        // This must run before the migrator below, because plex detection reads the ".json.old"
        // and ".var.json.old" copies that the migrator deletes.
        _plexTypeService.UpdatePlexType(instrumentVersion, instrumentType, settings.SpecialInstruments, systemFeaturesPath);
        _systemFeaturesMigrator.MigrateSystemFeatures(systemFeaturesPath);
    }

    private void KeepNewVersion(string oldFile)
    {
        _log.Debug("Trying to remove '" + oldFile + "'");
        if (_fileCommands.Exists(oldFile))
        {
            _fileCommands.Delete(oldFile);
            _log.Debug("Old file removed '" + oldFile + "', used new file");
        }
        else
        {
            _log.Debug("File '" + oldFile + "' not exist");
        }
    }

    /// <summary>
    /// Replaces newFile with oldFile by deleting then moving. If either file is missing, nothing
    /// changes on disk, though the log still names the old file.
    /// </summary>
    private void KeepOldVersion(string newFile, string oldFile)
    {
        _log.Debug("Trying to remove '" + newFile + "'");
        if (_fileCommands.Exists(newFile))
        {
            if (_fileCommands.Exists(oldFile))
            {
                _fileCommands.Delete(newFile);
                _fileCommands.Move(oldFile, newFile);
            }
            _log.Debug("New file removed, and used old file '" + oldFile + "'");
        }
        else
        {
            _log.Debug($"File '{newFile}' not exist, and used old file '{oldFile}'");
        }
    }

    /// <summary>
    /// Deletes both copies independently; a missing or empty oldFile only produces a log entry.
    /// </summary>
    private void RemoveFiles(string newFile, string oldFile)
    {
        _log.Debug("Trying to remove '" + newFile + "'");
        if (_fileCommands.Exists(newFile))
        {
            _fileCommands.Delete(newFile);
            _log.Debug("File '" + newFile + "' removed");
        }
        else
        {
            _log.Debug("File '" + newFile + "' not exist");
        }

        _log.Debug("Trying to remove '" + oldFile + "'");
        if (!string.IsNullOrEmpty(oldFile) && _fileCommands.Exists(oldFile))
        {
            _fileCommands.Delete(oldFile);
            _log.Debug("Old file '" + oldFile + "' removed");
        }
        else
        {
            _log.Debug("File '" + oldFile + "' not exist");
        }
    }

    /// <summary>
    /// Moves newFile to a file named like newRenameFile in newFile's own directory, deleting any
    /// file already there first so the move has a free target.
    /// </summary>
    private void RenameFile(string newFile, string newRenameFile)
    {
        var newRenameFileName = Path.Combine(Path.GetDirectoryName(newFile), Path.GetFileName(newRenameFile));
        if (_fileCommands.Exists(newRenameFileName))
        {
            _fileCommands.Delete(newRenameFileName);
            _log.Debug("Previous version of file '" + newRenameFileName + "' removed");
        }

        if (_fileCommands.Exists(newFile))
        {
            _fileCommands.Move(newFile, newRenameFileName);
        }
        _log.Debug("New file renamed to " + newFile);
    }

    /// <summary>
    /// Copies each field, given as a SelectToken JSON path, from the old file into the partial
    /// model. It then merges the partial model into varFile and writes the result back, with values
    /// from the partial model overriding those in varFile.
    /// </summary>
    private void UpdateFileFields(string varFile, string oldFile, string partialModel, string[] fields)
    {
        // A null field list, or a null read of any of the three files, ends the method before
        // anything is written or deleted.
        if (fields == null)
        {
            return;
        }
        try
        {
            _log.Debug("Use partial model " + partialModel);
            var oldFileContent = _fileCommands.ReadAllText(oldFile);
            if (oldFileContent == null)
            {
                return;
            }
            var jsonOldFile = JObject.Parse(oldFileContent);
            var partialModelContent = _fileCommands.ReadAllText(partialModel);
            if (partialModelContent == null)
            {
                return;
            }
            var jsonPartialModel = JObject.Parse(partialModelContent);
            foreach (var field in fields)
            {
                _log.Debug("Moving field " + field + " to file " + varFile);
                var valueField = jsonOldFile.SelectToken(field);
                // Only paths already present in the partial model are filled; a path missing there
                // is skipped.
                jsonPartialModel.SelectToken(field)?.Replace(valueField);
            }
            var varFileContent = _fileCommands.ReadAllText(varFile);
            if (varFileContent == null)
            {
                return;
            }
            var jsonMergeFile = JObject.Parse(varFileContent);
            // Union keeps the array items already in varFile and appends items from the partial
            // model that are not already present.
            jsonMergeFile.Merge(jsonPartialModel, new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Union
            });

            var fileContentResult = jsonMergeFile.ToString();
            _log.Debug($"Updating content of file '{varFile} - content '{fileContentResult}'");
            _fileCommands.WriteAllText(varFile, fileContentResult);

            _log.Debug("Trying to remove '" + oldFile + "'");
            // The old file is deleted only after the merged content has been written.
            if (_fileCommands.Exists(oldFile))
            {
                _fileCommands.Delete(oldFile);
                _log.Debug("Old file '" + oldFile + "' removed");
            }
        }
        catch (Exception e)
        {
            // Any failure in parsing, merging or file access is only logged, so Migrate continues.
            // The old file is kept if the failure came before its deletion.
            _log.Error("Exception occurred during replacing fields from new to old in file " + varFile, e);
        }
    }
}
