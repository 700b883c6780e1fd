/*
 * Exception type carrying only a message, for signalling an unresolved module.
 */
using System;

namespace Flash.Module.Common.Exceptions
{
    public class ModuleNotFoundException : Exception
    {
        public ModuleNotFoundException(string message) : base(message)
        {
        }
    }
}
