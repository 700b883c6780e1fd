/*
 * An exception that carries a ServiceResponseCode and an optional payload object along with its
 * message, so a failure can be thrown and still report a service result code.
 */
using System;

namespace Flash.Common.ServiceResponse
{
    public class ServiceException : Exception
    {
        public ServiceException(ServiceResponseCode code, string message, object payload = null) : base(message)
        {
            ServiceErrorCode = code;
            Payload = payload;
        }

        // Provides additional information about the exception, if available
        public object Payload { get; }

        // Since we dont want this class to derive from IServiceResponse we need to provide this getter method.
        public ServiceResponseCode ServiceErrorCode { get; }
    }
}
