/*
 * Serves synchronous eject/retract and home requests for a drawer. Each request holds the hardware
 * modules lock only while DrawerCommandHandler checks the drawer and starts or books the command.
 * It then blocks on the result outside the lock, so a long drawer move does not hold up other
 * module requests. When eject/retract picks a move, OnDrawerTaskEvaluated writes an audit entry
 * and publishes a started event before the lock is released.
 */
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.DataModel.AuditTrail;
using Flash.DataModel.AuditTrail.Helper;
using Flash.DataModel.Modules;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Module.Drawer;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.Caching.Memory;
using Redbus.Events;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer
{
    public sealed class DrawerService : IDrawerService
    {
        #region Fields

        private readonly IHardwareInfo _hardwareInfo;
        private readonly IAuditTrailService _auditTrailService;
        private readonly IMemoryCache _memoryCache;
        private readonly ICSWLogger _logger;
        // ReSharper disable once NotAccessedField.Local
        private readonly IMessageBus _messageBus;
        private readonly DrawerCommandHandler _drawerCommandHandler;

        #endregion

        #region Constructors

        public DrawerService(
            NormalOperator normalOperator,
            IBarcodesTracker barcodesTracker,
            ICommandsContainer commandsContainer,
            IHardwareInfo hardwareInfo,
            IAuditTrailService auditTrailService,
            IMemoryCache memoryCache,
            ICSWLogger logger,
            IMessageBus messageBus
            )
        {
            _hardwareInfo = hardwareInfo;
            _auditTrailService = auditTrailService;
            _memoryCache = memoryCache;
            _logger = logger;
            _messageBus = messageBus;
            // The NormalOperator passed in serves as the handler's command notifier.
            _drawerCommandHandler = new DrawerCommandHandler(commandsContainer, normalOperator, barcodesTracker, hardwareInfo, _logger);
        }

        #endregion


        #region Public functions

        /// <summary>
        /// Blocks the caller until the drawer command finishes or is refused.
        /// </summary>
        public EjectRetractCompletedResponse EjectOrRetractDrawer(IDrawerModule drawer)
        {
            _logger.LogDebug($"{drawer.ID}");

            Task<EjectRetractCompletedResponse> evaluatedTask;
            using (_hardwareInfo.ModulesLock.Lock())
            {
               _logger.LogDebug($"{drawer.ID},entering lock");
               evaluatedTask = _drawerCommandHandler.EjectOrRetractDrawer(drawer.ID, out DrawerModuleState? currentState);

               // A non-null currentState means the handler chose a move. An eject that the handler
               // then refused still counts here.
               if (currentState != null)
               {
                   // This runs inside the lock, so the started event is out before another drawer
                   // request can enter.
                   OnDrawerTaskEvaluated(drawer.ID, currentState);
               }
            }
            _logger.LogDebug($"{drawer.ID},exiting lock");

            // Result blocks here, and command failures surface as an AggregateException.
            var response = evaluatedTask.Result;
            _logger.LogDebug($"Response = {response.Status}.");

            return response;
        }

        public HomeCompletedResponse HomeDrawer(IDrawerModule drawer)
        {
            _logger.LogDebug($"{drawer.ID}");

            Task<HomeCompletedResponse> evaluatedTask;
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"{drawer.ID},entering lock");
                evaluatedTask = _drawerCommandHandler.HomeDrawer(drawer.ID);
            }
            _logger.LogDebug($"{drawer.ID},exiting lock");

            // Homing sends no started event and writes no audit entry.
            return evaluatedTask.Result;
        }

#endregion

#region Private functions

        /// <summary>
        /// currentState is the drawer's state before the move, for example Ejected when a retract
        /// is starting.
        /// </summary>
        private void OnDrawerTaskEvaluated(int drawerId, DrawerModuleState? currentState)
        {
            var drawerModule = _hardwareInfo.DrawerModules.SingleOrDefault(x => x.ID == drawerId);
            var errorCode = ServiceResponseCode.Ok;
            // This flag is true when the drawer is missing or has no name; errorCode is then set
            // and the method publishes nothing.
            bool isModuleFound = drawerModule?.Name is null;

            if (isModuleFound)
            {
                errorCode = ServiceResponseCode.DrawerModuleConfigurationNotFound;
            }

            if (errorCode == ServiceResponseCode.Ok)
            {
                if (currentState.HasValue)
                {
                    var drawerState = DrawerModuleStateConverter.ConvertToDrawerState(currentState.Value);

                    if (drawerState != DrawerState.None)
                    {
                        // The cached flag selects UiAction only when the entry exists and is true.
                        // A missing entry, or false, gives None.
                        var tryToGetValue = _memoryCache.TryGetValue("CswButtonDrawerPressedOnUi", out bool 
ejecButtonPressed);
                        var buttonSource = tryToGetValue && ejecButtonPressed ? DrawerButtonSourceAction.UiAction : DrawerButtonSourceAction.None;

                        _auditTrailService.AuditDrawer(buttonSource, drawerState, drawerModule!.Name);
                    }
                }

                // The event carries the pre-move state, not the state the drawer will end in.
                var response = new EjectRetractStartedResponse(drawerModule?.Name, errorCode, currentState);
                // The event is published on the Redbus singleton rather than the injected
                // _messageBus.
                RedbusMessageBus.Instance.EventBus.Publish(new PayloadEvent<EjectRetractStartedResponse>(response));
            }
        }
}

#endregion
}
