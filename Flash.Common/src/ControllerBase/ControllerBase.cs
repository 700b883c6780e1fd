using System;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;

namespace Flash.Common.ControllerBase
{
    /// <summary>
    ///     Base of the service's controllers: holds the logger and wraps service calls into service responses.
    /// </summary>
    public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        protected ControllerBase(ICSWLogger logger)
        {
            Logger = logger;
        }

        protected ICSWLogger Logger { get; }

        /// <summary>
        ///     Runs a call that answers with a result code; the payload tells whether it succeeded.
        /// </summary>
        protected ServiceResponse<bool> Execute(Func<ServiceResponseCode> action)
        {
            try
            {
                var code = action();
                return new ServiceResponse<bool>(code, code == ServiceResponseCode.Ok);
            }
            catch (ServiceException e)
            {
                Logger.LogException(e.Message, e);
                return new ServiceResponse<bool>(e.ServiceErrorCode, false);
            }
        }

        /// <summary>
        ///     Runs a call that answers with data.
        /// </summary>
        protected ServiceResponse<TPayload> Execute<TPayload>(Func<TPayload> action)
        {
            try
            {
                return new ServiceResponse<TPayload>(action());
            }
            catch (ServiceException e)
            {
                Logger.LogException(e.Message, e);
                return new ServiceResponse<TPayload>(e.ServiceErrorCode);
            }
        }
    }
}
