/*
 * Pairs a file path with a transform applied to that file's text.
 */
namespace Flash.Features.Business.SupportPackages.Core.Obfuscation;

internal interface IFileObfuscator
{
    string FilePath { get; }
    string Obfuscate(string fileContent);
}
