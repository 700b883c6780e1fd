/*
 * Holds the state of one CAN device conversation: the opcode and reply data of the pending
 * request, the write-confirmation error flag, and three AutoResetEvents that response handlers
 * signal and waiting callers block on. SetResponse and SetWrConf store their values first and then
 * set the matching event. Firmware download runs in two stages. DownloadFirmware copies the whole
 * file into one unmanaged buffer, stages its first block in a second buffer, starts the transfer
 * and sets the counter to 1. Each GetNextBlockFW_Download call then describes the next slice of
 * that buffer and advances the counter. The finalizer frees the unmanaged buffers, while Dispose
 * closes the wait handles.
 */
using InstrumentFunctions.Logging;
using System;
using System.IO;
using System.Threading;
using InstrumentInterface;
using System.Runtime.InteropServices;
using InstrumentFunctions.DeviceManager;

namespace InstrumentFunctions
{
    class InstrumentDevice : IDisposable
    {
        /// <summary>
        /// Copies only the device id, opcode and protocol version. this() runs first, so the copy
        /// gets its own native block buffer, its own unsignalled events and fresh state instead of
        /// sharing the source's.
        /// </summary>
        public InstrumentDevice(InstrumentDevice device) : this()
        {
            m_Device = device.m_Device;
            m_Opcode = device.m_Opcode;
            m_ProtocolVersion = device.m_ProtocolVersion;
        }

        private readonly IInstrumentLogger m_logger = InstrumentFunctions.Logging.Logger.Instance;

        /// <summary>
        /// Guards replacing and freeing m_FirmwareBinary in DownloadFirmware.
        /// </summary>
        public object m_LockFirmwareBinary = new object();

        public InstrumentDevice()
        {
            m_Opcode = Opcode.None;
            m_LastMessageID = 0;
            m_State = DeviceState.Unused;
            m_WrConfErrorFlag = 0;
            m_Data = null;
            m_ProtocolVersion = 0;
            m_FirmwareDownloadCounter = 0;
            m_FirmwareBinary = IntPtr.Zero;
            // Fixed-size staging buffer for the first firmware block, FW_DOWNLOAD_BLOCK_MAX_SIZE
            // bytes long; it is freed only in the finalizer.
            m_dataFirmwareDownload = Marshal.AllocHGlobal(CanOpenCommunication.FW_DOWNLOAD_BLOCK_MAX_SIZE);
            m_FirstCommand = true;
            m_comingFromBootloader = false;
            m_applicationStarted = false;
            m_CommandDataBuffer = IntPtr.Zero;
            // The AutoResetEvents start unsignalled. Each Set releases one waiter and then resets
            // the event.
            m_WaitForDeviceStartedEvent = new AutoResetEvent(false);
            m_ResponseReceivedEvent = new AutoResetEvent(false);
            m_WrConfirm = new AutoResetEvent(false);
        }

        public eDevice m_Device { get; set; }
        public Opcode m_Opcode { get; set; }
        /// <summary>
        /// Changed only through SetUnused and SetBusy.
        /// </summary>
        public DeviceState m_State { get; private set; }
        public byte m_LastMessageID { get; set; }
        public byte[] m_Data { get; set; }
        public uint m_WrConfErrorFlag { get; set; }
        public ushort m_ProtocolVersion { get; set; }
        public bool m_FirstCommand { get; set; }
        public int m_FirmwareDownloadCounter { get; set; }

        // Firmware Download data

        private bool m_isDisposed;

        public IntPtr m_FirmwareBinary;
        public int m_FirmwareBinarySize;
        private string m_FirmwareDownloadFilePath;
        public IntPtr m_dataFirmwareDownload;
        public IntPtr m_CommandDataBuffer;

        public bool m_comingFromBootloader;
        public bool m_applicationStarted;

        public AutoResetEvent m_ResponseReceivedEvent { get; }
        public AutoResetEvent m_WrConfirm { get; }
        public AutoResetEvent m_WaitForDeviceStartedEvent { get; }

