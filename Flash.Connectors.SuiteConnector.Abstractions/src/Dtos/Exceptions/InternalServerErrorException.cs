/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * straight to the base Exception.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions
{
    public class InternalServerErrorException : Exception
    {
        public InternalServerErrorException()
        {
        }

        public InternalServerErrorException(string message)
            : base(message)
        {
        }

        public InternalServerErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
