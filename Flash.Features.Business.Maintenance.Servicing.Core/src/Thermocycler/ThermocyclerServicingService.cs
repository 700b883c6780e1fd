/*
 * Runs a manual servicing session for one thermocycler at a time, keyed by module name: a plate is
 * moved from its drawer into the cycler, can be heated or have heating cancelled, and is then
 * returned to its drawer. MovePlateToCyclerAsync builds a ThermocycleServicingCommand and
 * registers it in the shared command container under the module name, and every other public
 * method looks it up there by the same name. Preconditions are chained on the evaluator and end in
 * CheckAndProceed, which hands back the action's result plus a result code through an out
 * parameter; callers stop on any code other than NoError or a null result. The command is
 * abandoned after a failed move or after any return, so a return only works after a move has
 * registered a command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Concrete;
using Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler.Tasks;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler
{
  public class ThermocyclerServicingService : IThermocyclerServicingService
  {
    private readonly IMicroplateReferenceRepository _microplateRepository;
    private readonly IMaintenanceCommandEvaluator _commandEvaluator;
    private readonly IMaintenanceCommandContainer _commandContainer;
    private readonly IBarcodesTracker _barcodesTracker;
    private readonly ITCModule[] _thermoCyclerModules;
    /// <summary>
    /// Indexed by the drawer module ID in MovePlateToCyclerAsync, so each drawer's position in this
    /// array must equal its ID.
    /// </summary>
    private readonly IDrawerModule[] _drawerModules;
    private readonly IMessageBus _messageBus;
    private readonly IHandModule _handModule;
    private readonly ICSWLogger _logger;
    /// <summary>
    /// Read once from the suite configuration and passed to every command this service builds.
    /// </summary>
    private readonly string _timeFormat;

    public ThermocyclerServicingService(
      ICSWLogger             logger,
      IMessageBus            messageBus,
      IInstrumentModules     modules,
      IBarcodesTracker       barcodesTracker,
      IMaintenanceCommandEvaluator commandEvaluator,
      ISoftwareSuiteConfiguration  suiteConfiguration,
      IMaintenanceCommandContainer commandContainer,
      IMicroplateReferenceRepository microplateRepository
    )
    {
      _logger = logger;
      _messageBus = messageBus;
      _barcodesTracker = barcodesTracker;
      _commandEvaluator = commandEvaluator;
      _commandContainer = commandContainer;
      _microplateRepository = microplateRepository;
      _handModule = modules.Hand;
      _drawerModules = modules.Drawers;
      _thermoCyclerModules = modules.TCModules;
      _timeFormat = suiteConfiguration.TimeFormat;
    }

    public async Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName)
    {
      ThrowIfNoModuleName(moduleName);
      // First matches the name exactly and throws InvalidOperationException when no thermocycler
      // has it, before any evaluator check runs.
      var targetModule = _thermoCyclerModules.First(tc => tc.Name == moduleName);
      // The command is only constructed inside this lambda, so nothing is built when the module
      // check fails.
      var command = _commandEvaluator.
                            IsNoOtherCommandRun(moduleName, nameof(ThermocycleServicingCommand)).
                            CheckAndProceed(() =>
      {
        var cartridgeInfo = new ThermocyclerServicingCartridgeInfo(moduleName, barcode);
        // May yield null; the command is still built, and the later microplate-definition check on
        // the same barcode runs before any movement.
        var microplate = _microplateRepository.GetFirstOrNull(barcode);

        var initialDrawerLocation = _barcodesTracker.SearchBarcodeInDrawer(barcode);
        // Both the task and the command start from the drawer slot where the tracker currently
        // finds the barcode; the command later returns the plate to the position its task keeps.
        var task = new ThermocycleServicingTask(initialDrawerLocation, cartridgeInfo);
        return new ThermocycleServicingCommand(_handModule,
                                               task,
                                               null,
                                               initialDrawerLocation,
                                               targetModule,
                                               _drawerModules[initialDrawerLocation.Module.ID],
                                               new PlateInfo(barcode,
                                                             microplate,
                                                             null,
                                                             initialDrawerLocation),
                                               "Storage",
                                               _timeFormat,
                                               _thermoCyclerModules,
                                               null,
                                               _logger,
                                               _messageBus,
                                               _barcodesTracker);
      }, out var checkResultCode);
      if (checkResultCode != ServiceResponseCode.NoError ||
          command is null)
	      return checkResultCode;

      // The command is registered here, ahead of the readiness checks; within this method only a
      // task error after the awaited move abandons it.
      _commandContainer.SetCommand(command, moduleName);
      // These checks gate the physical move. A failure here returns its code without starting the
      // move task.
      var movePlateTask = _commandEvaluator.
                          IsModuleReady(targetModule).
                          IsNoPlateInModule(targetModule).
                          IsHandReady().
                          IsDrawerWithPlateReady(barcode).
                          IsMicroplateDefinitionKnown(barcode).
                          CheckAndProceed(() => command.MovePlateToTcAndClampPlate(), 
                                          out checkResultCode);
      if (checkResultCode != ServiceResponseCode.NoError ||
          movePlateTask is null)
	      return checkResultCode;

      await movePlateTask;

      // The awaited task carries no result; success or failure of the move is read from the
      // command's current task.
      var response = command.CurrentTask.ErrorCode;
      if (response != ServiceResponseCode.NoError)
      {
        _commandContainer.AbandonCommand<ThermocycleServicingCommand>(moduleName);
      }
      return response;
    }

    public async Task<ServiceResponseCode> ReturnPlateFromCyclerAsync(string moduleName)
    {
      ThrowIfNoModuleName(moduleName);
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      // With no registered command this stays null, and the first check below reports
      // SelectNoPlateSelected.
      var plateDrawerOriginalPosition = command?.CurrentTask.PlateDrawerPos;
      var returnPlateStartedTask = _commandEvaluator.
                            IsCommandCurrentlyProcessed(command, ServiceResponseCode.SelectNoPlateSelected).
                            IsHandReady().
                            IsDrawerReadyForHostingPlate(plateDrawerOriginalPosition).
                            CheckAndProceed(() => command.ReturnPlateAsync(), out var checkResultCode);

      if (checkResultCode != ServiceResponseCode.NoError ||
          returnPlateStartedTask is null)
        return checkResultCode;

      await returnPlateStartedTask;
      var response = command.CurrentTask.ErrorCode;
      // Unlike the move path, the command is abandoned whatever the error code, ending the session
      // for this module.
      _commandContainer.AbandonCommand<ThermocycleServicingCommand>(moduleName);
      return response;
    }

    /// <summary>
    /// Returns null when no command is registered for the name.
    /// </summary>
    public string GetSelectedModuleName(string moduleName)
    {
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      return command?.GetSelectedModuleName();
    }

    /// <summary>
    /// Returns null when no command is registered for the name.
    /// </summary>
    public string GetSelectedPlateBarcode(string moduleName)
    {
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      return command?.GetSelectedPlateBarcode();
    }

    /// <summary>
    /// No module-name validation here; an unknown or empty name simply finds no command and yields
    /// SelectNoPlateSelected.
    /// </summary>
    public ServiceResponseCode Heat(string moduleName, float targetTemperature, float rampingSpeed, int duration)
    {
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      return command?.Heat(targetTemperature, rampingSpeed, duration) ?? ServiceResponseCode.SelectNoPlateSelected;
    }

    /// <summary>
    /// Same lookup as Heat; with no registered command it returns SelectNoPlateSelected.
    /// </summary>
    public ServiceResponseCode CancelHeat(string moduleName)
    {
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      return command?.CancelHeat() ?? ServiceResponseCode.SelectNoPlateSelected;
    }

    /// <summary>
    /// Reports false, not an error, when no command is registered.
    /// </summary>
    public bool IsHeating(string moduleName)
    {
      var command = _commandContainer.GetCommand<ThermocycleServicingCommand>(moduleName);
      return command?.IsHeating ?? false;
    }

    private static void ThrowIfNoModuleName(string moduleName)
    {
      // Whitespace-only names are rejected as well as null or empty ones; callers get an exception
      // rather than a response code.
      if (string.IsNullOrWhiteSpace(moduleName))
      {
        throw new ArgumentException("Name of the thermocycler is required.");
      }
    }
  }
}
