using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SelfCheck;

/// <summary>
/// Starts the modules' own self tests, quick or extended.
/// </summary>
public interface IModulesSelfCheckService
{
    ServiceResponseCode StartQuickCheck();

    ServiceResponseCode StartExtendedCheck();
}
