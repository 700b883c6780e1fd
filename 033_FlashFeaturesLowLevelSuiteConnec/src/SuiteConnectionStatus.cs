namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core;

public class SuiteConnectionStatus
{
    private readonly object _lock1 = new();
    private readonly object _lock2 = new();
    private bool? _isSuiteCompatible;
    private bool _isSuiteConnected;

    public bool? IsSuiteCompatible
    {
        get
        {
            lock (_lock1)
            {
                return _isSuiteCompatible;
            }
        }
        internal set
        {
            lock (_lock1)
            {
                _isSuiteCompatible = value;
            }
        }
    }

    public bool IsSuiteConnected
    {
        get
        {
            lock (_lock2)
            {
                return _isSuiteConnected;
            }
        }
        internal set
        {
            lock (_lock2)
            {
                _isSuiteConnected = value;
            }
        }
    }
}
