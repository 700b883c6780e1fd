/*
 * Turns a log time window into a description of the files and commands to package.
 */
using Flash.Features.Business.SupportPackages.Core.Service.Package;

namespace Flash.Features.Business.SupportPackages.Core.Service.Builder;

internal interface ISupportPackageBuilder
{
    SupportPackage BuildPackage(SupportPackageBuildOptions buildOptions);
}
