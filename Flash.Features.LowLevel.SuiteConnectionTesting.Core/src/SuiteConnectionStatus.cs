/*
 * Holds the suite connection and compatibility flags, each behind its own lock. A single read or
 * write is atomic, but reading both properties gives no consistent pair. Only this assembly can
 * set them.
 */
namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core;

public class SuiteConnectionStatus
{
    private readonly object _compatibilityLock = new();
    private readonly object _connectionLock = new();
    private bool? _isSuiteCompatible;
    private bool _isSuiteConnected;

    public bool? IsSuiteCompatible
    {
        get
        {
            lock (_compatibilityLock)
            {
                return _isSuiteCompatible;
            }
        }
        internal set
        {
            lock (_compatibilityLock)
            {
                _isSuiteCompatible = value;
            }
        }
    }

    public bool IsSuiteConnected
    {
        get
        {
            lock (_connectionLock)
            {
                return _isSuiteConnected;
            }
        }
        internal set
        {
            lock (_connectionLock)
            {
                _isSuiteConnected = value;
            }
        }
    }
}
