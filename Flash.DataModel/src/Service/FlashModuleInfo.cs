/*
 * Status of one instrument module: identifiers, name, type, textual status, its own error code and
 * a sequence of slot error codes.
 */
using System.Collections.Generic;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Service;

public class FlashModuleInfo
{
    public IEnumerable<ServiceResponseCode> SlotsErrorCode { get; set; }

    public int Id { get; set; }
    public int ModuleNumber { get; set; }
    public ServiceResponseCode ErrorCode { get; set; }
    public string Name { get; set; }

    public string Status { get; set; }
    public string Type { get; set; }
}