        public void SetWaiting(Opcode opcode)
        {
            m_Opcode = opcode;
        }

        /// <summary>
        /// Stores opcode and data before calling Set, so a thread woken by m_ResponseReceivedEvent
        /// reads this reply's values.
        /// </summary>
        public void SetResponse(Opcode opcode, byte[] data)
        {
            m_Opcode = opcode;
            m_Data = data;
            m_ResponseReceivedEvent.Set();
        }

        public void SetWrConf(eDevice deviceID, uint errorFlag)
        {
            m_Device = deviceID;
            m_WrConfErrorFlag = errorFlag;        
            // 0x06060000 is the flag this code logs as a hardware fault. The erase-flash SDO write
            // is sent before m_WrConfirm is set, so the waiting caller resumes only after that
            // request has gone out.
            if (errorFlag == 0x06060000)
            {
                m_logger.LogWarn((String.Format("{0} [{1}] - Hardware fault detected --> erase flash", "IF_Lib", deviceID)));
                CanOpenCommunication.SendWriteSdoDomainReqest(deviceID, new byte[] { (int)APP_COMMANDS.ERASE_PFLASH });
            }
            m_WrConfirm.Set();
        }

        public void SetUnused()
        {
            m_State = DeviceState.Unused;
        }

        public void SetBusy()
        {
            m_State = DeviceState.Busy;
        }

        #region IDataEraseFW_Download

        /// <summary>
        /// Returns the result of InitiateFirmwareDownload, or 3 when any step throws. The initial
        /// 200 is always overwritten.
        /// </summary>
        public int DownloadFirmware(DownloadFirmwareData data)
        {
            int retVal = 200;
            try
            {
                m_FirmwareDownloadFilePath = data.pathToFile;

                m_logger.LogInfo(String.Format("{0} [{1}] " + "*************" + "{2}" + "*************", 
                    "IF_Lib", data.deviceID, "DownloadFirmware"));

                FileInfo fileInfoFW = new FileInfo(m_FirmwareDownloadFilePath);
                m_FirmwareBinarySize = (int)fileInfoFW.Length;

                // A zero-length file is rejected here, and the catch block turns it into a return
                // value of 3.
                if (m_FirmwareBinarySize <= 0)
                {
                    throw new Exception(String.Format("Binary file {0} is empty", m_FirmwareDownloadFilePath));
                }
                
                m_logger.LogInfo(String.Format("{0} [{1}] - reading file content {2}", "IF_Lib", 
                    data.deviceID, m_FirmwareDownloadFilePath));

                byte[] fwBinary = File.ReadAllBytes(m_FirmwareDownloadFilePath);

                lock (m_LockFirmwareBinary)
                {
                    // Frees the binary of an earlier download before allocating for the new one.
                    // This happens under the lock, so two downloads on the same device cannot swap
                    // the pointer at once.
                    if (m_FirmwareBinary != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(m_FirmwareBinary);
                        m_FirmwareBinary = IntPtr.Zero;
                    }

                    m_FirmwareBinary = Marshal.AllocHGlobal(m_FirmwareBinarySize);

                    Marshal.Copy(fwBinary, 0, m_FirmwareBinary, fwBinary.Length);
                }
                
                m_logger.LogInfo(String.Format("{0} [{1}] - Send {2} bytes (counter {3})", 
                    "IF_Lib", data.deviceID, m_FirmwareBinarySize, m_LastMessageID));
                // Requires the file to hold at least FW_DOWNLOAD_BLOCK_MAX_SIZE bytes.
                // Marshal.Copy throws on a shorter array, and the catch returns 3.
                Marshal.Copy(fwBinary, 0, m_dataFirmwareDownload, CanOpenCommunication.FW_DOWNLOAD_BLOCK_MAX_SIZE);

                retVal = CanOpenCommunication.InitiateFirmwareDownload((ushort)data.deviceID);
                // Counter 1 marks the first block as already staged, so the first
                // GetNextBlockFW_Download call starts at offset blockMaxSize.
                m_FirmwareDownloadCounter = 1;
                
                return retVal;

            }
            catch (Exception e)
            {
               m_logger.LogException(e);
                // On failure the binary buffer is freed and the pointer zeroed, so a retry starts
                // without a leftover allocation.
                lock (m_LockFirmwareBinary)
                {
                    if (m_FirmwareBinary != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(m_FirmwareBinary);
                        m_FirmwareBinary = IntPtr.Zero;
                    }
                }
                retVal = 3;
                return retVal;
            }
        }
        #endregion IDataEraseFW_Download

