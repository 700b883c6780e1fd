using System;

namespace Ralsatra.CommonInterfaces.Common.Models.Exceptions
{
    public class ValidationException : Exception
    {
        public ValidationException(string message, object[] errors = null) : base(message)
        {
            Errors = errors;
        }

        public object[] Errors { get; }
    }
}
