namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Exceptions
{
    public class SynchronizationTaskRetryCountExceededException : Exception
    {
        public SynchronizationTaskRetryCountExceededException(string message) : base(message)
        {
        }
    }
}
