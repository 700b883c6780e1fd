using Flash.Common.ServiceResponse;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;

/// <summary>
/// Outcome of a Suite connection check: the Suite's answer as a response code, and whether the Suite is compatible
/// (Code0_Ok), incompatible (NotAcceptable_ApiMissMatch) or unknown (null, the Suite did not answer).
/// </summary>
public class ConnectionCheckResult
{
    public ConnectionCheckResult(ServiceResponseCode suiteResponse, ServiceResponseCode? incompatibleSuite)
    {
        SuiteResponse = suiteResponse;
        IncompatibleSuite = incompatibleSuite;
    }

    public ServiceResponseCode SuiteResponse { get; }

    public ServiceResponseCode? IncompatibleSuite { get; }

    public ServiceResponseCode GetResponseSummarizedCode() =>
        IncompatibleSuite is { } compatibility && compatibility != ServiceResponseCode.Code0_Ok ? compatibility : SuiteResponse;
}
