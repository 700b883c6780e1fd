/*
 * An exception that pairs a message with a ServiceResponseCode and can wrap an inner exception.
 * Both constructors set ResponseCode, and the private setter keeps it fixed afterwards.
 */
using System;

namespace Flash.Common.ServiceResponse
{
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message, ServiceResponseCode code) : base(message)
        {
            ResponseCode = code;
        }

        public ServiceResponseException(string message, ServiceResponseCode code, Exception innerException) : base(
            message, innerException)
        {
            ResponseCode = code;
        }

        public ServiceResponseCode ResponseCode { get; private set; }
    }
}
