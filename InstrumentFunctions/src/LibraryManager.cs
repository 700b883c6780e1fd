/*
 * Singleton that owns the CANopen link, a fixed table of device entries indexed by device id, and
 * one background thread that runs queued command actions in order. InitLibrary must succeed first:
 * it takes an exclusive file lock so that only one process holds the library, starts the CANopen
 * layer, fills the device table and only then sets m_isInitialized. Execute marks a device busy,
 * queues the command's own Execute onto the worker thread and waits up to six seconds for it.
 * GenericCommand screens out reserved devices and incompatible protocol versions, and
 * ProcessCommunication then sends the request bytes, keeps sends at least 40 ms apart and waits on
 * the device's response event. The send timestamp and message counter are static and shared by all
 * devices.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using InstrumentFunctions.Logging;
using InstrumentInterface;
using static InstrumentInterface.DeviceErrorData;
using InstrumentFunctions.Command;

namespace InstrumentFunctions
{
    internal class LibraryManager
    {
        /// <summary>
        /// Size of m_deviceTable; device ids are used directly as indices, so valid ids run from 0
        /// to 32.
        /// </summary>
        internal const int MAX_DEVICE_COUNT = 33;
        public const string IF_LOG_PREFIX = "IF_Lib";
        public const string m_libraryName = IF_LOG_PREFIX;
        /// <summary>
        /// IsVersionCompatible requires a device's reported protocol version to equal this value
        /// exactly for every opcode except the three exempt ones.
        /// </summary>
        public const ushort PROTOCOL_VERSION_VALUE = 10;
        /// <summary>
        /// How long ProcessCommunication waits for one response after a successful send.
        /// </summary>
        private const int RECEIVE_TIMEOUT = 1000;
        /// <summary>
        /// How long Execute waits for the whole queued action; it exceeds RECEIVE_TIMEOUT plus the
        /// longest send spacing, so one full send-and-wait fits inside it.
        /// </summary>
        private const int COMMAND_TIMEOUT = 6000;
        /// <summary>
        /// Minimum gap in milliseconds that ProcessCommunication keeps between consecutive sends to
        /// any device.
        /// </summary>
        public const int MAX_SYS_TICK_DELAY = 40;
        /// <summary>
        /// Milliseconds since the previous send, recomputed on every send and used to size the
        /// sleep.
        /// </summary>
        private int m_requestDelay;
        public Thread CommandHandlerThread;
        private readonly IInstrumentLogger m_logger;
        /// <summary>
        /// Kept open after InitLibrary so the file lock stays held until DeInitLibrary closes the
        /// stream.
        /// </summary>
        private FileStream m_FileForCheckSingleInstance;

        /// <summary>
        /// Runs once, through the static m_Instance initializer. It starts the command worker,
        /// which blocks on CommandQueue; that queue is an instance field initializer, so it already
        /// exists before this body runs. It also starts the logging thread on whatever
        /// Logger.Instance is at that moment.
        /// </summary>
        private LibraryManager()
        {
            m_logger = Logger.Instance;
            m_EventManager = new EventManager();
            m_CanOpenInterface = new CanOpenCommunication(this);

            CommandHandlerThread = new Thread(QueueCommands)
            {
                Name = "Command queue thread",
                Priority = ThreadPriority.AboveNormal,
                IsBackground = true,
            };
            CommandHandlerThread.Start();

            Logger.Instance.m_LogItemThread = new Thread(Logger.Instance.Log2DiskThread)
            {
                Name = "Logging thread",
                Priority = ThreadPriority.BelowNormal,
                IsBackground = true,
            };
            Logger.Instance.m_LogItemThread.Start();
        }

        public EventManager m_EventManager { get; }

        public CanOpenCommunication m_CanOpenInterface { get; private set; }

        public bool m_isInitialized { get; private set; }

        /// <summary>
        /// Tick count of the last send. It is static, so the 40 ms spacing applies across all
        /// devices together, not per device.
        /// </summary>
        public static volatile int m_tickCount = Environment.TickCount;
        /// <summary>
        /// Slots stay null until InitLibrary fills every one of them.
        /// </summary>
        public static InstrumentDevice[] m_deviceTable = new InstrumentDevice[MAX_DEVICE_COUNT];
        /// <summary>
        /// Shared message counter; IncrementMessageCounter wraps it within EMessageCounterRange.
        /// </summary>
        private static volatile int m_messageCnt = 0;

        public static LibraryManager m_Instance { get; } = new LibraryManager();

        public bool m_isFirstCommand = true;
        /// <summary>
        /// The default BlockingCollection is first-in first-out, and one worker drains it, so
        /// queued commands run one at a time in the order they were added.
        /// </summary>
        private BlockingCollection<Action> CommandQueue = new BlockingCollection<Action>();

        /// <summary>
        /// m_logger is read once in the constructor, so this class keeps logging to the logger that
        /// was current when the singleton was built.
        /// </summary>
        public static void SetNewLogger(IInstrumentLogger logger)
        {
            Logger.SetInstance(logger);
        }

        /// <summary>
        /// Returns ESUCCESS, EFAIL on CANopen or other failure, EINIT when the lock file raises an
        /// IOException, or 100 when the library is already initialized. The lock and PID write
        /// happen before the already-initialized check.
        /// </summary>
        public int InitLibrary()
        {
            int retVal = (int)eRETURN_VALUES.EFAIL;

            try
            {
                // OpenOrCreate does not truncate, so the PID text overwrites only the start of any
                // earlier content. Lock throws IOException if another process holds the range, and
                // that lands in the EINIT branch.
                m_FileForCheckSingleInstance = new FileStream("/tmp/InstrumentFunctionsLib.lock", FileMode.OpenOrCreate, FileAccess.ReadWrite);
                m_FileForCheckSingleInstance.Lock(0, int.MaxValue);
                var strPidNum = "PID: " + System.Diagnostics.Process.GetCurrentProcess().Id;
                byte[] pidData = Encoding.UTF8.GetBytes(strPidNum);
                m_FileForCheckSingleInstance.Write(pidData, 0, pidData.Length);
                m_FileForCheckSingleInstance.Flush();

                if (m_isInitialized)
                {
                    m_logger.LogError(IF_LOG_PREFIX + " Library is already initialized!!");
                    retVal = 100;
                    return retVal;
                }
                // Replaces the instance made in the constructor, and also recreates it after
                // DeInitLibrary has set it to null, so a later re-init works.
                m_CanOpenInterface = new CanOpenCommunication(this);
                if (m_CanOpenInterface.InitCanOpenLibrary() == 0)
                {
                    // Every slot gets a fresh InstrumentDevice, but m_Device is set only for
                    // indices that are named eDevice members. Passing a UInt16 to Enum.IsDefined
                    // requires eDevice's underlying type to be ushort; otherwise it throws and
                    // InitLibrary returns EFAIL.
                    for (int deviceIndex = 0; deviceIndex < MAX_DEVICE_COUNT; deviceIndex++)
                    {
                        m_deviceTable[deviceIndex] = new InstrumentDevice();
                        if (Enum.IsDefined(typeof(eDevice), Convert.ToUInt16(deviceIndex)) == true)
                        {
                            m_deviceTable[deviceIndex].m_Device = (eDevice)deviceIndex;
                        }
                    }

                    m_logger.LogInfo(IF_LOG_PREFIX + " Initialization complete.");
                    m_logger.LogInfo($"{IF_LOG_PREFIX} Build Version: {Assembly.GetExecutingAssembly().GetName().Version}, Build Date: {Helper.GetLinkerTimestampUtc(Assembly.GetExecutingAssembly())}");
                    retVal = (int)eRETURN_VALUES.ESUCCESS;
                    // Set last, so Execute keeps returning NOTINITIALIZED until the table is
                    // filled.
                    m_isInitialized = true;
                }
                else
                {
                    retVal = (int)eRETURN_VALUES.EFAIL;
                    m_logger.LogError(IF_LOG_PREFIX + " CanOpen library initialization failed!!");
                }
            }
            catch (IOException ex)
            {
                m_logger.LogException(ex);
                m_logger.LogError(IF_LOG_PREFIX + " unable to open /tmp/InstrumentFunctionsLib.lock another instance running?");
                retVal = (int)eRETURN_VALUES.EINIT;
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);
                retVal = (int)eRETURN_VALUES.EFAIL;
            }

            return retVal;
        }

        /// <summary>
        /// Clears the flag before tearing down, so new Execute calls get NOTINITIALIZED. Returns
        /// EFAIL when not initialized. The finally block closes the lock file, releasing the lock,
        /// even when de-init fails or was never needed.
        /// </summary>
        public int DeInitLibrary()
        {
            int retVal = (int)eRETURN_VALUES.EINIT;

            try
            {
                if (m_isInitialized == true)
                {
                    m_isInitialized = false;
                    retVal = m_CanOpenInterface.DeInitCanOpenLibrary();
                    if (retVal == (int)eRETURN_VALUES.ESUCCESS)
                    {
                        retVal = (int)eRETURN_VALUES.ESUCCESS;
                        m_logger.LogInfo(IF_LOG_PREFIX + " De-Initialization successful.");
                    }
                    else
                    {
                        retVal = (int)eRETURN_VALUES.EFAIL;
                        m_logger.LogError(IF_LOG_PREFIX + " De -Initialization of CanOpen library failed.");
                    }

                    // Nulled so that InitLibrary builds a new CanOpenCommunication; the device
                    // table is left as it is.
                    m_CanOpenInterface = null;
                }
                else
                {
                    retVal = (int)eRETURN_VALUES.EFAIL;
                    m_logger.LogError(IF_LOG_PREFIX + " De-Initialization failed.");
                }
            }
            catch (Exception e)
            {
                m_logger.LogException(e);
                retVal = (int)eRETURN_VALUES.EFAIL;
            }
            finally
            {
                m_FileForCheckSingleInstance?.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Goes straight to the device entry, bypassing the command queue, the busy state and the
        /// Execute timeout.
        /// </summary>
        internal static int DownloadFirmware(DownloadFirmwareData data)
        {
            return m_deviceTable[(ushort)data.deviceID].DownloadFirmware(data);
        }

        /// <summary>
        /// Expects at least 6 bytes: byte 3 holds the result code, and bytes 4–5 hold the rejected
        /// opcode high byte first. For example, bytes 00 12 are reversed on a little-endian host
        /// and read as 0x0012. The filled object is only logged.
        /// </summary>
        private void ErrorResponseParseResponse(DeviceErrorData data, byte[] bData)
        {
            byte[] bTemp = new byte[2];
            bTemp[0] = bData[4];
            bTemp[1] = bData[5];

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bTemp);
            }

            data.ResultCode = (eDeviceErrorResultCode)bData[3];
            data.receivedOpCode = BitConverter.ToUInt16(bTemp, 0);

            m_logger.LogError(string.Format("{0} [{1}] [<--] Result Code = {2}", IF_LOG_PREFIX, data.deviceID, data.ResultCode));
            m_logger.LogError(string.Format("{0} [{1}] [<--] Received Opcode = {2:X4}\n", IF_LOG_PREFIX, data.deviceID, data.receivedOpCode));
        }

        /// <summary>
        /// Adds a counter check, so a late reply to an earlier request with the same opcode and
        /// length is rejected.
        /// </summary>
        private static bool IsMatchingResponse(InstrumentDevice instrumentDevice, IInstrumentCommand command, int messageCounter)
        {
            return instrumentDevice.m_LastMessageID == messageCounter && IsMatchingResponse(instrumentDevice, command);
        }

        /// <summary>
        /// A response carries the request opcode with bit 0x1000 set; for example, a request of
        /// 0x0023 matches a response of 0x1023, and only if the data length equals
        /// command.ResponseLength.
        /// </summary>
        private static bool IsMatchingResponse(InstrumentDevice instrumentDevice, IInstrumentCommand command)
        {
            return (ushort)instrumentDevice.m_Opcode == (0x1000 | (ushort)command.Opcode) && instrumentDevice.m_Data.Length == command.ResponseLength;
        }

        /// <summary>
        /// The device slot is read before the initialized check; before InitLibrary it is null, but
        /// that path only logs. The threadReturnValue captured by the lambda is read only after the
        /// event is set. After a timeout, the device is marked unused even though the queued action
        /// may still run later.
        /// </summary>
        public int Execute(ICommand command)
        {
            var instrumentCommand = command as IInstrumentCommand;
            var instrumentDevice = m_deviceTable[instrumentCommand.DeviceID];
            eRETURN_VALUES returnValue = eRETURN_VALUES.EFAIL;
            eRETURN_VALUES threadReturnValue = eRETURN_VALUES.EFAIL;

            if (m_isInitialized)
            {
                try
                {
                    // Only an Unused device takes a new command; a busy or waiting device gets
                    // EDEVICE_BUSY without anything being queued.
                    if (instrumentDevice.m_State == DeviceManager.DeviceState.Unused)
                    {
                        AutoResetEvent commandFinished = new AutoResetEvent(false);

                        instrumentDevice.SetBusy();
                        m_logger.LogVerbose($"{IF_LOG_PREFIX} Check status of Command Handler Thread: {CommandHandlerThread.ThreadState}, is alive: {CommandHandlerThread.IsAlive}");
                        // Recreates the worker if it has stopped, so the action added next has a
                        // thread to run it.
                        RestartCommandHandlerThread();

                        CommandQueue.Add(() =>
                        {
                            m_logger.LogVerbose($"{IF_LOG_PREFIX} [{instrumentCommand.Device}] {instrumentCommand.Opcode} command added to queue");
                            threadReturnValue = (eRETURN_VALUES)command.Execute();
                            commandFinished.Set();
                        });

                        // A timeout here returns ETIMEOUT but does not remove the action from the
                        // queue.
                        if (commandFinished.WaitOne(COMMAND_TIMEOUT))
                        {
                            returnValue = threadReturnValue;
                            m_logger.LogInfo($"{IF_LOG_PREFIX} [{instrumentCommand.Device}] Command {instrumentCommand.Opcode} with counter {m_deviceTable[(ushort)instrumentCommand.Device].m_LastMessageID} returned {returnValue}.");
                        }
                        else
                        {
                            returnValue = eRETURN_VALUES.ETIMEOUT;
                            m_logger.LogError($"{IF_LOG_PREFIX} [{instrumentCommand.Device}] Command {instrumentCommand.Opcode} with counter {m_deviceTable[(ushort)instrumentCommand.Device].m_LastMessageID} did not finish successful within {COMMAND_TIMEOUT} milliseconds");
                        }

                        instrumentDevice.SetUnused();
                    }
                    else
                    {
                        m_logger.LogError($"{IF_LOG_PREFIX} [{instrumentCommand.Device}] Device is already handling another message!");
                        returnValue = eRETURN_VALUES.EDEVICE_BUSY;
                    }
                }
                catch (Exception e)
                {
                    m_logger.LogException(e);
                    instrumentDevice.SetUnused();
                    returnValue = eRETURN_VALUES.EDEVICE_BUSY;
                }
            }
            else
            {
                returnValue = eRETURN_VALUES.NOTINITIALIZED;
                m_logger.LogError($"{IF_LOG_PREFIX} [{instrumentCommand.Device}] Device is not initialized.");
            }

            return (int)returnValue;
        }

        /// <summary>
        /// Reserved ids 0x10–0x13 and InstrumentControl return UNABLETOSEND without sending, and a
        /// version mismatch returns INVALIDDATA. Otherwise the device is put into the waiting state
        /// for this opcode before the send.
        /// </summary>
        internal eRETURN_VALUES GenericCommand(IInstrumentCommand command)
        {
            eRETURN_VALUES ret = eRETURN_VALUES.EFAIL;

            m_logger.LogInfo($"{IF_LOG_PREFIX} [{command.Device}] *************{command.Opcode}*************");
            if ((command.Device == eDevice.Reserved_0x10) || (command.Device == eDevice.Reserved_0x11)
               || (command.Device == eDevice.Reserved_0x12) || (command.Device == eDevice.Reserved_0x13)
               || (command.Device == eDevice.InstrumentControl))
            {
                ret = eRETURN_VALUES.UNABLETOSEND;
            }
            else if (!IsVersionCompatible(command.DeviceID, command.Opcode))
            {
                ret = eRETURN_VALUES.INVALIDDATA;
                m_logger.LogError($"{IF_LOG_PREFIX} [{command.Device}] Device has incompatible protocol version!");
            }
            else
            {
                InstrumentDevice instrumentDevice = m_deviceTable[command.DeviceID];

                try
                {
                    instrumentDevice.SetWaiting(command.Opcode);
                    ret = ProcessCommunication(command);
                    m_logger.LogVerbose($"{IF_LOG_PREFIX} [{command.Device}] {command.Opcode} returned {ret}");
                }
                catch (Exception e)
                {
                    m_logger.LogException(e);
                    ret = eRETURN_VALUES.EFAIL;
                }
            }

            return ret;
        }

        /// <summary>
        /// GetVersion, RestartDevice and firmware download pass regardless, since they must work
        /// before a version is known. Every other opcode needs exactly PROTOCOL_VERSION_VALUE; a
        /// version of 0 fails too, with extra log lines.
        /// </summary>
        private bool IsVersionCompatible(int device, Opcode opcode)
        {
            InstrumentDevice instrDev = m_deviceTable[device];
            bool bRetVal = false;

            switch (opcode)
            {
                case Opcode.GetVersion:
                case Opcode.RestartDevice:
                case Opcode.DownlaodFirmware:
                    bRetVal = true;
                    break;

                default:
                    if (instrDev.m_ProtocolVersion == 0)
                    {
                        m_logger.LogError($"{IF_LOG_PREFIX} [{(eDevice)device}] [<--] uninitialized protocol version for '{opcode}'");
                        m_logger.LogError($"{IF_LOG_PREFIX} [{(eDevice)device}] [<--] IsVersionCompatible: ProtocolVersion of device={instrDev.m_ProtocolVersion}");
                    }
                    bRetVal = instrDev.m_ProtocolVersion.Equals(PROTOCOL_VERSION_VALUE);
                    break;
            }
            return bRetVal;
        }

        /// <summary>
        /// Copies the request into an unmanaged buffer kept on the device entry, takes the message
        /// counter from request byte 2, spaces the send, sends, waits RECEIVE_TIMEOUT and then
        /// classifies the reply. The buffer is freed in finally whatever the outcome.
        /// </summary>
        private eRETURN_VALUES ProcessCommunication(IInstrumentCommand command)
        {
            eRETURN_VALUES functionReturn = eRETURN_VALUES.EFAIL;
            byte[] cmdData;
            byte msgCnt = (byte)EMessageCounterRange.eFirst;
            InstrumentDevice instrDev;
            int tickCount = 0;

            instrDev = m_deviceTable[command.DeviceID];
            cmdData = command.Request;
            instrDev.m_CommandDataBuffer = Marshal.AllocHGlobal(cmdData.Length);
            Marshal.Copy(cmdData, 0, instrDev.m_CommandDataBuffer, cmdData.Length);
            // Byte 2 of the request is the counter, which IsMatchingResponse later compares with
            // the device's m_LastMessageID.
            msgCnt = cmdData[2];
            try
            {
                instrDev.m_LastMessageID = msgCnt;
                Interlocked.Exchange(ref tickCount, Environment.TickCount);

                m_logger.LogVerbose($"{IF_LOG_PREFIX} [{command.Device}] - Send {cmdData.Length} bytes (counter={msgCnt})");
                // Environment.TickCount wraps, so a current tick below the last one is treated as
                // a full gap of 40, and no sleep follows.
                if (tickCount < m_tickCount)
                {
                    m_logger.LogVerbose($"{IF_LOG_PREFIX} [{command.Device}] - Time between requests was negative: {m_requestDelay}");
                    m_requestDelay = MAX_SYS_TICK_DELAY;
                }
                else
                {
                    // calculate time in ms between requests which is not used by defined delay!
                    m_requestDelay = tickCount - m_tickCount;
                }

                // Sleeps only for the rest of the 40 ms gap. For example, with the last send at
                // tick 1000 and now at 1015, the delay is 15 and the sleep is 25 ms. A delay of 0
                // or of 40 and more skips the sleep.
                if ((m_requestDelay > 0) && (m_requestDelay < MAX_SYS_TICK_DELAY))
                {
                    m_logger.LogVerbose($" {IF_LOG_PREFIX} [{command.Device}] - Wait {m_requestDelay} ms until next command can start!!");
                    Thread.Sleep(MAX_SYS_TICK_DELAY - m_requestDelay);
                }

                int returnVal = CanOpenCommunication.SendCommand((byte)command.DeviceID, instrDev.m_CommandDataBuffer, (byte)cmdData.Length);

                // Recorded after the send, so the next spacing is measured from the end of this
                // send.
                Interlocked.Exchange(ref m_tickCount, Environment.TickCount);

                if (returnVal != (int)eRETURN_VALUES.ESUCCESS)
                {
                    m_logger.LogError($"{IF_LOG_PREFIX} [{command.Device}] SendCommand - returned unable to send for command {command.Opcode}");
                    functionReturn = eRETURN_VALUES.UNABLETOSEND;
                }
                else if (instrDev.m_ResponseReceivedEvent.WaitOne(RECEIVE_TIMEOUT))
                {
                    // The reply must match the opcode with bit 0x1000 set, the expected length and
                    // the counter just sent. The device is freed before ParseResponse fills the
                    // command's result.
                    if (IsMatchingResponse(instrDev, command, msgCnt))
                    {
                        instrDev.SetUnused();
                        m_logger.LogVerbose($"{IF_LOG_PREFIX} [{command.Device}] - Received response ({instrDev.m_Opcode}, counter={instrDev.m_LastMessageID})");
                        functionReturn = command.ParseResponse(instrDev.m_Data);
                    }
                    else if ((instrDev.m_Opcode == Opcode.ErrorResponse) && (instrDev.m_Data.Length == 6))
                    {
                        // A 6-byte error response is decoded for the log, and the command then
                        // reports INVALIDDATA.
                        m_logger.LogError($"{IF_LOG_PREFIX} [{instrDev.m_Device}] - {Opcode.ErrorResponse}");
                        ErrorResponseParseResponse(new DeviceErrorData(instrDev.m_Device), instrDev.m_Data);
                        functionReturn = eRETURN_VALUES.INVALIDDATA;
                    }
                    else
                    {
                        // Anything else, such as a reply carrying an earlier counter, is logged
                        // and reported as INVALIDDATA.
                        m_logger.LogWarn(string.Format($"{IF_LOG_PREFIX} [{instrDev.m_Device}] - The received data {BitConverter.ToString(instrDev.m_Data)} ") +
                                            $"might come from an response sending retry done by the firmware.");

                        functionReturn = eRETURN_VALUES.INVALIDDATA;
                    }
                }
                else
                {
                    // No event within RECEIVE_TIMEOUT frees the device and reports ETIMEOUT.
                    instrDev.SetUnused();
                    functionReturn = eRETURN_VALUES.ETIMEOUT;
                    m_logger.LogError($"{IF_LOG_PREFIX} [{command.Device}] ProcessCommunication - No response received after {RECEIVE_TIMEOUT} ms " +
                                      $"with counter {instrDev.m_LastMessageID}");
                }
            }
            catch (Exception e)
            {
                m_logger.LogException(e);
                functionReturn = eRETURN_VALUES.EFAIL;
            }
            finally
            {
                // Zeroing after the free lets the check skip a second free of the same buffer.
                if (instrDev.m_CommandDataBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(instrDev.m_CommandDataBuffer);
                    instrDev.m_CommandDataBuffer = IntPtr.Zero;
                }
            }

            return functionReturn;
        }

        /// <summary>
        /// Once the counter has reached eLast it is reset to eFirst and then incremented, so the
        /// value after eLast is eFirst + 1.
        /// </summary>
        public void IncrementMessageCounter()
        {
            if (m_messageCnt >= (byte)EMessageCounterRange.eLast)
            {
                m_messageCnt = (int)EMessageCounterRange.eFirst;
            }
            m_messageCnt = Interlocked.Increment(ref m_messageCnt);
        }

        /// <summary>
        /// Only the low byte is returned, which matches the single counter byte in a request.
        /// </summary>
        public byte GetCurrentMessageCounter()
        {
            return (byte)m_messageCnt;
        }

        /// <summary>
        /// The replacement thread keeps the name and background flag but runs at default priority,
        /// unlike the AboveNormal thread started in the constructor.
        /// </summary>
        private void RestartCommandHandlerThread()
        {
            if (CommandHandlerThread.IsAlive.Equals(false))
            {
                CommandHandlerThread = new Thread(QueueCommands)
                {
                    Name = "Command queue thread",
                    IsBackground = true,
                };
                CommandHandlerThread.Start();
                m_logger.LogWarn($"{IF_LOG_PREFIX} - Restart Command queue thread");
            }
        }

        /// <summary>
        /// Take blocks until an action arrives, and each action runs on this thread, so all
        /// commands for all devices are serialized. The loop tests whichever thread
        /// CommandHandlerThread currently refers to.
        /// </summary>
        private void QueueCommands()
        {
            while (CommandHandlerThread.IsAlive.Equals(false) == false)
            {
                var action = CommandQueue.Take();
                action?.Invoke();
            }
        }
    }
}
