/*
 * A WebException subtype whose message defaults to an empty string.
 */
using System.Net;

namespace Talbetra.Flash.Common.Exception
{
    public class RedirectedWebException : WebException
    {
        public RedirectedWebException(string message = "") : base(message)
        {
        }
    }
}
