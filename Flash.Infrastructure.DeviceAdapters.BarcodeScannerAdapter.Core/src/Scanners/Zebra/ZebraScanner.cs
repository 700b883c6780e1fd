/*
 * Drives one USB barcode scanner through CoreScannerApi and buffers what it reads. Initialize
 * opens the connection, picks the first reported scanner, switches its host mode if needed,
 * registers barcode and disconnect callbacks, subscribes to events and writes attribute
 * preferences, and only then are barcode events accepted. StartScan pulls the trigger and starts a
 * timeout timer, and either a barcode event or the timeout ends that session. Decoded text goes
 * into a queue of at most 8 entries, which GetScanResult drains. A service disconnect not caused
 * by Shutdown sets a flag, so the next command or status query reconnects with force.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Talbetra.Flash.Common.Logger;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.CustomTimer;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra
{
    public class ZebraScanner : IBarcodeScanner, IDevice
    {
        /// <summary>
        /// Runs for DecodeTimeOut after a trigger pull; while it runs a scan counts as in progress,
        /// so BeginScan refuses a second pull and GetScanResult returns nothing.
        /// </summary>
        private readonly HighResolutionTimer _scanTimer;
        private readonly ICSWLogger _logger;
        /// <summary>
        /// Decoded barcodes, oldest first; the event callback writes them and GetScanResult reads
        /// them, both under _syncRoot, and EventBarcodeHandler caps the queue at 8 entries.
        /// </summary>
        private readonly Queue<string> _scannedString;
        /// <summary>
        /// The constructor creates these handler delegates once, so each Initialize registers the
        /// same instances with CoreScannerApi.
        /// </summary>
        private readonly XmlResponseHandler _appDisconnectedHandler;
        private readonly XmlResponseHandler _barcodeEventHandler;
        private readonly XmlResponseHandler _logNativeHandler;
        private readonly ZebraScannerSetting _setting;

        /// <summary>
        /// Set by Shutdown and cleared by Initialize; while it is set, a disconnect event does not
        /// request a reconnect.
        /// </summary>
        private bool _manualDisconnect;
        /// <summary>
        /// Set on a disconnect that Shutdown did not cause, and cleared only when OpenConnection
        /// succeeds or its forced open is tolerated; GetStatus and every ExecCommand check it
        /// first.
        /// </summary>
        private bool _requireReconnect;
        /// <summary>
        /// Stays false until Initialize has finished SetPreferences, so barcode events that arrive
        /// during setup are dropped.
        /// </summary>
        private bool _scannerConfigured;
        /// <summary>
        /// ID of the first scanner the service reports, read again after a host mode switch;
        /// barcode events carrying any other ID are ignored.
        /// </summary>
        private int _scannerId;

        public event OneValueEventHandler<string> BarcodeScanned;

        private readonly object _syncRoot = new();

        public ZebraScanner(BarcodeScannerSettings setting, ICSWLogger logger)
        {
            Settings = setting;
            _logger = logger;
            // The cast throws InvalidCastException if settings that are not ZebraScannerSetting
            // are passed in.
            _setting = (ZebraScannerSetting) setting;
            _scannedString = new Queue<string>();
            _scanTimer = new HighResolutionTimer(DecodeTimeOut);
            _scanTimer.Elapsed += OnDecodeSessionTimeOut;
            _logNativeHandler = LogNative;
            _barcodeEventHandler = EventBarcodeHandler;
            _appDisconnectedHandler = EventAppDisconnectedHandler;
        }

        public BarcodeScannerSettings Settings { get; }

        public override string ToString() => _setting.Name ?? base.ToString();

        /// <summary>
        /// A DecodeTimeout of 0 falls back to 1500, and any other value is used as it is; the value
        /// is read once, when the constructor builds the timer.
        /// </summary>
        private int DecodeTimeOut => _setting.DecodeTimeout == 0 ? 1500 : _setting.DecodeTimeout;

        public void Initialize() => Initialize(false);

        /// <summary>
        /// EndScan(false) stops a running session without sending a release-trigger command;
        /// clearing _scannerConfigured makes later barcode events be ignored until Initialize runs
        /// again.
        /// </summary>
        public void Shutdown()
        {
            EndScan(false);
            CloseConnection();
            _manualDisconnect = true;
            _scannerConfigured = false;
        }

        /// <summary>
        /// While a session runs, this returns an empty array and leaves the queue alone. Otherwise
        /// it dequeues up to maxReadCount of the oldest entries: with 5 queued and maxReadCount 2,
        /// it returns the 2 oldest and 3 stay queued.
        /// </summary>
        public string[] GetScanResult(int maxReadCount = 8)
        {
            if (_scanTimer.IsRunning)
            {
                _logger.LogInfo("GetScanResult called while still scanning, returning empty array.");
                return new string[0];
            }
            string[] result;
            lock (_syncRoot)
            {
                var count = Math.Min(maxReadCount, _scannedString.Count);
                result = new string[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = _scannedString.Dequeue();
                }
                _logger.LogInfo($"GetScanResult commanded, read-count: {count:D2}/{maxReadCount:D2}, result: '{string.Join("|",result)}'");
            }
            return result;
        }
        
        /// <summary>
        /// A pending reconnect runs before the query. The report lists every scanner the service
        /// sees, not only _scannerId, for example "OK, connected device: 1,  id=1 type=...
        /// serial=...;".
        /// </summary>
        public string GetStatus()
        {
            if (_requireReconnect)
            {
                Initialize(forceConnect: true);
            }
            var scannerInfos = CoreScannerApi.GetScanners();
            if (scannerInfos.Length == 0)
            {
                return "ERR, no connected device";
            }
            var statusSb = new StringBuilder();
            statusSb.Append($"OK, connected device: {scannerInfos.Length}, ");
            foreach (ScannerInfo scannerInfo in scannerInfos)
            {
                statusSb.Append($" id={scannerInfo.ScannerID} type={scannerInfo.Type} serial={scannerInfo.SerialNumber};");
            }
            return statusSb.ToString();
        }

        /// <summary>
        /// Always returns true; if a session is already running, BeginScan only logs and returns.
        /// </summary>
        public bool StartScan()
        {
            _logger.LogInfo($"StartScan commanded");
            BeginScan();
            return true;
        }

        /// <summary>
        /// Stops the timer and sends a release-trigger command even when no session is running.
        /// </summary>
        public bool StopScan()
        {
            _logger.LogInfo($"StopScan commanded");
            EndScan(true);
            return true;
        }

        /// <summary>
        /// The trigger is pulled before the timer starts, so if ExecCommand throws, no session
        /// begins.
        /// </summary>
        private void BeginScan()
        {
            if (_scanTimer.IsRunning)
            {
                _logger.LogInfo($"Last scan is still in progress");
                return;
            }
            // host-trigger
            ExecCommand(ScannerCommand.CmdDevicePullTrigger);
            _scanTimer.Start();
        }

        /// <summary>
        /// An already-closed status is tolerated with a warning, and any other service status is
        /// rethrown to the caller.
        /// </summary>
        private void CloseConnection(bool force = false)
        {
            _logger.LogInfo("Closing connection to CoreScanner service");
            try
            {
                CoreScannerApi.DeInit(force);
            }
            catch (ZebraScannerException ex)
            {
                if (ex.Status == StatusID.StatusErrorAlreadyClosed)
                {
                    _logger.LogWarn(
                        $"Closing connection to CoreScanner service is met with {ex.Status}, ignoring.. ");
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Writes false to each listed symbology attribute, one command per attribute;
        /// SetPreferences calls this before writing its other attributes.
        /// </summary>
        private void DisableAllSymbology()
        {
            SetAttribute(1, 'F', false); // SSI_UPCA
            SetAttribute(2, 'F', false); // SSI_UPCE1
            SetAttribute(4, 'F', false); // SSI_UPCE0 
            SetAttribute(3, 'F', false); // SSI_EAN8
            SetAttribute(40, 'F', false); // SSI_EAN13
            SetAttribute(41, 'F', false); // SSI_COUPON_CODE
            SetAttribute(42, 'F', false); // SSI ISSN EAN
            SetAttribute(578, 'F', false); // SSI_UPU_FICS
            SetAttribute(0, 'F', false); // SSI_UPC_EAN
            SetAttribute(6, 'F', false); // SSI_CODABAR
            SetAttribute(95, 'F', false); // SSI_2OF5
            SetAttribute(96, 'F', false); // SSI_UNIT

            SetAttribute(338, 'F', false); // SSI_32PHARMACODE
            SetAttribute(339, 'F', false); // SSI_32PARMACODE_PREFIX
            SetAttribute(340, 'F', false); // SSI_32PARMACODE_FULL_ASCII

            SetAttribute(15, 'F', false); // SSI_CODE128
            SetAttribute(292, 'F', false); // SSI_EAN128
            SetAttribute(293, 'F', false); // SSI_AIM128

            SetAttribute(573, 'F', false); // SSI_POSICODE_A
            SetAttribute(574, 'F', false); // SSI_POSICODE_B
        }

        /// <summary>
        /// Called from the barcode callback, the timeout handler, StopScan and Shutdown; only the
        /// timeout and StopScan paths ask for a trigger release.
        /// </summary>
        private void EndScan(bool releaseTrigger)
        {
            if (_scanTimer.IsRunning)
            {
                _scanTimer.Stop(true);
            }
            if (releaseTrigger)
            {
                ExecCommand(ScannerCommand.CmdDeviceReleaseTrigger);
            }
        }

        /// <summary>
        /// The message argument is ignored; after Shutdown a disconnect is expected, so no
        /// reconnect is requested.
        /// </summary>
        private void EventAppDisconnectedHandler(string unused)
        {
            _logger.LogInfo("Disconnected from CoreScanner service");
            if (_manualDisconnect) return;
            _requireReconnect = true;
        }

        /// <summary>
        /// Once setup is done, every event ends the session, even one from another scanner or one
        /// that fails to parse, because EndScan sits in finally. Only events for _scannerId that
        /// decode are buffered and raised.
        /// </summary>
        private void EventBarcodeHandler(string barcodeXml)
        {
            if (!_scannerConfigured) return;
            var decoded = "";
            var scanned = false;
            try
            {
                try
                {
                    var outArgs = ScannerOutArgs.FromXml(barcodeXml);
                    if (outArgs.ScannerID == _scannerId)
                    {
                        decoded = outArgs.ArgXmlOut.ScanData.Decode();
                        _logger.LogInfo("Received barcode event from CoreScanner service, decoded data: " + decoded);
                        scanned = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException("Unable to decode barcode event data", ex);
                }
            }
            finally
            {
                EndScan(false);
            }

            if (!scanned) return;
            
            lock (_syncRoot)
            {
                // Keeps at most 8 entries: with 8 queued, a ninth read drops the oldest first.
                if (_scannedString.Count == 8)
                {
                    _scannedString.Dequeue();
                }
                _scannedString.Enqueue(decoded);
            }
            // The event is raised outside the lock, so subscribers run without holding _syncRoot.
            if (BarcodeScanned != null)
            {
                _logger.LogInfo("Invoking BarcodeScanned event, message: " + decoded);
                BarcodeScanned?.Invoke(this, decoded);
            }
        }

        /// <summary>
        /// Commands that need no other arguments carry only the scanner ID.
        /// </summary>
        private void ExecCommand(ScannerCommand command)
        {
            var inArg = new ScannerInArgs
            {
                ScannerID = _scannerId
            };
            ExecCommand(command, inArg.ToString());
        }

        private void ExecCommand(ScannerCommand command, string xmlInputArg)
        {
            // A pending reconnect runs Initialize(true) first; OpenConnection clears the flag
            // before Initialize sends its own commands, so those nested ExecCommand calls do not
            // reinitialize again.
            if (_requireReconnect)
            {
                Initialize(true);
            }
            _logger.LogInfo($"Executing scanner command: {command}");
            _logger.LogDebug($"Scanner command args: {Environment.NewLine} {Environment.NewLine} {xmlInputArg} {Environment.NewLine}");
            CoreScannerApi.ExecCommand(command, xmlInputArg);
        }

        /// <summary>
        /// Only the first scanner in the list is used; with none connected this throws
        /// InvalidOperationException, which stops Initialize.
        /// </summary>
        private ScannerInfo GetScannerInfo()
        {
            _logger.LogInfo($"Retrieving scanner info from CoreScanner service");
            var scanners = CoreScannerApi.GetScanners();
            if (scanners.Length == 0)
            {
                throw new InvalidOperationException("Unable to get scanner info: no connected scanner");
            }
            var scannerInfo = scanners[0];
            _logger.LogInfo($"Retrieving scanner info success, scannerID: {scannerInfo.ScannerID} typeCode: {scannerInfo.Type} ");
            return scannerInfo;
        }

        /// <summary>
        /// Order matters here. The connection must be open before scanners are listed, and the ID
        /// must be known before the host switch and the attribute commands that embed it.
        /// _scannerConfigured is set last, so events are accepted only after preferences are
        /// written.
        /// </summary>
        private void Initialize(bool forceConnect)
        {
            _manualDisconnect = false;
            if (_setting.LogNativeCall)
            {
                CoreScannerApi.RegisterLogCallback(_logNativeHandler);
            }
            OpenConnection(forceConnect);
            var scannerInfo = GetScannerInfo();
            _scannerId = scannerInfo.ScannerID;
            // Any variant other than SNAPI, SNAPI_IMAGING included, leads to a permanent,
            // non-silent switch to SNAPI_IMAGING. A five-second wait and a fresh read of the
            // scanner ID follow.
            if (scannerInfo.GetUsbHostVariant() != CoreScannerUsbHost.HostVariant.SNAPI)
            {
                SwitchHostMode(CoreScannerUsbHost.HostVariant.SNAPI_IMAGING, false, true);
                Thread.Sleep(TimeSpan.FromSeconds(5));
                _scannerId = GetScannerInfo().ScannerID;
            }
            RegisterCallBack(ScannerRandomEventID.EventBarcode, _barcodeEventHandler);
            RegisterCallBack(ScannerRandomEventID.EventAppDisconnect, _appDisconnectedHandler);
            RegisterEvent();
            SetPreferences();
            _scannerConfigured = true;
        }

        private void LogNative(string message)
        {
            _logger.LogInfo($"{GetType().Name}, {ToString()}, C++/CoreScannerAPI, {message}");
        }

        /// <summary>
        /// Runs when no barcode event stopped the timer within DecodeTimeOut, and sends a
        /// release-trigger command.
        /// </summary>
        private void OnDecodeSessionTimeOut(object sender, HighResolutionTimerElapsedEventArgs e)
        {
            _logger.LogInfo("Decode session timed out, stopping scan");
            EndScan(true);
        }

        /// <summary>
        /// Without force, any service error is rethrown. With force, an already-open connection
        /// counts as success and clears _requireReconnect just as a normal open does.
        /// </summary>
        private void OpenConnection(bool force = false)
        {
            _logger.LogInfo($"OpenConnection, force={force}");
            try
            {
                CoreScannerApi.Init(force);
                _requireReconnect = false;
                _logger.LogInfo($"OpenConnection, force={force} status={StatusID.StatusOk}");
            }
            catch (ZebraScannerException ex)
            {
                _logger.LogInfo($"OpenConnection, force={force} status={ex.Status}");
                if (force && ex.Status == StatusID.StatusErrorAlreadyOpened)
                {
                    _logger.LogWarn(
                        $"Forcing opening connection to CoreScanner service is met with {ex.Status}, ignoring.. ");
                    _requireReconnect = false;
                    return;
                }

                throw;
            }
        }

        private void RegisterCallBack(ScannerRandomEventID eventID, XmlResponseHandler eventHandler)
        {
            _logger.LogInfo($"Registering callback for {eventID}");
            CoreScannerApi.RegisterEventCallback(eventID, eventHandler);
        }

        /// <summary>
        /// The arg-int values are the subscription count followed by the comma-joined integer
        /// codes, so here "2" and then the two codes joined by a comma; no scanner ID is set on
        /// these arguments.
        /// </summary>
        private void RegisterEvent()
        {
            var eventSubs = new[]
            {
                EventSubscriptionFlags.SubscribeBarcode,
                EventSubscriptionFlags.SubscribeNotification
            };
            _logger.LogInfo($"Registering for CoreScanner events, events: {string.Join("|",eventSubs.Select(subs => subs.ToString()))}");
            var eventSubsStr = Array.ConvertAll(eventSubs, arg => ((int) arg).ToString());
            var inArgs = new ScannerInArgs
            {
                CmdArgs = new CmdArgs
                {
                    ArgInt = new List<string>
                    {
                        eventSubsStr.Length.ToString(),
                        string.Join(",", eventSubsStr)
                    }
                }
            };
            ExecCommand(ScannerCommand.CmdRegisterForEvents, inArgs.ToString());
        }

        /// <summary>
        /// The value is converted with ToString, so false becomes "False" and 0 becomes "0", and
        /// dataFormat becomes a one-character string such as "F" or "B"; each command sets one
        /// attribute.
        /// </summary>
        private void SetAttribute(int attributeId, char dataFormat, object value)
        {
            var inArgs = new ScannerInArgs
            {
                ScannerID = _scannerId,
                CmdArgs = new CmdArgs
                {
                    ArgXmlIn = new ArgXmlIn
                    {
                        AttributeList = new AttributeList
                        {
                            Attribute = new Definition.Attribute
                            {
                                DataType = dataFormat.ToString(),
                                Id = attributeId,
                                Value = value.ToString()
                            }
                        }
                    }
                }
            };
            ExecCommand(ScannerCommand.CmdRsmAttrSet, inArgs.ToString());
        }

        /// <summary>
        /// Symbologies are disabled first, then the other attributes are written in the order
        /// listed, each as a separate command.
        /// </summary>
        private void SetPreferences()
        {
            DisableAllSymbology();
            // 0 == DeviceCapabilitySnapiAttrCommunicationProtocol
            // value 0 is added on purpose, if this is NOT working be aware that SIGSERV may occurs.
            SetAttribute(138, 'B', 0);
            // 56 == DeviceCapabilitySnapiAttrBeeperVolume, 
            SetAttribute(56, 'F', _setting.BeepOnDecode);
            // 8 == SYMB_DECODE_EVENT_PLUGIN_FLAG
            // set to true to report decode event to XML (both struct and raw data is being reported)
            SetAttribute(8, 'F', true);

            // SSI_FACTORY_DEFAULT, restore to default value if changes was previously being made
            // by other implementation/program without such mechanism to not override settings after it finish
            // to reset only single or couple option, use its respective attribute value
            SetAttribute(14, 'F', false);

            // SignatureCaptureStatus, disable signature capture feature, mostly will same value than SSI_FACTORY_DEFAULT

            SetAttribute(84, 'F', false);

            // SSI_TTOS_MODE, disables any mechanism related to PowerPrecision+/Settings On Scan
            SetAttribute(751, 'B', 2);
        }

        /// <summary>
        /// ArgBool carries silentSwitch and then permanentChange, and is written as FALSE/TRUE
        /// arg-bool elements; every HostVariant has a code, so the lookup succeeds for defined
        /// values.
        /// </summary>
        private void SwitchHostMode(CoreScannerUsbHost.HostVariant hostVariant, bool silentSwitch, bool permanentChange)
        {
            var stringCodeFromHostVariant = CoreScannerUsbHost.StringCodeFromHostVariant[hostVariant];
            var hidArgs = new ScannerInArgs
            {
                ScannerID = _scannerId,
                CmdArgs = new CmdArgs
                {
                    ArgString = stringCodeFromHostVariant,
                    ArgBool = new List<bool>
                    {
                        silentSwitch,
                        permanentChange
                    }
                }
            };
            ExecCommand(ScannerCommand.CmdDeviceSwitchHostMode, hidArgs.ToString());
        }
    }

    /// <summary>
    /// Carries the StatusID the service reported; the constructor and Status are internal, and
    /// OpenConnection and CloseConnection check Status to tolerate already-opened or already-closed
    /// states.
    /// </summary>
    public class ZebraScannerException : Exception
    {
        internal ZebraScannerException(StatusID status, string message) : base(message)
        {
            Status = status;
        }

        internal StatusID Status { get; }
    }
}
