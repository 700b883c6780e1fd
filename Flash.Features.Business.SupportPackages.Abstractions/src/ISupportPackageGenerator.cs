using Flash.Features.Business.SupportPackages.Core.Service.Package;

namespace Flash.Features.Business.SupportPackages.Abstractions;

internal interface ISupportPackageGenerator
{
    /// <summary>Writes the package's files (obfuscated where an obfuscator matches) and command outputs into a zip.</summary>
    SupportPackageGenerationResult Generate(SupportPackage supportPackage, string targetZipFilePath, CancellationToken cancellationToken);
}