        /// <summary>
        /// Calculates the required number of data blocks based on the firmware size and maxBlockSize 
        /// and returns the information for the next data fragment to update the firmware.
        /// </summary>
        /// <param name="pointer">Memory pointer to the firmware data.</param>
        /// <param name="offset">The start address in bytes for the next data fragment.</param>
        /// <param name="length">The length of the next data block.</param>
        /// <param name="isLastBlock">True if the returned block is the last one.</param>
        /// <returns>0.</returns>
        
        public int GetNextBlockFW_Download(eDevice deviceID, int blockMaxSize, out IntPtr pointer, out int offset, out int length, out bool isLastBlock)
        {
            pointer = IntPtr.Zero;
            offset = 0;
            length = 0;
            isLastBlock = false;
            if (m_FirmwareBinarySize > 0 && Marshal.SizeOf(m_FirmwareBinary) > 0)
            {
                // Bytes left after the blocks already counted. Example for 1000 bytes and 256-byte
                // blocks: counter 1 leaves 744, giving length 256 at offset 256. Counter 2 leaves
                // 488, giving 256 at offset 512. Counter 3 leaves 232, so this becomes the last
                // block.
                int dataToSend = (m_FirmwareBinarySize - (m_FirmwareDownloadCounter * blockMaxSize));
                length = 0;
                if (dataToSend >= blockMaxSize)
                {
                    length = blockMaxSize;
                    isLastBlock = false;
                }
                else
                {
                    // The remainder of the size by the block length. In the example, 1000 % 256
                    // gives 232 bytes at offset 768.
                    length = (m_FirmwareBinarySize % blockMaxSize);
                    isLastBlock = true;
                }

                // The offset is relative to the returned pointer; the caller reads length bytes
                // starting at pointer + offset.
                offset = (m_FirmwareDownloadCounter * blockMaxSize);
                pointer = m_FirmwareBinary;
                m_FirmwareDownloadCounter += 1;

                m_logger.LogInfo(string.Format("{0} - {1} | BlockNumber: {2}", "IF_Lib", deviceID, m_FirmwareDownloadCounter));

            }
            return 0;
        }

        #region implement IDisposable

        /// <summary>
        /// Releases only the wait handles. The three unmanaged buffers remain until the finalizer
        /// runs, and it still runs because finalization is not suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

        }

        protected virtual void Dispose(bool disposing)
        {
            // m_isDisposed makes repeated Dispose calls do nothing.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    m_ResponseReceivedEvent.Close();
                    m_ResponseReceivedEvent.Dispose();
                    m_WrConfirm.Dispose();
                    m_WaitForDeviceStartedEvent.Dispose();
                }
                m_isDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Frees each unmanaged buffer that is still allocated and zeroes its field.
        /// </summary>
        ~InstrumentDevice()
        {
            if(m_dataFirmwareDownload != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_dataFirmwareDownload);
                m_dataFirmwareDownload = IntPtr.Zero;
            }
            if (m_FirmwareBinary != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_FirmwareBinary);
                m_FirmwareBinary = IntPtr.Zero;
            }
            if(m_CommandDataBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_CommandDataBuffer);
                m_CommandDataBuffer = IntPtr.Zero;
            }
        }
    }
}
