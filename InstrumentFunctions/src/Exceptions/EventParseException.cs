using System;

namespace InstrumentFunctions.Exceptions
{
    /// <summary>
    /// EventParseException
    /// </summary>
    [global::System.Serializable]
    public class EventParseException : Exception
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is wrong length.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is wrong length; otherwise, <c>false</c>.
        /// </value>
        internal bool IsWrongeLength { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventParseException" /> class.
        /// </summary>
        public EventParseException()
        {
        }
    }
}
