/*
 * Exception that carries a ServiceResponseCode alongside its message.
 */
using System;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Suite;

public class SuiteConnectionSettingException : Exception
{
    public SuiteConnectionSettingException(string message, ServiceResponseCode errorCode)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public ServiceResponseCode ErrorCode { get; }
}
