/*
 * Looks up a file transform for a path, or returns null when none applies.
 */
namespace Flash.Features.Business.SupportPackages.Core.Obfuscation.Provider;

internal interface IFileObfuscatorProvider
{
    IFileObfuscator? GetFileObfuscator(string filePath);
}
