using System;

namespace Ralsatra.CommonInterfaces.Common.Models.Exceptions
{
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message) : base(message)
        {
        }

        public PermissionDeniedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
