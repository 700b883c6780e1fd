/*
 * Exception carrying only a message; it adds no members beyond Exception.
 */
using System;

namespace Flash.Configuration
{
    public class IncorrectCacheItemTypeException : Exception
    {
        #region Constructors

        public IncorrectCacheItemTypeException(string message)
            : base(message)
        {
        }

        #endregion Constructors
    }
}
