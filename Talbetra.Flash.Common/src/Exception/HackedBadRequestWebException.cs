/*
 * A WebException subtype that adds no members, so callers can catch it apart from other web
 * errors.
 */
using System;
using System.Net;

namespace Talbetra.Flash.Common.Exception
{
    public class HackedBadRequestWebException : WebException
    {
        public HackedBadRequestWebException(string message = ""):base(message){}

        public HackedBadRequestWebException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
