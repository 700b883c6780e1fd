/*
 * Registers the application lifecycle services with the DI container and, once the application is
 * built, attaches handlers to hardware, module and task-sequencer events.
 * AddApplicationLifecycleHandlers runs during service registration. SetupModuleEvents runs on the
 * built application: it first subscribes the module fault handlers, then the drawer and sequencer
 * handlers, and finally restores the backup. Module fault handlers read the module's settings from
 * the cache service, set their LatchingError and save them back through the config file saver.
 * Drawer events are handed to Task.Run and all end in ExtendOrRetractPlateLoader, which checks the
 * login, finds the drawer by name and publishes an EjectRetractCompletedResponse on the Redbus
 * event bus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Flash.Features.Business.DataBackup.Abstractions;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.Audio.Bus;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer;
using Flash.Features.Debugging.ModuleDebugInfoDump;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Core;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Module.Common;
using Flash.Module.Common.Exceptions;
using Flash.Module.Drawer;
using Flash.Module.Thermocycler;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Service;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Configuration;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Redbus.Events;
using Flash.Utils.Misc;
using Flash.Module.Common.States;
using Flash.Configuration.Extensions;
using System.Threading;
using ModuleErrorCode = Flash.Common.ServiceResponse.ServiceResponseCode;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Registrations
{
    /// <summary>
    /// Startup extension methods with no state of their own; every handler captures services
    /// resolved from the application's root provider.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Called during service registration, before the provider is built.
        /// </summary>
        public static void AddApplicationLifecycleHandlers(this IServiceCollection services)
        {
            // The initializers are transient, so each resolution creates a new instance;
            // IHandInitializer and IPlateReturn therefore get separate HandInitializer objects.
            services.AddTransient<IHandInitializer, HandInitializer>();
            services.AddTransient<IPlateReturn, HandInitializer>();
            services.AddTransient<IDrawerInitializer, DrawerInitializer>();
            services.AddTransient<IThermoCyclerInitializer, ThermoCyclerInitializer>();
            services.AddTransient<IImagerInitializer, ImagerInitializer>();
            services.AddTransient<IPrimerRollerInitializer, PrimerRollerInitializer>();
            services.AddTransient<IBarcodeScannerInitializer, BarcodeScannerInitializer>();

            // One InitializeOperator instance is shared for the whole application lifetime.
            services.AddSingleton<IInitializeOperator, InitializeOperator>();
            // The factory hands back the IInitializeOperator singleton, so both interfaces resolve
            // to the same object; this only compiles because IInitializeOperator converts
            // implicitly to IInstrumentRecovery.
            services
                .AddSingleton<IInstrumentRecovery>((sp) =>
                {
                    var service = sp.GetRequiredService<IInitializeOperator>();
                    return service!;
                });
            // A singleton factory runs once, so consumers keep the RecoveryStateData object the
            // operator held at first resolution; if the property is later given a new object,
            // those consumers still see the first one.
            services
              .AddSingleton<RecoveryStateData>((sp) =>
              {
                  var service = sp.GetRequiredService<IInstrumentRecovery>();
                  return service!.RecoveryStateData;
              });

            services.AddSingleton<IApplicationInitializer, ApplicationInitializer>();
            services.AddSingleton<IApplicationFinalizer, ApplicationFinalizer>();
        }

        /// <summary>
        /// Called once on the built application; everything it subscribes stays attached for the
        /// process lifetime.
        /// </summary>
        public static void SetupModuleEvents(this IApplicationBuilder app)
        {
            var imageTransferManager = app.ApplicationServices.GetRequiredService<IImageTransferManager>();
            var flashErrorNotification = app.ApplicationServices.GetRequiredService<IFlashErrorNotification>();

            // Module fault handlers are attached before InitializeApplication, so they are already
            // in place when the drawer handlers are subscribed and the backup is restored.
            SetupInstrumentModules(app);

            InitializeApplication(app);
        }

        /// <summary>
        /// Shared by the three drawer handlers. It finds the drawer by name, checks that a user is
        /// logged in and then either reports a manual push or asks the drawer service to eject or
        /// retract. Every outcome, except a missing drawer, ends with one
        /// EjectRetractCompletedResponse published on the Redbus event bus.
        /// </summary>
        private static void ExtendOrRetractPlateLoader(IHardwareInfo hardwareInfo, IDrawerService drawerService, IMessageBus messageBus, ILoggedUserService loggedUserService, string moduleName, bool pushedManually, ICSWLogger logger)
        {
            EjectRetractCompletedResponse response;

            // The login state is read before the drawer lookup; a failed read is retried once
            // further down.
            var isLoggedIn = loggedUserService.IsLoggedToCsw;
            // SingleOrDefault returns null when no drawer has this name and throws when two
            // drawers share it.
            var drawer = hardwareInfo.DrawerModules.SingleOrDefault(dw => dw.Name == moduleName);

            // A missing drawer is logged and rethrown, so the caller's task faults and nothing is
            // published.
            if (drawer == null)
            {
                var ex = new ModuleNotFoundException("Cannot find Drawer with name " + moduleName);
                logger.LogException($"Cannot find Drawer with name " + moduleName, ex);
                throw ex;
            }

            // Gives the login state one more chance after a one-second wait before the request is
            // refused.
            if (!isLoggedIn)
            {
                isLoggedIn = RetryLoggedInCheck(loggedUserService, logger);
                if(!isLoggedIn)
                {
                    // The drawer is not moved; subscribers learn of the refusal through the
                    // NotLoggedIn status.
                    response = new EjectRetractCompletedResponse(moduleName, drawer.ID, ServiceResponseCode.NotLoggedIn);//status is not logged as the target status for this drawer is unknown
                    RedbusMessageBus.Instance.EventBus.Publish(new PayloadEvent<EjectRetractCompletedResponse>(response));
                    return;
                }
            }

            // A manual push on a drawer already in SlotOutExtended is only reported: the response
            // carries DrawerPushedOutManually with that state, and the drawer service is not
            // called. In every other case, such as a button press or a push on a retracted drawer,
            // the drawer service decides and returns the response.
            if (pushedManually && drawer.CurrentState == DrawerModuleState.SlotOutExtended)
            {
                response = new EjectRetractCompletedResponse(moduleName, drawer.ID, ServiceResponseCode.DrawerPushedOutManually, DrawerModuleState.SlotOutExtended);
            }
            else
            {
                response = drawerService.EjectOrRetractDrawer(drawer);
            }

            // The response is published before any warning sound, whatever its status.
            RedbusMessageBus.Instance.EventBus.Publish(new PayloadEvent<EjectRetractCompletedResponse>(response));

            // Only the not-closed and has-plate errors produce the warning sound; other statuses,
            // including success, are silent.
            switch (response.Status)
            {
                case ServiceResponseCode.DrawerNotClosedError:
                case ServiceResponseCode.DrawerHasPlateError:
                    messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Warning));
                    break;
            }
        }

        /// <summary>
        /// Resolves the services once and captures them in the handlers, then restores the backup
        /// as the last step.
        /// </summary>
        private static void InitializeApplication(IApplicationBuilder app)
        {
            var logger = app.ApplicationServices.GetRequiredService<ICSWLogger>();
            var taskSequencer = app.ApplicationServices.GetRequiredService<ITaskSequencer>();
            var flashPlateInfoDataEventHub = app.ApplicationServices.GetRequiredService<IFlashPlateInfoDataEventHub>();
            var messageBus = app.ApplicationServices.GetRequiredService<IMessageBus>();

            // Fired when a running plate leaves its drawer. It plays a warning, then publishes
            // RunningPlateRemovedFromDrawerError without awaiting the publish.
            taskSequencer.RunningPlateRemovedFromDrawer += (sender, plate) =>
            {
                logger.LogInfo($"TaskSequencer_RunningPlateRemovedFromDrawer at {plate.InitialPosition} with barcode {plate.PlateInfo.Barcode}");
                messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Warning));
                //Red bus messagebus to support old legacy publishing pattern.
                //Marked for refactoring in the future to implement new MessageBus abstraction for published event handling
                //Format and structure is already updated to the implementation on the latest MessageBus abstraction approach
                RedbusMessageBus.Instance.EventBus.PublishAsync(new PayloadEvent<ServiceResponse>(new ServiceResponse(ServiceResponseCode.RunningPlateRemovedFromDrawerError)));
            };

            var normalOperator = app.ApplicationServices.GetRequiredService<NormalOperator>();
            var drawerService = app.ApplicationServices.GetRequiredService<IDrawerService>();
            var hardwareInfo = app.ApplicationServices.GetRequiredService<IHardwareInfo>();
            var loggedUserService = app.ApplicationServices.GetRequiredService<ILoggedUserService>();

            // A button press toggles the drawer with pushedManually false, so the drawer service
            // always decides.
            hardwareInfo.DrawerButtonPressed += (_, args) =>
            {
                // Task.Run keeps the one-second login retry and the drawer movement off the thread
                // that raised the hardware event. The rethrow below faults a task that nothing
                // awaits, so the log entry is the only trace of the failure.
                Task.Run(() =>
                {
                    try
                    {
                        ExtendOrRetractPlateLoader(hardwareInfo, drawerService, messageBus, loggedUserService, args.Drawer.Name, false, logger);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("An error occured while handling DrawerButtonPressed event.", e);
                        throw;
                    }
                });
            };

            // A manual push passes pushedManually true, which enables the SlotOutExtended shortcut
            // in ExtendOrRetractPlateLoader.
            hardwareInfo.DrawerPushed += (_, args) =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        ExtendOrRetractPlateLoader(hardwareInfo, drawerService, messageBus, loggedUserService, args.Drawer.Name, true, logger);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("An error occured while handling DrawerPushed event.", e);
                        throw;
                    }
                });
            };

            // Null args are ignored before any task is started; otherwise the drawer named by
            // args.ModuleName is toggled.
            normalOperator.InvalidDrawerPlatePresence += (_, args) =>
            {
                if (args == null)
                    return;
                Task.Run(() =>
                {
                    try
                    {
                        ExtendOrRetractPlateLoader(hardwareInfo, drawerService, messageBus, loggedUserService, args.ModuleName, false, logger);
                    }
                    catch (Exception e)
                    {
                        logger.LogError("An error occured while handling InvalidDrawerPlatePresence event.", e);
                        throw;
                    }
                });
            };

            // Restore runs synchronously after every handler is attached and blocks startup until
            // it returns.
            app.ApplicationServices.GetRequiredService<IBackupService>().Restore();
        }

        /// <summary>
        /// Each module's handlers store its fault code as LatchingError in its settings. The hand,
        /// imager, barcode scanner and primer roller use one fixed settings key each; thermocyclers
        /// and drawers use a scope looked up by module name.
        /// </summary>
        private static void SetupInstrumentModules(IApplicationBuilder app)
        {
            var instrumentModules = app.ApplicationServices.GetRequiredService<IInstrumentModules>();
            var cacheService = app.ApplicationServices.GetRequiredService<ICacheService>();
            var configFileSaver = app.ApplicationServices.GetRequiredService<IConfigFileSaver>();
            var debugInfosDumper = app.ApplicationServices.GetRequiredService<IModulesDebugInfosDumper>();
            var messageBus = app.ApplicationServices.GetRequiredService<IMessageBus>();
            var logger = app.ApplicationServices.GetRequiredService<ICSWLogger>();

            // The sender is tested against IModule, so only events from IModule senders are
            // handled. Only a faulted module is acted on; a state change that is not a fault is
            // ignored.
            instrumentModules.Hand.OnStateChanged += (sender, args) =>
            {
                // Cut the dependency on IHandModule
                if (sender is IModule module && module.IsFaulted)
                {
                    // The hand is the only module whose error sound is controlled by the event
                    // args; the other modules always sound on a fault.
                    if (args.PlaySoundWhenError)
                    {
                        messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                    }

                    // The settings are read from the cache, changed and saved partially under the
                    // hand key, so the fault code is persisted.
                    var settings = cacheService.GetHandModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.HandModuleSettings);

                    // A failed dump is logged and swallowed, so the settings save above is not
                    // lost.
                    MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                }
            };
            // On clear, the module's current ErrorCode is written again, replacing the stored
            // fault code.
            instrumentModules.Hand.OnFaultCleared += (sender, args) =>
            {
                if (sender is IModule module)
                {
                    var settings = cacheService.GetHandModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.HandModuleSettings);
                }
            };

            instrumentModules.Imager.OnStateChanged += (sender, args) =>
            {
                // Cut the dependency on ImagerModule
                if (sender is IModule module && module.IsFaulted)
                {
                    messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                    var settings = cacheService.GetImagerModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.ImagerModuleSettings);

                    MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                }
            };
            // Unlike the other clear handlers, this one does not inspect the sender and writes
            // ModuleErrorCode.None directly.
            instrumentModules.Imager.OnFaultCleared += (object? sender, EventArgs args) =>
            {
                var settings = cacheService.GetImagerModuleSettings();
                settings.LatchingError = (int)ModuleErrorCode.None;
                configFileSaver.SavePartial(settings, ConfigCacheKey.ImagerModuleSettings);
            };

            instrumentModules.BarcodeScanner.OnStateChanged += (sender, args) =>
            {
                // Cut the dependency on BarcodeModule
                if (sender is IModule module && module.IsFaulted)
                {
                    messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                    var settings = cacheService.GetBarcodeScannerModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.BarcodeScannerModuleSettings);

                    MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                }
            };
            instrumentModules.BarcodeScanner.OnFaultCleared += (object? sender, EventArgs args) =>
            {
                if (sender is IModule module)
                {
                    var settings = cacheService.GetBarcodeScannerModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.BarcodeScannerModuleSettings);
                }
            };

            instrumentModules.PrimerRoller.OnStateChanged += (sender, args) =>
            {
                if (sender is IModule module && module.IsFaulted)
                {
                    messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                    var settings = cacheService.GetPrimerRollerModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.PrimerRollerModuleSettings);

                    MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                }
            };
            instrumentModules.PrimerRoller.OnFaultCleared += (object? sender, EventArgs args) =>
            {
                if (sender is IModule module)
                {
                    var settings = cacheService.GetPrimerRollerModuleSettings();
                    settings.LatchingError = (int)module.ErrorCode;
                    configFileSaver.SavePartial(settings, ConfigCacheKey.PrimerRollerModuleSettings);
                }
            };

            // Each thermocycler gets its own pair of handlers; the settings scope comes from the
            // module's Name, so a fault on one does not overwrite another's settings.
            for (int i = 0; i < instrumentModules.TCModules.Length; i++)
            {
                var module = instrumentModules.TCModules[i];
                module.OnStateChanged += (sender, args) =>
                {
                    // Cut the dependency on TCModule
                    if (sender is IModule mdl && mdl.IsFaulted)
                    {
                        messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                        var (settings, configScope) = cacheService.GetThermocyclerModuleSettings(mdl.Name);
                        settings.LatchingError = (int)mdl.ErrorCode;
                        // The fault reason from the args is stored with the code, and the clear
                        // handler resets it to null.
                        settings.Reason = args.Reason;
                        configFileSaver.SavePartial(settings, configScope);

                        MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                    }
                };
                module.OnFaultCleared += (object? sender, EventArgs args) =>
                {
                    if (sender is IModule mdl)
                    {
                        var (settings, configScope) = cacheService.GetThermocyclerModuleSettings(mdl.Name);
                        settings.LatchingError = (int)mdl.ErrorCode;
                        settings.Reason = null;
                        configFileSaver.SavePartial(settings, configScope);
                    }
                };
            }

            // Drawers get the same fault and clear handlers as the thermocyclers, without a
            // reason, plus a per-slot status handler.
            foreach (var module in instrumentModules.Drawers)
            {
                module.OnStateChanged += (sender, args) =>
                {
                    if (sender is IModule mdl && mdl.IsFaulted)
                    {
                        messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Error));
                        var (settings, configScope) = cacheService.GetDrawerModuleSettings(mdl.Name);
                        settings.LatchingError = (int)mdl.ErrorCode;
                        configFileSaver.SavePartial(settings, configScope);

                        MiscUtils.TryCatchAction(
                        () => debugInfosDumper.Dump(logger),
                        (ex) => logger.LogException("Unable to dump modules debug infos.", ex));
                    }
                };

                module.OnFaultCleared += (object? sender, EventArgs args) =>
                {
                    if (sender is IModule mdl)
                    {
                        var (settings, configScope) = cacheService.GetDrawerModuleSettings(mdl.Name);
                        settings.LatchingError = (int)mdl.ErrorCode;
                        configFileSaver.SavePartial(settings, configScope);
                    }
                };

                // args.SlotIndex indexes SlotSettings directly, so an index outside the configured
                // slots throws inside the event handler.
                module.DrawerSlotStatusChanged += (sender, args) =>
                {
                    if (sender is IModule mdl)
                    {
                        var (settings, configScope) = cacheService.GetDrawerModuleSettings(mdl.Name);
                        // Each slot stores its own latching status as the integer value of
                        // args.Status, next to the drawer-level LatchingError.
                        settings.SlotSettings[args.SlotIndex].LatchingError = (int)args.Status;
                        configFileSaver.SavePartial(settings, configScope);
                    }
                };
            }
        }

        /// <summary>
        /// Blocks the calling thread for one second, then reads the login state once; there is no
        /// further retry.
        /// </summary>
        private static bool RetryLoggedInCheck(ILoggedUserService loggedUserService, ICSWLogger logger)
        {
           Thread.Sleep(1000);
           logger.LogDebug("Retrying to check if the user is logged in. Waiting 1000 ms");
           return loggedUserService.IsLoggedToCsw;
        }
    }
}
