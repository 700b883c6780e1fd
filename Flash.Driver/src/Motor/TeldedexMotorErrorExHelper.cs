/*
 * Builds a MotorException tagged with the sending motor's ID and carrying the text from the given
 * message mapper; it returns the exception, leaving the throw to the caller.
 */
using Flash.Driver.Motor.ErrorMessage;
using Talbetra.Flash.Driver.Motor;

namespace Flash.Driver.Motor;

internal class TeldedexMotorErrorExHelper<TError> where TError : struct, IConvertible
{
    private readonly TeldedexMotor _sender;

    internal TeldedexMotorErrorExHelper(TeldedexMotor sender)
    {
        _sender = sender;
    }

    public Exception CreateException(TError error, TeldedexErrorMessage<TError> errorMessageProvider)
    {
        var message = errorMessageProvider.GetErrorMessage(error);
        return new MotorException(_sender.ID, message);
    }
}
