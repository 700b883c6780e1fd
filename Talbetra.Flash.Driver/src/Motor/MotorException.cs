using System;

namespace Talbetra.Flash.Driver.Motor
{
    /// <summary>
    /// Exception happens in a motor.
    /// </summary>
    public class MotorException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MotorException"/> class.
        /// </summary>
        /// <param name="id">Motor ID</param>
        /// <param name="exception">Inner exception</param>
        public MotorException(int id, Exception exception)
            : base("Motor ID: " + id, exception)
        {
            ID = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotorException"/> class.
        /// </summary>
        /// <param name="id">Motor ID</param>
        /// <param name="message">Error mesage</param>
        public MotorException(int id, string message)
            : base(message)
        {
            ID = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotorException"/> class.
        /// </summary>
        /// <param name="id">Motor ID</param>
        public MotorException(int id)
        {
            ID = id;
        }

        /// <summary>
        /// Gets the Motor ID.
        /// </summary>
        public int ID { get; private set; }
    }
}
