/*
 * Result of an initialization: a response code plus a count of updated devices. WasUpdatePerformed
 * is true only for a count above zero, so 0 or a negative count gives false.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Service;

public class InitializeOperatorResult
{
    private readonly int _numberOfUpdatedDevices;

    public InitializeOperatorResult(ServiceResponseCode serviceResponseCode, int numberOfUpdatedDevices)
    {
        ServiceResponseCode = serviceResponseCode;
        _numberOfUpdatedDevices = numberOfUpdatedDevices;
    }

    public ServiceResponseCode ServiceResponseCode { get; }
    public bool WasUpdatePerformed => _numberOfUpdatedDevices > 0;
}
