/*
 * Extends the logger contract with a call that stops its logging process.
 */
using Talbetra.Common.Utility.Logger;

namespace Talbetra.Flash.Common.Logger
{
    public interface IDynamicSelviliaLogger : ISelviliaLogger
    {
        void StopLoggingProcess();
    }
}
