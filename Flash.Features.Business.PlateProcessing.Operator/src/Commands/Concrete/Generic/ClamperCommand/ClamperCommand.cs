using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.ClamperCommand
{
    /// <summary>
    /// Clamps or unclamps the plate in a module with a clamper; the module stays booked by this command while it runs.
    /// </summary>
    public class ClamperCommand : CommandBase<ClamperTask, ICommandNotifier>, ICommand
    {
        private readonly IModuleWithClamper _module;

        public ClamperCommand(IModuleWithClamper module, bool isClamp, ICSWLogger logger) :
            base(new ClamperTask(isClamp), null, logger)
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
                        if (CommandTask.IsClamp)
                        {
                            _module.Clamp();
                        }
                        else
                        {
                            _module.UnClamp();
                        }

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
            return $"{nameof(ClamperCommand)} ({_module.Name}, clamp: {CommandTask.IsClamp})";
        }
    }
}
