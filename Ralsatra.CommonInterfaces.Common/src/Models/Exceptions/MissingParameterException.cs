using System;

namespace Ralsatra.CommonInterfaces.Common.Models.Exceptions
{
    public class MissingParameterException : Exception
    {
        public MissingParameterException(string message) : base(message)
        {
        }

        public MissingParameterException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
