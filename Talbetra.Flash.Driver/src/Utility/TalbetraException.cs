using System;
using System.Runtime.Serialization;

namespace Talbetra.Flash.Driver.Utility
{
    /// <summary>
    /// TalbetraException
    /// </summary>
    public class TalbetraException : ApplicationException
    {
        /// <summary>Initializes a new instance of the <see cref="T:TalbetraException"></see> class.
        /// </summary>
        public TalbetraException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:TalbetraException"></see> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.
        /// </param>
        public TalbetraException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:TalbetraException"></see> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.
        /// </param>
        /// <param name="inner">The exception that is the cause of the current exception.
        /// If the <paramref name="inner">innerException</paramref> parameter is not a null referencee, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public TalbetraException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>Initializer the <see cref="T:TalbetraException"></see> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="T:SerializationInfo"></see> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="ctx">The <see cref="T:StreamingContext"></see> that contains contextual information about the source or destination.
        /// </param>
        protected TalbetraException(SerializationInfo info, StreamingContext ctx)
            : base(info, ctx)
        {
        }
    }
}
