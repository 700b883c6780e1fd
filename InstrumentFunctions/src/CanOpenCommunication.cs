namespace InstrumentFunctions
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Communication;
    using DeviceManager;
    using Timer = System.Timers.Timer;

    internal partial class CanOpenCommunication
    {
        #region private members
        private const short CANOPEN_INDEX = 8192;
        private const byte CANOPEN_SUBINDEX = 0;
        public const int CANOPEN_TIMEOUT = 2500;
        public const byte FW_DOWNLOAD_BLOCK_MAX_SIZE = 91;
        private const int HANDLE_RECEIVE_DELAY = 3;
        private const short MIN_RESPONSE_SIZE = 3;
        private const int WRITECONFIRMATION_TIMEOUT = 2000;

        private static readonly IInstrumentLogger m_logger = Logging.Logger.Instance;
        private Thread m_handleEventThread;
        private BlockingCollection<Action> m_eventQueue = new BlockingCollection<Action>();
        private readonly LibraryManager m_libraryManager;
        private readonly Thread m_canOpenWorkingThread;
        private bool m_FlushMBoxActive;
        private bool m_eventThreadActive;
        private static Timer m_sendTimer;
        private static bool sendTimerActive = false;

        private readonly GCHandle[] gcHandlers = new GCHandle[4];

        #endregion

        #region public members

        public CanOpenCommunication(LibraryManager m_libraryManager)
        {
            this.m_libraryManager = m_libraryManager ?? throw new ArgumentNullException("m_libraryManager");
            try
            {
                this.m_canOpenWorkingThread = new Thread(this.CO_Work)
                {
                    Name = "CanOpen working thread",
                    Priority = ThreadPriority.Highest,
                    IsBackground = true
                };

                this.m_handleEventThread = new Thread(this.EventHandler)
                {
                    Name = "Event handler thread",
                    Priority = ThreadPriority.AboveNormal,
                };
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);
            }
        }

        ~CanOpenCommunication()
        {
            for (var i = 0; i < this.gcHandlers.Length; i++)
            {
                if (this.gcHandlers[i].IsAllocated)
                {
                    this.gcHandlers[i].Free();
                }
            }
        }

        public bool m_isInitialized { get; set; }

        #endregion

        #region private methods

        private void EventHandler()
        {
            while (this.m_eventThreadActive)
            {
                var action = this.m_eventQueue.Take();
                action?.Invoke();
            }

            m_logger.LogVerbose($"IF_Lib - Exit event thread loop successful.");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Initialize the CanOpen shared library.
        /// </summary>
        /// <seealso cref="SafeNativeMethods.CO_init"/>
        public unsafe int InitCanOpenLibrary()
        {
            SafeNativeMethods.MessageReceiveCallback messageReceivedCallback = this.MessageReceived;
            SafeNativeMethods.LogReceiveCallback logReceiveCallback = this.LogReceived;
            SafeNativeMethods.RefreshFwDownloadDataCallback refreshDataCallback = this.RefreshData;
            SafeNativeMethods.SdoWrConfirmCallback writeConfirmCallback = this.WrConf;

            this.gcHandlers[0] = GCHandle.Alloc(messageReceivedCallback);
            this.gcHandlers[1] = GCHandle.Alloc(logReceiveCallback);
            this.gcHandlers[2] = GCHandle.Alloc(refreshDataCallback);
            this.gcHandlers[3] = GCHandle.Alloc(writeConfirmCallback);

            int result = SafeNativeMethods.CO_init(messageReceivedCallback, logReceiveCallback, refreshDataCallback, writeConfirmCallback);

            if (result == 0)
            {
                this.m_canOpenWorkingThread.Start();
                this.m_eventThreadActive = true;
                this.m_handleEventThread.Start();

                Thread.Sleep(10);
            }

            return result;
        }

        /// <summary>
        /// Deinit the CanOpen shared library.
        /// </summary>
        /// <returns>A <see cref="System.Int32"/> with value <c>0</c> if success, <c>issue</c> if an error occurred.</returns>
        /// <seealso cref="SafeNativeMethods.CO_deinit"/>
        public int DeInitCanOpenLibrary()
        {
            int result = 200;
            m_FlushMBoxActive = false;

            try
            {
                this.m_eventQueue.Add(() =>
                {
                    m_logger.LogVerbose($"IF_Lib - sending exit request to event thread handler");
                    this.m_eventThreadActive = false;
                });

                this.m_canOpenWorkingThread.Join(100);
                this.m_handleEventThread.Join(100);
                this.m_libraryManager.CommandHandlerThread.Join(100);

                result = SafeNativeMethods.CO_deinit();

                if (result != 0)
                {
                    m_logger.LogError($"IF_Lib {MethodBase.GetCurrentMethod()?.Name}: Error while deinit CO_Lib - {nameof(SafeNativeMethods.CO_deinit)} returned {result}");
                }

                for (var i = 0; i < this.gcHandlers.Length; i++)
                {
                    if (this.gcHandlers[i].IsAllocated)
                    {
                        this.gcHandlers[i].Free();
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.LogException(e);
            }
            finally
            {
                if (this.m_canOpenWorkingThread.ThreadState.Equals(ThreadState.WaitSleepJoin))
                {
                    this.m_canOpenWorkingThread.Interrupt();
                    m_logger.LogError($"IF_Lib {MethodBase.GetCurrentMethod()?.Name}: {nameof(this.m_canOpenWorkingThread)} was not stopped so it has to be interrupted.");
                }

                if (this.m_handleEventThread.ThreadState.Equals(ThreadState.WaitSleepJoin))
                {
                    this.m_handleEventThread.Interrupt();
                    m_logger.LogError($"IF_Lib {MethodBase.GetCurrentMethod()?.Name}: {nameof(this.m_handleEventThread)} was not stopped so it has to be interrupted.");
                }

                if (this.m_libraryManager.CommandHandlerThread.ThreadState.Equals(ThreadState.WaitSleepJoin))
                {
                    this.m_libraryManager.CommandHandlerThread.Interrupt();
                    m_logger.LogError($"IF_Lib {MethodBase.GetCurrentMethod()?.Name}: {nameof(this.m_libraryManager.CommandHandlerThread)} was not stopped so it has to be interrupted.");
                }
            }

            return result;
        }

        /// <summary>
        /// Sends a command to a instrument (SDO Domain Request).
        /// </summary>
        /// <param name="deviceID">Instrument device ID.</param>
        /// <param name="data">Byte array with CanOpen payload data.</param>
        /// <param name="payloadDataLength">Length of the CanOpen payload data.</param>
        /// <returns>A <see cref="System.Int32"/> with value <c>0</c> if successful, <c>issue</c> if communication error occurred.</returns>
        /// <seealso cref="SafeNativeMethods.CO_WriteSdoDomainReq"/>
        /// <seealso cref="Command"/>
        internal static int SendCommand(byte deviceID, IntPtr data, byte payloadDataLength)
        {
            var i = 1;
            int result = 200;

            InstrumentDevice dev = LibraryManager.m_deviceTable[deviceID];

            SetSendTimer((InstrumentInterface.eDevice) deviceID);
            unsafe
            {
                do
                {
                    result = SafeNativeMethods.CO_WriteSdoDomainReq(
                        deviceID,
                        CANOPEN_INDEX,
                        CANOPEN_SUBINDEX,
                        (byte*) data,
                        payloadDataLength,
                        CANOPEN_TIMEOUT);

                    if (result == 0)
                    {
                        if (dev.m_WrConfirm.WaitOne())
                        {

                            if (dev.m_WrConfErrorFlag == 0 || dev.m_WrConfErrorFlag == 0x08000000)
                            {
                                m_sendTimer.Stop();

                                m_logger.LogVerbose($"IF_Lib [{(InstrumentInterface.eDevice) deviceID}] WrConfirm received for command {dev.m_Opcode}!");
                                result = 0;
                                break;
                            }
                            else if (dev.m_WrConfErrorFlag == 0xffffffff)
                            {
                                m_logger.LogError($"IF_Lib [{(InstrumentInterface.eDevice)  deviceID}] CanOpen Timeout error flag {dev.m_WrConfErrorFlag:X}!");
                            }
                            else
                            {
                                m_logger.LogError($"IF_Lib [{(InstrumentInterface.eDevice) deviceID}] WrConfirm received with other error flag: {dev.m_WrConfErrorFlag:X}");
                            }
                        }
                        result = 5;
                    }
                    else
                    {

                        m_logger.LogError(
                            $"IF_Lib [{(InstrumentInterface.eDevice) deviceID}] - {nameof(SafeNativeMethods.CO_WriteSdoDomainReq)} returned {result}");
                        Thread.Sleep(250);
                        result = 5;
                    }

                    i++;
                } while ((i <= 3) && sendTimerActive);
            }


            if (m_sendTimer.Enabled)
            {
                m_sendTimer.Stop();
                m_sendTimer.Dispose();

                result = 5;

            }
            sendTimerActive = false;

            return result;
        }
        #endregion

        #region Callback functions

        /// <summary>
        /// Raises the write confirmation event recieving an error flag. 
        /// </summary>
        /// <param name="deviceID">Device ID.</param>
        /// <param name="errorFlag">The error flag.</param>
        /// <returns>A <see cref="System.Int32"/> with value <c>0</c> if success, <c>issue</c> if an error occurred.</returns>
        private int WrConf(InstrumentInterface.eDevice deviceID, uint errorFlag)
        {
            LibraryManager.m_deviceTable[(ushort) deviceID].SetWrConf(deviceID, errorFlag);
            return 0;
        }

        /// <summary>
        /// Called when a message is received and constructs a Response object.
        /// The response object will be put in the LastMessage field of the Device.
        /// If a response is received while no request is waiting for it, the message is discarded.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="size">Size of the received message</param>
        /// <param name="data">Pointer to the received bytes</param>
        /// <returns>A <see cref="System.Int32"/> with value <c>0</c> if success, <c>issue</c> if an error occurred.</returns>
        /// <seealso cref="SafeNativeMethods.MessageReceiveCallback"/>
        private unsafe int MessageReceived(byte deviceId, Int32 size, byte* data)
        {
            int result = 200;
            ushort opCode = 0;

            try
            {
                var dataArray = new byte[size];

                fixed (byte* p = dataArray)
                    for (int i = 0; i < size; i++)
                        p[i] = data[i];


                // get message opcode.
                opCode = (ushort) ((dataArray[0] << 8) | (dataArray[1]));

                if (((opCode & 0x1000) != 0) || // für Normale Responses
                    (opCode == 0x1002)) // für Firmware-Download
                {
                    if (LibraryManager.m_deviceTable[deviceId].m_State == DeviceState.Busy)
                    {
                        LibraryManager.m_deviceTable[deviceId].SetResponse((Opcode) opCode, dataArray);
                    }
                    else
                    {
                        m_logger.LogWarn(
                            $"IF_Lib [{LibraryManager.m_deviceTable[deviceId].m_Device}] " +
                            $"Discard message - " +
                            $"No open request waiting for response with opcode {LibraryManager.m_deviceTable[deviceId].m_Opcode}, " +
                            $"bytes {BitConverter.ToString(LibraryManager.m_deviceTable[deviceId].m_Data)} " +
                            $"and counter={LibraryManager.m_deviceTable[deviceId].m_LastMessageID}");
                    }

                    result = 0;
                }
                else if ((opCode & 0x0200) != 0) //für Event-Messages
                {
                    EventData eventData = new EventData
                    {
                        Device = (InstrumentInterface.eDevice) deviceId,
                        IncomingEventData = dataArray
                    };

                    this.m_eventQueue.Add(() => { m_libraryManager.m_EventManager.RaiseEvent(eventData); });

                    result = 0;
                }
                else
                {
                    m_logger.LogError($"IF_Lib [{nameof(this.MessageReceived)}] Received neither a response message nor an event-signal (opcode=0x{opCode:X4}, length={size}).");
                }
            }
            catch (Exception exc)
            {
                m_logger.LogException(exc);
                result = 3;
            }

            return result;
        }

        /// <summary>
        /// Logging Callback function. CanOpen Shared Library calls it, passing a text message with a logging category.
        /// </summary>
        /// <param name="logLevel">This is the loglevel, according to logLevel in LibraryManager, the LogMessage will be Logged.</param>
        /// <param name="logSize">Size of the log message.</param>
        /// <param name="logMessagePointer">Pointer to a message.</param>
        /// <returns>A <see cref="System.Int32"/> with value <c>0</c> if a Log Information has received, task completed rightly,
        /// <c>3</c> if another kind of error arised
        /// </returns>
        private unsafe int LogReceived(byte logLevel, int logSize, byte* logMessagePointer)
        {
            var result = 0;

            try
            {
                var log = new byte[logSize];
                fixed (byte* p = log)
                    for (var i = 0; i < logSize; i++)
                    {
                        p[i] = logMessagePointer[i];
                    }

                switch (logLevel)
                {
                    case 6:
                        m_logger.LogVerbose($"CanOpen detailed log: {System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    case 5:
                        m_logger.LogVerbose($"CanOpen {System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    case 4:
                        m_logger.LogInfo($" CanOpen {System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    case 3:
                        m_logger.LogWarn($"CanOpen {System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    case 2:
                        m_logger.LogError($"CanOpen {System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    case 1:
                        m_logger.LogError($"CanOpen FATAL{System.Text.Encoding.ASCII.GetString(log)}");
                        break;
                    default:
                        m_logger.LogError("No valid log level for this message!!!");
                        result = 3;
                        break;
                }


            }
            catch (Exception exception)
            {
                m_logger.LogException(exception);
                result = 3;
            }
            return result;
        }

        #endregion

        #region Firmware Download

        /// <summary>
        /// This method will be called when a Write-Request (comming from Toho Canopen-Library indirect) is recieved.
        /// Write-Requests will be used to send Firmware-Binaries from sensor application to Toho-Library
        /// Toho-CO_Lib sends acknoledge back to sensor-application automatically.
        /// </summary>
        /// <param name="deviceID">Device ID which is the controller of the data update process</param>
        /// <param name="errorFlag">Error flag, if update can't be successful</param>
        private unsafe int RefreshData(InstrumentInterface.eDevice deviceID, uint errorFlag)
        {
            int result = 200;
            IntPtr binaryData;
            int offsetInByte;
            int packageSize;
            bool transferCompleted;

            result = LibraryManager.m_deviceTable[(ushort) deviceID].GetNextBlockFW_Download(deviceID, FW_DOWNLOAD_BLOCK_MAX_SIZE,
                out binaryData, out offsetInByte, out packageSize, out transferCompleted);

            IntPtr ptr = LibraryManager.m_deviceTable[(ushort) deviceID].m_dataFirmwareDownload;

            //required offset is already calculated in GetNextFW_Download
            byte* src = (byte*) binaryData.ToPointer();
            byte* dest = (byte*) ptr.ToPointer();
            for (int i = 0; i < packageSize; i++)
            {
                dest[i] = src[offsetInByte + i];
            }

            if (transferCompleted == true)
            {
                Task.Run(() => { WaitingInOtherTask(deviceID); });
                result = 0;
            }
            return result;
        }
        #endregion

        #region Canopen Firmware Download

        /// <summary>
        /// This method triggers a Firmware-Download. Firmware-Download will be initiated by Write-Segmental Request.
        /// This method will be initiated by UserApp when a firmware is neccessary for a device. Each WrSeg-Request is limited to 128 Bytes.
        /// Bigger binaries have to be be sent as blocks of 128 Bytes, following it will be send as last block.
        /// For deviding the binary into blocks see RefreshData.
        /// </summary>
        /// <param name="deviceID">Device ID of the device of which the update process will be started.</param>
        public static unsafe int InitiateFirmwareDownload(ushort deviceID)
        {
            var result = 200;

            lock (LibraryManager.m_deviceTable[deviceID].m_LockFirmwareBinary)
            {
                result = SafeNativeMethods.CO_WriteSdoDomainSegReq(
                    (byte) deviceID,
                    8016,
                    1,
                    (byte*) LibraryManager.m_deviceTable[deviceID].m_dataFirmwareDownload.ToPointer(),
                    LibraryManager.m_deviceTable[deviceID].m_FirmwareBinarySize,
                    13,
                    CANOPEN_TIMEOUT);
            }

            return result;
        }

        /// <summary>
        /// This method is initiated after CO-Lib has been called back to refresh firmware-download data.
        /// Here it will decided to start the application or to erase the flash, after reading the first event coming from device.
        /// </summary>
        /// <param name="deviceID">ID of the device which got an firmware update.</param>
        private void WaitingInOtherTask(InstrumentInterface.eDevice deviceID)
        {
            LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader = false;
            var data = new byte[] {0x02, 0x42, 0x00, 0x00};

            var eventData = new EventData
            {
                Device = deviceID,
                IncomingEventData = data
            };


            try
            {
                Thread.Sleep(500);
                SendWriteSdoDomainReqest(deviceID, new byte[] {0x01}); // start application

                if (LibraryManager.m_deviceTable[(ushort) deviceID].m_WaitForDeviceStartedEvent.WaitOne(
                    5000))
                {
                    m_logger.LogVerbose($"IF_Lib [{deviceID}] - DeviceStarted event received, coming from bootloader: {LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader}");
                    // Firmware was placed in flash successfully

                    if (LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader == false)
                    {
                        LibraryManager.m_deviceTable[(ushort)deviceID].m_applicationStarted = true;
                        data[3] = 0x00;
                        m_libraryManager.m_EventManager.RaiseEvent(eventData);
                    }
                    else
                    {
                        m_logger.LogVerbose($"IF_Lib [{deviceID}] - Event coming from bootloader --> send start application.");
                        // get new device started by sending start application again
                        SendWriteSdoDomainReqest(deviceID, new byte[] { 0x01 }); // restart application

                    }
                }
                else
                {
                    m_logger.LogVerbose($"IF_Lib [{deviceID}] - No event received --> send start application.");
                    // get new device started by sending start application again
                    SendWriteSdoDomainReqest(deviceID, new byte[] { 0x01 }); // start application
                    LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader = false;
                }

                if (LibraryManager.m_deviceTable[(ushort)deviceID].m_applicationStarted == false)
                {
                    if (LibraryManager.m_deviceTable[(ushort)deviceID].m_WaitForDeviceStartedEvent.WaitOne(5000))
                    {
                        //an event was recieved second try
                        if (LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader)
                        {
                            // FW could not be placed in flash
                            m_logger.LogVerbose($"IF_Lib [{deviceID}] - Second try, event coming from bootloader --> erase flash.");
                            SendWriteSdoDomainReqest(deviceID, new byte[] { 0x03 }); // erase flash
                            data[3] = 0x02;
                            m_libraryManager.m_EventManager.RaiseEvent(eventData);
                        }
                        else
                        {
                            // FW placed in flash and application has been started
                            // second try
                            m_logger.LogVerbose(
                                $"IF_Lib [{deviceID}] - All fine, event was comming from firmware - success.");
                            data[3] = 0x00;
                            m_libraryManager.m_EventManager.RaiseEvent(eventData);
                            //Success
                        }

                    }
                    else
                    {
                        //no event recieved second try
                        m_logger.LogVerbose(
                            $"IF_Lib [{deviceID}] - Again no event received --> erase flash.");
                        SendWriteSdoDomainReqest(deviceID, new byte[] { 0x03 }); // erase flash
                        data[3] = 0x02;
                        m_libraryManager.m_EventManager.RaiseEvent(eventData);
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.LogException(e);
            }
            finally
            {
                LibraryManager.m_deviceTable[(ushort) deviceID].m_applicationStarted = false;
                LibraryManager.m_deviceTable[(ushort) deviceID].m_comingFromBootloader = false;

                if (LibraryManager.m_deviceTable[(ushort) deviceID].m_dataFirmwareDownload != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(LibraryManager.m_deviceTable[(ushort) deviceID].m_dataFirmwareDownload);
                    LibraryManager.m_deviceTable[(ushort) deviceID].m_dataFirmwareDownload = IntPtr.Zero;
                }

                lock (LibraryManager.m_deviceTable[(ushort) deviceID].m_LockFirmwareBinary)
                {
                    if (LibraryManager.m_deviceTable[(ushort) deviceID].m_FirmwareBinary != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(LibraryManager.m_deviceTable[(ushort) deviceID].m_FirmwareBinary);
                        LibraryManager.m_deviceTable[(ushort) deviceID].m_FirmwareBinary = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Method triggers to send a WrSeg Request which have data up to 128 Bytes. Included data is limited or blank.
        /// This kind of data is used for the update case. Size is limited to 128 Bytes.
        /// Bigger binaries have to be be sent as blocks of 128 Bytes, following it will be send as last block.
        /// </summary>
        /// <param name="device">Device to which will be sent data.</param>
        /// <param name="data">Data which should be included by sending.</param>
        public static unsafe int SendWriteSdoDomainReqest(InstrumentInterface.eDevice device, byte[] data)
        {
            var dataPointer = Marshal.AllocHGlobal(data.Length);

            int result = 200;
            try
            {
                Marshal.Copy(data, 0, dataPointer, data.Length);

                result = SafeNativeMethods.CO_WriteSdoDomainReq(
                    (byte) device,
                    8017,
                    1,
                    (byte*) dataPointer.ToPointer(),
                    data.Length,
                    CANOPEN_TIMEOUT);
            }
            catch (Exception exception)
            {
                m_logger.LogException(exception);
            }
            finally
            {
                if (dataPointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(dataPointer);
                    dataPointer = IntPtr.Zero;
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Sets sending timer for 5 seconds,
        /// </summary>
        private static void SetSendTimer(InstrumentInterface.eDevice deviceID)
        {
            try
            {
                sendTimerActive = true;
                m_sendTimer = new Timer(5000);

                m_sendTimer.Elapsed += (source, e) => SendTimeoutEvent(source, e, deviceID);
                m_sendTimer.AutoReset = false;
                m_sendTimer.Enabled = true;
            }
            catch (Exception exception)
            {
                m_logger.LogException(exception);
            }
        }
        /// <summary>
        /// This event will be triggered by timer after 5 seconds.
        /// </summary>
        private static void SendTimeoutEvent(object source, System.Timers.ElapsedEventArgs e, InstrumentInterface.eDevice device)
        {
            sendTimerActive = false;
            m_logger.LogError($"IF_Lib [{device}] - SendTimer has timed out, message can't be sent out within 5 seconds.");
            m_sendTimer.Stop();
            m_sendTimer.Dispose();
        }
    }
}
