/*
 * Picks the registered file transform for a given path by comparing its directory and file name,
 * case-insensitively, against each transform's own FilePath. The first match wins. Null means the
 * file is copied as is.
 */
using Flash.Configuration.Extensions;

namespace Flash.Features.Business.SupportPackages.Core.Obfuscation.Provider;

internal class FileObfuscatorProvider : IFileObfuscatorProvider
{
    private readonly IEnumerable<IFileObfuscator> _fileObfuscators;

    public FileObfuscatorProvider(IEnumerable<IFileObfuscator> fileObfuscators)
    {
        _fileObfuscators = fileObfuscators;
    }

    public IFileObfuscator? GetFileObfuscator(string filePath)
    {
        
        // A null or blank path returns null before any path parsing.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return null;
        }
        
        // Both sides go through the same helper and Path.GetDirectoryName without resolving. A
        // relative form and an absolute form of the same path therefore have different directories
        // and do not match.
        var fileName = filePath.GetConfigFileNameWithoutExtension();
        var filePathDirectory = Path.GetDirectoryName(filePath);

        var fileObfuscator = _fileObfuscators.FirstOrDefault(f =>
                                                             {
                                                                 var objectPathDirectory = Path.GetDirectoryName(f.FilePath);
                                                                 var objectFileName = f.FilePath.GetConfigFileNameWithoutExtension();

                                                                 return (string.Equals(filePathDirectory, objectPathDirectory, StringComparison.InvariantCultureIgnoreCase) &&
                                                                         string.Equals(fileName, objectFileName, StringComparison.InvariantCultureIgnoreCase));
                                                            });
        return fileObfuscator;
    }
}
