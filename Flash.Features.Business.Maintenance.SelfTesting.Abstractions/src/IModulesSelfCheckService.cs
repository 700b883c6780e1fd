using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// Starts the modules' own self tests, quick or extended.
/// </summary>
public interface IModulesSelfCheckService
{
    ServiceResponseCode StartQuickCheck();

    ServiceResponseCode StartExtendedCheck();
}
