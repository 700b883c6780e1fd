/*
 * Writes a startup report once the application's service provider is built. It resolves the cache,
 * logger, hardware-info and system-info services from ApplicationServices and logs them in a fixed
 * order: a header with version, build time, system information and culture; the serial number and
 * type from the cached instrument settings; a console banner; then firmware and software versions
 * and hardware serial numbers as indented JSON. Only PrintApplicationInfo is public, and it runs
 * every step in turn.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Flash.Common.Configuration.InstrumentSettings;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.ExternLibs.InstrumentFunctionsLibHelper;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Flash.Utils.Application;

namespace Flash.UIService
{
    public static class FlashApplicationInfo
    {
        /// <summary>
        /// Extension meant for the request-pipeline setup. It reads ApplicationServices, so the
        /// container must already exist, and the instrument settings must already be in the cache
        /// when it runs.
        /// </summary>
        public static void PrintApplicationInfo(this IApplicationBuilder app)
        {
            var cacheService = app.ApplicationServices.GetService<ICacheService>();
            var logger = app.ApplicationServices.GetService<ICSWLogger>();
            var hardwareInfo = app.ApplicationServices.GetService<IHardwareInfo>();
            var systemInfo = app.ApplicationServices.GetService<ISystemInformationProvider>();

            LogSystemInfo(logger, systemInfo);

            var instrumentSettings = cacheService.GetInstrumentSettingsJson();
            var serialNumber = instrumentSettings.GetSerialNumber();
            logger.LogInfoForLogAnalyzer($"Serial No: {serialNumber}");
            logger.LogInfoForLogAnalyzer($"Instrument Type: {instrumentSettings.Type}");

            PrintBanner();
            LogVersionInfo(hardwareInfo, logger);
            LogSerialNumber(hardwareInfo, logger);
        }

        private static void LogSerialNumber(IHardwareInfo hardwareInfo, ICSWLogger logger)
        {
            // Indented JSON puts each device's entry on its own line. The blank lines around it
            // keep the block apart from nearby log entries.
            var serialNumbers = JsonConvert.SerializeObject(hardwareInfo.GetDeviceSerialNumber(), Formatting.Indented);
            logger.LogInfo($"HW Serial Numbers{Environment.NewLine}{Environment.NewLine}{serialNumbers}{Environment.NewLine}");
        }

        private static void LogSystemInfo(ICSWLogger logger, ISystemInformationProvider systemInformationProvider)
        {
            // The build date is taken as the last write time of the entry assembly's file on disk.
            // The "u" format prints it in the sortable yyyy-MM-dd HH:mm:ssZ pattern.
            var entryAssembly = Assembly.GetEntryAssembly();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var fileInfo = new System.IO.FileInfo(entryAssembly.Location);
            var lastModifiedTime = fileInfo.LastWriteTime;

            var systemInfo = systemInformationProvider.GetSystemInformation();
            logger.LogInfoForLogAnalyzer("********** Starting Flash dPCR Application Service **********");
            logger.LogInfoForLogAnalyzer($"Version Number: {AssemblyUtil.GetVersion()}");
            logger.LogInfoForLogAnalyzer($"Build Date: {lastModifiedTime:u}");
            logger.LogInfoForLogAnalyzer($"System Information: {systemInfo}");
            logger.LogInfo($"CurrentCulture: {culture.Name}");
            logger.LogInfo("****************************************************************");
        }

        private static void LogVersionInfo(IHardwareInfo hardwareInfo, ICSWLogger logger)
        {
            // Copies the hardware dictionary so that the two added entries do not change the
            // object the hardware service returned. Add throws ArgumentException if a device name
            // is already "ControlSoftware" or "InstrumentFunctionLib".
            var firmwareVersions = new Dictionary<string, string>(hardwareInfo.GetDeviceFirmwareVersionsByDeviceName());
            firmwareVersions.Add("ControlSoftware", AssemblyUtil.GetVersion().ToString());
            firmwareVersions.Add("InstrumentFunctionLib", InstrumentFunctionsLibUtils.GetVersionFromDllFile());

            var allVersions = JsonConvert.SerializeObject(firmwareVersions, Formatting.Indented);
            logger.LogInfo($"SW/FW Version Information{Environment.NewLine}{Environment.NewLine}{allVersions}{Environment.NewLine}");
        }

        private static void PrintBanner()
        {
            // Writes a fixed ASCII-art banner straight to standard output, not to the logger, so
            // it does not appear in log files.
            Console.WriteLine(@"
 ----------------------------------------------------------------------------
 
 ███████╗██╗      █████╗ ███████╗██╗  ██╗    ██████╗ ██████╗  ██████╗██████╗ 
 ██╔════╝██║     ██╔══██╗██╔════╝██║  ██║    ██╔══██╗██╔══██╗██╔════╝██╔══██╗
 █████╗  ██║     ███████║███████╗███████║    ██║  ██║██████╔╝██║     ██████╔╝
 ██╔══╝  ██║     ██╔══██║╚════██║██╔══██║    ██║  ██║██╔═══╝ ██║     ██╔══██╗
 ██║     ███████╗██║  ██║███████║██║  ██║    ██████╔╝██║     ╚██████╗██║  ██║
 ╚═╝     ╚══════╝╚═╝  ╚═╝╚══════╝╚═╝  ╚═╝    ╚═════╝ ╚═╝      ╚═════╝╚═╝  ╚═╝
 
 ----------------------------------------------------------------------------
   Application service is up and running...
 ----------------------------------------------------------------------------
");
        }
    }
}
