// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;

namespace Talbetra.Common.Utility
{
    public class TalbetraException : Exception
    {
        public TalbetraException(string message) : base(message)
        {
        }

        public TalbetraException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
