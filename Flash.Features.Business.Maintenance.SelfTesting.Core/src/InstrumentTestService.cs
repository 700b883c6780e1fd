/*
 * Front service for instrument tests. Requests to start quick and extended module checks go to the
 * module self-check service, and sensor-check requests go to the sensor-check service; each start
 * returns that service's response code. Abort and state queries find the running test by scanning
 * booked modules for a test command that holds them. Saving results writes the given log text to a
 * new timestamped file under a relative HardwareDiagnostics directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SelfCheck;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SensorCheck;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core
{
    public sealed class InstrumentTestService : IInstrumentTestService
    {
        private readonly ISensorCheckService _sensorCheckService;
        private readonly IModulesSelfCheckService _moduleSelfCheckService;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICSWLogger _logger;

        public InstrumentTestService(ISensorCheckService sensorCheckService,
            IHardwareInfo hardwareInfo, ICSWLogger logger, IModulesSelfCheckService modulesDiagnosticService)
        {
            _sensorCheckService = sensorCheckService;
            _hardwareInfo = hardwareInfo;
            _logger = logger;
            _moduleSelfCheckService = modulesDiagnosticService;
        }

        /// <summary>
        /// Returns Ok whether or not a test was found, so aborting with nothing running is not an
        /// error.
        /// </summary>
        public ServiceResponseCode AbortTest()
        {
            IInstrumentTestCommand? testCommand = GetTestCommandInProgress();
            if (testCommand != null)
            {
                testCommand.Abort();
            }

            return ServiceResponseCode.Ok;
        }

        public InstrumentTestState GetTestState()
        {
            IInstrumentTestCommand? testCommand = GetTestCommandInProgress();
            IList<InstrumentTestReport>? currentReports = testCommand?.GetCurrentProgress();
            // With no command in progress, both the reports and the type are null in the returned
            // state.
            InstrumentTestType? type = testCommand == null ? null : testCommand.CurrentTask.Type;
            return new InstrumentTestState(currentReports, type);
        }

        public ServiceResponseCode StartInstrumentExtendedTest()
        {
            return _moduleSelfCheckService.StartExtendedCheck();
        }

        public ServiceResponseCode StartInstrumentQuickTest()
        {
            return _moduleSelfCheckService.StartQuickCheck();
        }

        public ServiceResponseCode StartSensorCheck(int totalIterations)
        {
            return _sensorCheckService.StartSensorCheck(totalIterations);
        }

        public ServiceResponseCode SaveSelfTestResult(InstrumentTestLogResult selfTestLogResult)
        {
            try
            {
                // GetDirectoryName drops the trailing separator, giving the relative directory
                // HardwareDiagnostics, which resolves against the process's current working
                // directory.
                string dirName = Path.GetDirectoryName("HardwareDiagnostics/")!;

                // The name carries a timestamp to the second, so two saves within the same second
                // target the same file, and the false append flag makes the second save overwrite
                // the first.
                string path = Path.Combine(dirName, "HardwareDiagnostics" + DateTime.Now.ToString("_yyMMdd_HHmmss") + ".txt");

                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                using StreamWriter file = new StreamWriter(path, false);
                file.Write(selfTestLogResult.LogResult);
                file.Close();

                _logger.LogDebug($"Hardware diagnostics result saved (path: {path})");

                return ServiceResponseCode.Ok;
            }

            catch (Exception e)
            {
                _logger.LogException("There was an issue during save self test results", e);
                // The exception is logged and rethrown, so callers see either Ok or the exception.
                throw;
            }
        }

        /// <summary>
        /// Distinct collapses one command that books several modules into a single entry. Exactly
        /// one distinct command is returned; zero or several give null, and several also log an
        /// error.
        /// </summary>
        private IInstrumentTestCommand? GetTestCommandInProgress()
        {
            List<IInstrumentTestCommand> commandsInProgress =
                _hardwareInfo.GetAllModules().Where(m => m.Booked)
                    .Select(m => m.BookedBy)
                    .OfType<IInstrumentTestCommand>()
                    .Distinct()
                    .ToList();

            int count = commandsInProgress.Count;
            if (count == 1) return commandsInProgress.First();
            if (count > 1)
            {
                _logger.LogError($"There are different testing command in use: {string.Join(' ', commandsInProgress)}. Situation shouldn't happened.");
                return null;
            }

            return null;
        }
    }
}
