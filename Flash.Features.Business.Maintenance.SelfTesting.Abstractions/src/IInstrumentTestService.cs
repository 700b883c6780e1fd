using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// Quick and extended instrument self tests, the presence-sensor check and saving the test report.
/// </summary>
public interface IInstrumentTestService
{
    ServiceResponseCode AbortTest();

    InstrumentTestState GetTestState();

    ServiceResponseCode StartInstrumentExtendedTest();

    ServiceResponseCode StartInstrumentQuickTest();

    ServiceResponseCode StartSensorCheck(int totalIterations);

    ServiceResponseCode SaveSelfTestResult(InstrumentTestLogResult selfTestLogResult);
}
