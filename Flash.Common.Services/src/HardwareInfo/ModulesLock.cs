using System;
using System.Threading;
using Flash.Common.Services.HardwareInfo.Abstractions;

namespace Flash.Common.Services.HardwareInfo;

/// <summary>
/// A monitor over the modules: taken by <see cref="Lock"/>, freed when the returned object is disposed (re-entrant).
/// </summary>
internal sealed class ModulesLock : IModulesLock
{
    private readonly object _sync = new();

    public IDisposable Lock()
    {
        Monitor.Enter(_sync);
        return new Releaser(_sync);
    }

    private sealed class Releaser : IDisposable
    {
        private object _sync;

        public Releaser(object sync) => _sync = sync;

        public void Dispose()
        {
            var sync = Interlocked.Exchange(ref _sync, null);
            if (sync != null)
            {
                Monitor.Exit(sync);
            }
        }
    }
}
