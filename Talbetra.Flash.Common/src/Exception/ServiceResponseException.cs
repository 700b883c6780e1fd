/*
 * An exception that carries a ServiceResponseCode along with its message, so handlers can branch
 * on the code. Both constructors set the code, and because the property is getter-only it cannot
 * change afterwards.
 */
using System;

namespace Talbetra.Flash.Common.Exception
{
    public class ServiceResponseException : System.Exception
    {
        public ServiceResponseCode ResponseCode { get; }

        public ServiceResponseException(string message, ServiceResponseCode code) : base(message)
        {
            ResponseCode = code;
        }

        public ServiceResponseException(string message, ServiceResponseCode code, System.Exception innerException) : base(message, innerException)
        {
            ResponseCode = code;
        }
    }
}
