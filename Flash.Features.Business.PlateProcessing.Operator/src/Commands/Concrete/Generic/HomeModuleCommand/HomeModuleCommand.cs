using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.HomeModuleCommand
{
    /// <summary>
    /// Homes a module; the module stays booked by this command while it runs.
    /// </summary>
    public class HomeModuleCommand : CommandBase<HomeModuleTask, ICommandNotifier>, ICommand
    {
        private readonly IModuleWithHome _module;

        public HomeModuleCommand(IModuleWithHome module, ICSWLogger logger) :
            base(new HomeModuleTask(), null, logger)
        {
            _module = module;
        }

        public ServiceResponseCode ErrorCode => CommandTask.ErrorCode;

        public Task RunAsync()
        {
            var bookedBy = _module.BookedBy;
            _module.BookedBy = this;
            NotifyTaskStart();

            return Task.Run(
                () =>
                {
                    try
                    {
                        _module.Home();
                        CommandTask.State = TaskState.Completed;
                    }
                    catch (Exception err)
                    {
                        HandleError(err);
                    }
                    finally
                    {
                        NotifyTaskEnd();
                        _module.BookedBy = bookedBy;
                    }
                });
        }

        public override string ToString()
        {
            return $"{nameof(HomeModuleCommand)} ({_module.Name})";
        }
    }
}
