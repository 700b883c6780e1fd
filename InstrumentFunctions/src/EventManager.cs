/*
 * Turns raw event frames from an instrument into typed .NET events for subscribers. RaiseEvent
 * reads a two-byte big-endian opcode from the front of each frame, logs it, and hands the frame to
 * the Invoke method for that opcode. Each Invoke method first checks the frame's exact length and
 * throws EventParseException with IsWrongeLength set if it is wrong. It then calls a static Get
 * parser, which decodes the payload from offset 2 onward, logs the decoded values, and raises the
 * matching event if anyone is subscribed. RaiseEvent catches and logs failures from this path, so
 * callers only get the side effects. The DeviceStarted and FirmwareUpdated paths also update
 * per-device state in LibraryManager.m_deviceTable.
 */
using InstrumentFunctions.Exceptions;
using InstrumentFunctions.Logging;
using System;
using System.Linq;

namespace InstrumentFunctions
{
    /// <summary>
    /// Holds no frame state between calls. Apart from the logger, the only state it touches is the
    /// subscriber list of each event and the shared LibraryManager.m_deviceTable entries, which are
    /// indexed by the device enum value.
    /// </summary>
    class EventManager
    {
        /// <summary>
        /// Captures the shared Logger.Instance when the manager is constructed. Every log line in
        /// this class goes through it, prefixed with LibraryManager.m_libraryName and the device.
        /// </summary>
        private IInstrumentLogger m_logger = Logger.Instance;

        #region Event Variables
        /// <summary>
        /// Each event below is raised only by its own Invoke method, after the frame has passed the
        /// length check and been parsed and logged. Handlers run synchronously inside RaiseEvent's
        /// try block, so an exception thrown by a subscriber is caught and logged there rather than
        /// reaching the code that fed the frame in.
        /// </summary>
        public event InstrumentInterface.GenericError DeviceGenericError;
        public event InstrumentInterface.DeviceStarted DeviceStarted;
        public event InstrumentInterface.FirmwareUpdated FirmwareUpdated;
        public event InstrumentInterface.PlateStatusChanged PlateStatusChanged;
        public event InstrumentInterface.DigitalPowerOutputError DigitalPowerOutputError;
        public event InstrumentInterface.DebugEvent DebugEvent;
        public event InstrumentInterface.MotionStarted MotionStarted;
        public event InstrumentInterface.MotionCompleted MotionCompleted;
        public event InstrumentInterface.HomeCompleted HomeCompleted;
        public event InstrumentInterface.MotorEvent MotorEvent;
        public event InstrumentInterface.TemperatureRampingStarted TemperatureRampingStarted;
        public event InstrumentInterface.TemperatureRampingCompleted TemperatureRampingCompleted;
        public event InstrumentInterface.CyclerError CyclerError;
        public event InstrumentInterface.CyclerMaintenanceInfo CyclerMaintenanceInfo;
        public event InstrumentInterface.TemperatureLogging TemperatureLogging;
        public event InstrumentInterface.LEDError LEDError;
        public event InstrumentInterface.ButtonPressed ButtonPressed;
        #endregion

        #region EventRaise
        /// <summary>
        /// Tests one bit of a byte, where bit 0 is the least significant. BitNumber must be in
        /// 0..7; anything else, including negatives, throws InvalidOperationException rather than
        /// returning false. InvokeDeviceStarted uses it to decode the options byte.
        /// </summary>
        public static bool CheckBitSet(byte b, int BitNumber)
        {
            // 8 == Bit.Count
            if (BitNumber < 8 && BitNumber > -1)
            {
                // Masks the byte with a single shifted bit. For example, b = 0x05 and BitNumber =
                // 2 gives 0x05 & 0x04 = 4, which is greater than 0, so true. BitNumber = 1 gives
                // 0x05 & 0x02 = 0, so false.
                return (((b) & (1 << (BitNumber))) > 0);
            }
            // This is reached for any BitNumber outside 0..7, because the in-range case has
            // already returned.
            throw new InvalidOperationException("IF_Lib BitNumber value " + BitNumber + " was not in valid range! (BitNumber = (min)0 - (max)7)");
        }

        /// <summary>
        /// Entry point for one received frame. IncomingEventData holds the whole frame, opcode
        /// included, and each Invoke method checks the frame's total length, not just the
        /// payload's. Exactly one Invoke method runs per frame, or none if the opcode is unknown.
        /// </summary>
        public void RaiseEvent(EventData data)
        {
            // Bytes 0 and 1 form the opcode in big-endian order. For example, bytes 0x01 and 0x23
            // give 0x0123. The decode and the log call below sit outside the try, so a frame
            // shorter than two bytes throws here and reaches the caller, unlike failures inside
            // the try.
            Opcode opc = (Opcode)((data.IncomingEventData[0] << 8) | (data.IncomingEventData[1] << 0));
            // Logs every frame at info level with the opcode's enum name before any parsing. A
            // frame that later fails its length check is therefore still visible in the log.
            m_logger.LogInfo(string.Format("{0} [{1}] Event *************{2}*************", LibraryManager.m_libraryName, data.Device, opc.ToString()));
            // Everything inside this try is contained. A wrong-length frame becomes a size error
            // log line, and any other exception, including one thrown by an event subscriber, is
            // passed to LogException. Neither is rethrown.
            try
            {
                // Each case passes the device and the full frame, opcode bytes included. That is
                // why every parser reads its payload starting at index 2.
                switch (opc)
                {
                    case Opcode.GenericError:
                        InvokeGenericError(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.DeviceStarted:
                        InvokeDeviceStarted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.FirmwareUpdated:
                        InvokeFirmwareUpdated(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.PlateStatusChanged:
                        InvokePlateStatusChanged(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.DigitalPowerOutputError:
                        InvokeDigitalPowerOutputError(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.DebugEvent:
                        InvokeDebugEvent(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.MotionStarted:
                        InvokeMotionStarted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.MotionCompleted:
                        InvokeMotionCompleted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.HomeCompleted:
                        InvokeHomeCompleted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.MotorEvent:
                        InvokeMotorEvent(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.TemperatureRampingStarted:
                        InvokeTemperatureRampingStarted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.TemperatureRampingCompleted:
                        InvokeTemperatureRampingCompleted(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.CyclerError:
                        InvokeCyclerError(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.CyclerMaintenanceInfo:
                        InvokeCyclerMaintenanceInfo(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.TemperatureLogging:
                        InvokeTemperatureLogging(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.LEDError:
                        InvokeLEDError(data.Device, data.IncomingEventData);
                        break;
                    case Opcode.ButtonPressed:
                        InvokeButtonPressed(data.Device, data.IncomingEventData);
                        break;
                    // Opcodes with no case are logged as errors and ignored, so no event fires.
                    // The X format prints the opcode's numeric value in hex.
                    default:
                        m_logger.LogError(string.Format("{0} [{1}] [<--] Event with Opcode {2:X} does not exist !!!", LibraryManager.m_libraryName, data.Device, opc));
                        break;
                }
            }
            catch (EventParseException e) when (e.IsWrongeLength)
            {
                // Handles only EventParseException instances flagged IsWrongeLength, which every
                // Invoke method throws on a length mismatch. The message names the opcode so the
                // malformed event type can be identified.
                m_logger.LogError(string.Format("{0} [{1}] {2} - Invalid expected data size for '{3}'!", LibraryManager.m_libraryName, data.Device, nameof(RaiseEvent), opc.ToString()));
            }
            catch (Exception e)
            {
                // Catches everything else: EventParseException without the flag, index errors, and
                // exceptions thrown by subscribers. After logging, the frame is dropped.
                m_logger.LogException(e);
            }
        }
        #endregion

        #region InvokeEvents

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.GenericErrorData GetGenericErrorData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Bytes 3 and 4 are a big-endian 16-bit field. They are copied into a separate array
            // so the reversal below leaves the caller's frame untouched.
            byte[] plate = new byte[] { data[3], data[4] };
            // BitConverter reads in host byte order, so on little-endian hosts the big-endian pair
            // is reversed first. For example, 0x01 0x02 becomes 0x02 0x01, which ToUInt16 reads as
            // 258. The same pattern appears in every parser that decodes multi-byte integers.
            if (BitConverter.IsLittleEndian)
            { Array.Reverse(plate); }

            InstrumentInterface.GenericErrorData eventParameters = new InstrumentInterface.GenericErrorData(device); 
            // Byte 2 is stored as the result code exactly as received.
            eventParameters.ResultCode = data[2];
            // For example, bytes 3 and 4 of 0x00 0x2A give additionalInformation1 = 42.
            // InvokeGenericError logs it in hex, as 2A.
            eventParameters.additionalInformation1 = BitConverter.ToUInt16(plate, 0);
            // Bytes 5 to 8 go to Helper.FloatConversion in wire order, without the reversal
            // applied to the integer fields. Any byte reordering is up to that helper. Every float
            // field in this class is handled the same way.
            eventParameters.additionalInformation2 = Helper.FloatConversion(new byte[] { data[5], data[6], data[7], data[8] });
            return eventParameters;
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.DeviceStartedData GetDeviceStartedData(InstrumentInterface.eDevice device, byte[] data)
        {
            // The 3-byte form carries only the options byte. BootloaderVersion is left at its
            // type's default. InvokeDeviceStarted admits only lengths 3 and 4, so every other
            // length takes the else branch, which reads index 3.
            if (data.Length.Equals(3))
            {
                return new InstrumentInterface.DeviceStartedData(device)
                {
                    OptionsBit = data[2]                    
                };
            }
            else
            {
                // The 4-byte form adds byte 3 as the bootloader version.
                return new InstrumentInterface.DeviceStartedData(device)
                {
                    OptionsBit = data[2],
                    BootloaderVersion = data[3]
                };
            }
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.FirmwareUpdatedData GetFirmwaredUpdateData(InstrumentInterface.eDevice device, byte[] data)
        {            
            // Bytes 2 and 3 form a big-endian 16-bit update result. It is reversed on
            // little-endian hosts like the other integer fields.
            byte[] updateResult = new byte[] { data[2], data[3] };
            if (BitConverter.IsLittleEndian)
            { Array.Reverse(updateResult); }

            // The 16-bit value is cast straight to the result enum. C# does not check the cast, so
            // a value with no named member is still stored and reaches subscribers as a bare
            // number.
            return new InstrumentInterface.FirmwareUpdatedData(device)
            {
                ResultCode = (InstrumentInterface.FirmwareUpdatedData.eFirmwareUpdateResult)BitConverter.ToUInt16(updateResult, 0)
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.PlateData GetPlateData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Byte 2 is the only payload byte, cast unchecked to eDetectionStatus.
            return new InstrumentInterface.PlateData(device)
            {
                plateDetectionStatus = (InstrumentInterface.eDetectionStatus)data[2]
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.DebugEventData DebugData(InstrumentInterface.eDevice device, byte[] data)
        {
            // The payload size is fixed at 70 bytes, which matches the 72-byte total that
            // InvokeDebugEvent requires (2 opcode bytes plus 70).
            byte[] debugMessage = new byte[70];

            for (int i = 0; i < 70; i++)
            {
                // Buffer.GetByte indexes by byte offset. On a byte array that equals the element
                // index, so this copies data[2] through data[71] in order. The array is copied
                // rather than shared, so subscribers get their own buffer.
                debugMessage[i] = Buffer.GetByte(data, 2 + i);
            }

            return new InstrumentInterface.DebugEventData(device)
            {
                DebugData = debugMessage
            };            
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.DeviceData GetDeviceData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Builds a payload-free event object carrying only the device. The data argument is
            // accepted but not read, so the length check in the caller is the only validation for
            // these opcodes.
            return new InstrumentInterface.DeviceData(device);
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.MotionCompletedData GetMotionCompletedData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Bytes 2 and 3 are a big-endian motor status, reversed on little-endian hosts.
            byte[] rawMotorStatus = new byte[] { data[2], data[3] };
            if (BitConverter.IsLittleEndian)
            { Array.Reverse(rawMotorStatus); }

            InstrumentInterface.MotionCompletedData eventParameters = new InstrumentInterface.MotionCompletedData(device);
            // The status is read as a signed Int16 before the enum cast. For example, 0xFF 0xFF
            // becomes -1 here, while the unsigned read in GetMotorEventData would give 65535.
            eventParameters.motorStatus = (InstrumentInterface.eMotorStatus)BitConverter.ToInt16(rawMotorStatus, 0);
            // Bytes 4 to 7 hold the final position, converted by Helper.FloatConversion. The
            // 8-byte frame length checked in InvokeMotionCompleted ends exactly at byte 7.
            eventParameters.FinalPosition = Helper.FloatConversion(new byte[] { data[4], data[5], data[6], data[7] });
            return eventParameters;
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.HomeCompletedData GetHomeCompletedData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Uses the same signed big-endian status decode as GetMotionCompletedData, at bytes 2
            // and 3.
            byte[] rawMotorStatus = new byte[] { data[2], data[3] };
            if (BitConverter.IsLittleEndian)
            { Array.Reverse(rawMotorStatus); }

            InstrumentInterface.HomeCompletedData eventParameters = new InstrumentInterface.HomeCompletedData(device);
            eventParameters.motorStatus = (InstrumentInterface.eMotorStatus)BitConverter.ToInt16(rawMotorStatus, 0);
            // The flag position comes from bytes 4 to 7.
            eventParameters.flagPosition = Helper.FloatConversion(new byte[] { data[4], data[5], data[6], data[7] });
            // The motor position comes from bytes 8 to 11, which is why InvokeHomeCompleted
            // requires exactly 12 bytes.
            eventParameters.motorPostition = Helper.FloatConversion(new byte[] { data[8], data[9], data[10], data[11] });
            return eventParameters;
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.MotorEventData GetMotorEventData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Layout: bytes 2 and 3 are a 16-bit status, and bytes 4 to 7 are a 32-bit error word,
            // both big-endian.
            byte[] rawMotorStatus = new byte[] { data[2], data[3] };
            byte[] rawMotorError = new byte[] { data[4], data[5], data[6], data[7] };
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(rawMotorStatus);
                // Reversing the four-byte array turns big-endian into host order. For example,
                // 0x00 0x00 0x01 0x00 becomes 0x00 0x01 0x00 0x00, which ToUInt32 reads as 256.
                Array.Reverse(rawMotorError);
            }

            // Unlike the motion parsers, the status here is read unsigned with ToUInt16. Both
            // values are cast unchecked to their enums.
            return new InstrumentInterface.MotorEventData(device)
            {
                motorStatus = (InstrumentInterface.eMotorStatus)BitConverter.ToUInt16(rawMotorStatus, 0),
                motorError = (InstrumentInterface.eMotorError)BitConverter.ToUInt32(rawMotorError, 0)
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.TemperatureRampingCompletedData GetTemperatureRampingCompletedData(InstrumentInterface.eDevice device, byte[] data)
        {

            // Layout: byte 2 is a status byte, followed by six 4-byte floats at offsets 3, 7, 11,
            // 15, 19 and 23. The last ends at byte 26, giving the 27-byte frame (2 + 25) that the
            // caller checks.
            InstrumentInterface.TemperatureRampingCompletedData eventParameters = new InstrumentInterface.TemperatureRampingCompletedData(device);
            // The single status byte is cast unchecked to CyclerStatusBit.
            eventParameters.Status = (InstrumentInterface.CyclerStatusData.CyclerStatusBit)data[2];
            // The zone values go L0, L1, L2 and then R0, R1, R2, each four bytes wide with no gap
            // between them.
            eventParameters.FinalTemperatureForZoneL0 = Helper.FloatConversion(new byte[] { data[3], data[4], data[5], data[6] });
            eventParameters.FinalTemperatureForZoneL1 = Helper.FloatConversion(new byte[] { data[7], data[8], data[9], data[10] });
            eventParameters.FinalTemperatureForZoneL2 = Helper.FloatConversion(new byte[] { data[11], data[12], data[13], data[14] });
            eventParameters.FinalTemperatureForZoneR0 = Helper.FloatConversion(new byte[] { data[15], data[16], data[17], data[18] });
            eventParameters.FinalTemperatureForZoneR1 = Helper.FloatConversion(new byte[] { data[19], data[20], data[21], data[22] });
            eventParameters.FinalTemperatureForZoneR2 = Helper.FloatConversion(new byte[] { data[23], data[24], data[25], data[26] });
            return eventParameters;
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.CyclerErrorData GetCyclerErrorData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Bytes 2 to 5 form a 32-bit big-endian error word. It is reversed on little-endian
            // hosts before ToUInt32 and then cast unchecked to eCyclerError.
            byte[] rawCyclerError = new byte[] { data[2], data[3], data[4], data[5] };
            if (BitConverter.IsLittleEndian)
            { Array.Reverse(rawCyclerError); }

            return new InstrumentInterface.CyclerErrorData(device)
            {
                ErrorBit = (InstrumentInterface.eCyclerError)BitConverter.ToUInt32(rawCyclerError, 0)
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.CyclerMaintenanceInfoData GetCyclerMaintenanceInfoData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Byte 2 is the process ID. After it come 39 big-endian 16-bit values in hundredths of
            // a degree: three nominal calibration temperatures (LOW, MEDIUM, HIGH) at 3..8, then
            // sensors 1 to 12 for LOW at 9..32, for MEDIUM at 33..56 and for HIGH at 57..80. That
            // makes 3 + 78 = 81 bytes, the length InvokeCyclerMaintenanceInfo requires.
            byte[] rawTemperatureLOW = new byte[] { data[3], data[4] }; //0.01ºC
            byte[] rawTemperatureMEDIUM = new byte[] { data[5], data[6] }; //0.01ºC
            byte[] rawTemperatureHIGH = new byte[] { data[7], data[8] }; //0.01ºC
            byte[] rawTemperatureSensor1LOW = new byte[] { data[9], data[10] }; //0.01ºC
            byte[] rawTemperatureSensor2LOW = new byte[] { data[11], data[12] }; //0.01ºC
            byte[] rawTemperatureSensor3LOW = new byte[] { data[13], data[14] }; //0.01ºC
            byte[] rawTemperatureSensor4LOW = new byte[] { data[15], data[16] }; //0.01ºC
            byte[] rawTemperatureSensor5LOW = new byte[] { data[17], data[18] }; //0.01ºC
            byte[] rawTemperatureSensor6LOW = new byte[] { data[19], data[20] }; //0.01ºC
            byte[] rawTemperatureSensor7LOW = new byte[] { data[21], data[22] }; //0.01ºC
            byte[] rawTemperatureSensor8LOW = new byte[] { data[23], data[24] }; //0.01ºC
            byte[] rawTemperatureSensor9LOW = new byte[] { data[25], data[26] }; //0.01ºC
            byte[] rawTemperatureSensor10LOW = new byte[] { data[27], data[28] }; //0.01ºC
            byte[] rawTemperatureSensor11LOW = new byte[] { data[29], data[30] }; //0.01ºC
            byte[] rawTemperatureSensor12LOW = new byte[] { data[31], data[32] }; //0.01ºC
            byte[] rawTemperatureSensor1MEDIUM = new byte[] { data[33], data[34] }; //0.01ºC
            byte[] rawTemperatureSensor2MEDIUM = new byte[] { data[35], data[36] }; //0.01ºC
            byte[] rawTemperatureSensor3MEDIUM = new byte[] { data[37], data[38] }; //0.01ºC
            byte[] rawTemperatureSensor4MEDIUM = new byte[] { data[39], data[40] }; //0.01ºC
            byte[] rawTemperatureSensor5MEDIUM = new byte[] { data[41], data[42] }; //0.01ºC
            byte[] rawTemperatureSensor6MEDIUM = new byte[] { data[43], data[44] }; //0.01ºC
            byte[] rawTemperatureSensor7MEDIUM = new byte[] { data[45], data[46] }; //0.01ºC
            byte[] rawTemperatureSensor8MEDIUM = new byte[] { data[47], data[48] }; //0.01ºC
            byte[] rawTemperatureSensor9MEDIUM = new byte[] { data[49], data[50] }; //0.01ºC
            byte[] rawTemperatureSensor10MEDIUM = new byte[] { data[51], data[52] }; //0.01ºC
            byte[] rawTemperatureSensor11MEDIUM = new byte[] { data[53], data[54] }; //0.01ºC
            byte[] rawTemperatureSensor12MEDIUM = new byte[] { data[55], data[56] }; //0.01ºC
            byte[] rawTemperatureSensor1HIGH = new byte[] { data[57], data[58] }; //0.01ºC
            byte[] rawTemperatureSensor2HIGH = new byte[] { data[59], data[60] }; //0.01ºC
            byte[] rawTemperatureSensor3HIGH = new byte[] { data[61], data[62] }; //0.01ºC
            byte[] rawTemperatureSensor4HIGH = new byte[] { data[63], data[64] }; //0.01ºC
            byte[] rawTemperatureSensor5HIGH = new byte[] { data[65], data[66] }; //0.01ºC
            byte[] rawTemperatureSensor6HIGH = new byte[] { data[67], data[68] }; //0.01ºC
            byte[] rawTemperatureSensor7HIGH = new byte[] { data[69], data[70] }; //0.01ºC
            byte[] rawTemperatureSensor8HIGH = new byte[] { data[71], data[72] }; //0.01ºC
            byte[] rawTemperatureSensor9HIGH = new byte[] { data[73], data[74] }; //0.01ºC
            byte[] rawTemperatureSensor10HIGH = new byte[] { data[75], data[76] }; //0.01ºC
            byte[] rawTemperatureSensor11HIGH = new byte[] { data[77], data[78] }; //0.01ºC
            byte[] rawTemperatureSensor12HIGH = new byte[] { data[79], data[80] }; //0.01ºC

            // Every pair built above must be reversed here before it is read. Adding a field
            // without reversing it would read the value byte-swapped on little-endian hosts.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(rawTemperatureLOW);
                Array.Reverse(rawTemperatureMEDIUM);
                Array.Reverse(rawTemperatureHIGH);
                Array.Reverse(rawTemperatureSensor1LOW);
                Array.Reverse(rawTemperatureSensor2LOW);
                Array.Reverse(rawTemperatureSensor3LOW);
                Array.Reverse(rawTemperatureSensor4LOW);
                Array.Reverse(rawTemperatureSensor5LOW);
                Array.Reverse(rawTemperatureSensor6LOW);
                Array.Reverse(rawTemperatureSensor7LOW);
                Array.Reverse(rawTemperatureSensor8LOW);
                Array.Reverse(rawTemperatureSensor9LOW);
                Array.Reverse(rawTemperatureSensor10LOW);
                Array.Reverse(rawTemperatureSensor11LOW);
                Array.Reverse(rawTemperatureSensor12LOW);
                Array.Reverse(rawTemperatureSensor1MEDIUM);
                Array.Reverse(rawTemperatureSensor2MEDIUM);
                Array.Reverse(rawTemperatureSensor3MEDIUM);
                Array.Reverse(rawTemperatureSensor4MEDIUM);
                Array.Reverse(rawTemperatureSensor5MEDIUM);
                Array.Reverse(rawTemperatureSensor6MEDIUM);
                Array.Reverse(rawTemperatureSensor7MEDIUM);
                Array.Reverse(rawTemperatureSensor8MEDIUM);
                Array.Reverse(rawTemperatureSensor9MEDIUM);
                Array.Reverse(rawTemperatureSensor10MEDIUM);
                Array.Reverse(rawTemperatureSensor11MEDIUM);
                Array.Reverse(rawTemperatureSensor12MEDIUM);
                Array.Reverse(rawTemperatureSensor1HIGH);
                Array.Reverse(rawTemperatureSensor2HIGH);
                Array.Reverse(rawTemperatureSensor3HIGH);
                Array.Reverse(rawTemperatureSensor4HIGH);
                Array.Reverse(rawTemperatureSensor5HIGH);
                Array.Reverse(rawTemperatureSensor6HIGH);
                Array.Reverse(rawTemperatureSensor7HIGH);
                Array.Reverse(rawTemperatureSensor8HIGH);
                Array.Reverse(rawTemperatureSensor9HIGH);
                Array.Reverse(rawTemperatureSensor10HIGH);
                Array.Reverse(rawTemperatureSensor11HIGH);
                Array.Reverse(rawTemperatureSensor12HIGH);
            }

            // Each unsigned value is stored in a float before scaling, so the later division by
            // 100 keeps the fraction. For example, bytes 0x09 0x29 give 2345, which becomes 23.45.
            // With integer division the result would be 23. Values range from 0 to 655.35; there
            // is no sign, so temperatures below zero cannot be represented.
            float NominalCalibrationTemperatureLOW = BitConverter.ToUInt16(rawTemperatureLOW, 0);
            float NominalCalibrationTemperatureMEDIUM = BitConverter.ToUInt16(rawTemperatureMEDIUM, 0);
            float NominalCalibrationTemperatureHIGH = BitConverter.ToUInt16(rawTemperatureHIGH, 0);
            float rawtemperatureSensor1ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor1LOW, 0);
            float rawtemperatureSensor2ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor2LOW, 0);
            float rawtemperatureSensor3ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor3LOW, 0);
            float rawtemperatureSensor4ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor4LOW, 0);
            float rawtemperatureSensor5ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor5LOW, 0);
            float rawtemperatureSensor6ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor6LOW, 0);
            float rawtemperatureSensor7ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor7LOW, 0);
            float rawtemperatureSensor8ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor8LOW, 0);
            float rawtemperatureSensor9ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor9LOW, 0);
            float rawtemperatureSensor10ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor10LOW, 0);
            float rawtemperatureSensor11ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor11LOW, 0);
            float rawtemperatureSensor12ProcessValueLOW = BitConverter.ToUInt16(rawTemperatureSensor12LOW, 0);
            float rawtemperatureSensor1ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor1MEDIUM, 0);
            float rawtemperatureSensor2ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor2MEDIUM, 0);
            float rawtemperatureSensor3ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor3MEDIUM, 0);
            float rawtemperatureSensor4ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor4MEDIUM, 0);
            float rawtemperatureSensor5ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor5MEDIUM, 0);
            float rawtemperatureSensor6ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor6MEDIUM, 0);
            float rawtemperatureSensor7ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor7MEDIUM, 0);
            float rawtemperatureSensor8ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor8MEDIUM, 0);
            float rawtemperatureSensor9ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor9MEDIUM, 0);
            float rawtemperatureSensor10ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor10MEDIUM, 0);
            float rawtemperatureSensor11ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor11MEDIUM, 0);
            float rawtemperatureSensor12ProcessValueMEDIUM = BitConverter.ToUInt16(rawTemperatureSensor12MEDIUM, 0);
            float rawtemperatureSensor1ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor1HIGH, 0);
            float rawtemperatureSensor2ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor2HIGH, 0);
            float rawtemperatureSensor3ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor3HIGH, 0);
            float rawtemperatureSensor4ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor4HIGH, 0);
            float rawtemperatureSensor5ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor5HIGH, 0);
            float rawtemperatureSensor6ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor6HIGH, 0);
            float rawtemperatureSensor7ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor7HIGH, 0);
            float rawtemperatureSensor8ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor8HIGH, 0);
            float rawtemperatureSensor9ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor9HIGH, 0);
            float rawtemperatureSensor10ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor10HIGH, 0);
            float rawtemperatureSensor11ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor11HIGH, 0);
            float rawtemperatureSensor12ProcessValueHIGH = BitConverter.ToUInt16(rawTemperatureSensor12HIGH, 0);

            // Byte 2 is cast unchecked to the process ID enum. Every temperature field is its raw
            // hundredths value divided by 100.
            return new InstrumentInterface.CyclerMaintenanceInfoData(device)
            {
                processID = (InstrumentInterface.CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID)data[2],
                nominalCalibrationTemperatureLOW = NominalCalibrationTemperatureLOW / 100,
                nominalCalibrationTemperatureMEDIUM = NominalCalibrationTemperatureMEDIUM / 100,
                nominalCalibrationTemperatureHIGH = NominalCalibrationTemperatureHIGH / 100,
                temperatureSensor1MaintenanceProcessValueLOW = rawtemperatureSensor1ProcessValueLOW / 100,
                temperatureSensor2MaintenanceProcessValueLOW = rawtemperatureSensor2ProcessValueLOW / 100,
                temperatureSensor3MaintenanceProcessValueLOW = rawtemperatureSensor3ProcessValueLOW / 100,
                temperatureSensor4MaintenanceProcessValueLOW = rawtemperatureSensor4ProcessValueLOW / 100,
                temperatureSensor5MaintenanceProcessValueLOW = rawtemperatureSensor5ProcessValueLOW / 100,
                temperatureSensor6MaintenanceProcessValueLOW = rawtemperatureSensor6ProcessValueLOW / 100,
                temperatureSensor7MaintenanceProcessValueLOW = rawtemperatureSensor7ProcessValueLOW / 100,
                temperatureSensor8MaintenanceProcessValueLOW = rawtemperatureSensor8ProcessValueLOW / 100,
                temperatureSensor9MaintenanceProcessValueLOW = rawtemperatureSensor9ProcessValueLOW / 100,
                temperatureSensor10MaintenanceProcessValueLOW = rawtemperatureSensor10ProcessValueLOW / 100,
                temperatureSensor11MaintenanceProcessValueLOW = rawtemperatureSensor11ProcessValueLOW / 100,
                temperatureSensor12MaintenanceProcessValueLOW = rawtemperatureSensor12ProcessValueLOW / 100,
                temperatureSensor1MaintenanceProcessValueMEDIUM = rawtemperatureSensor1ProcessValueMEDIUM / 100,
                temperatureSensor2MaintenanceProcessValueMEDIUM = rawtemperatureSensor2ProcessValueMEDIUM / 100,
                temperatureSensor3MaintenanceProcessValueMEDIUM = rawtemperatureSensor3ProcessValueMEDIUM / 100,
                temperatureSensor4MaintenanceProcessValueMEDIUM = rawtemperatureSensor4ProcessValueMEDIUM / 100,
                temperatureSensor5MaintenanceProcessValueMEDIUM = rawtemperatureSensor5ProcessValueMEDIUM / 100,
                temperatureSensor6MaintenanceProcessValueMEDIUM = rawtemperatureSensor6ProcessValueMEDIUM / 100,
                temperatureSensor7MaintenanceProcessValueMEDIUM = rawtemperatureSensor7ProcessValueMEDIUM / 100,
                temperatureSensor8MaintenanceProcessValueMEDIUM = rawtemperatureSensor8ProcessValueMEDIUM / 100,
                temperatureSensor9MaintenanceProcessValueMEDIUM = rawtemperatureSensor9ProcessValueMEDIUM / 100,
                temperatureSensor10MaintenanceProcessValueMEDIUM = rawtemperatureSensor10ProcessValueMEDIUM / 100,
                temperatureSensor11MaintenanceProcessValueMEDIUM = rawtemperatureSensor11ProcessValueMEDIUM / 100,
                temperatureSensor12MaintenanceProcessValueMEDIUM = rawtemperatureSensor12ProcessValueMEDIUM / 100,
                temperatureSensor1MaintenanceProcessValueHIGH = rawtemperatureSensor1ProcessValueHIGH / 100,
                temperatureSensor2MaintenanceProcessValueHIGH = rawtemperatureSensor2ProcessValueHIGH / 100,
                temperatureSensor3MaintenanceProcessValueHIGH = rawtemperatureSensor3ProcessValueHIGH / 100,
                temperatureSensor4MaintenanceProcessValueHIGH = rawtemperatureSensor4ProcessValueHIGH / 100,
                temperatureSensor5MaintenanceProcessValueHIGH = rawtemperatureSensor5ProcessValueHIGH / 100,
                temperatureSensor6MaintenanceProcessValueHIGH = rawtemperatureSensor6ProcessValueHIGH / 100,
                temperatureSensor7MaintenanceProcessValueHIGH = rawtemperatureSensor7ProcessValueHIGH / 100,
                temperatureSensor8MaintenanceProcessValueHIGH = rawtemperatureSensor8ProcessValueHIGH / 100,
                temperatureSensor9MaintenanceProcessValueHIGH = rawtemperatureSensor9ProcessValueHIGH / 100,
                temperatureSensor10MaintenanceProcessValueHIGH = rawtemperatureSensor10ProcessValueHIGH / 100,
                temperatureSensor11MaintenanceProcessValueHIGH = rawtemperatureSensor11ProcessValueHIGH / 100,
                temperatureSensor12MaintenanceProcessValueHIGH = rawtemperatureSensor12ProcessValueHIGH / 100
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.TemperatureLoggingData GetTemperatureLoggingData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Layout: bytes 2 to 5 are a 32-bit big-endian minute count, and byte 6 is a
            // single-byte counter. Bytes 7 to 22 hold eight big-endian 16-bit temperatures in
            // hundredths of a degree (L0, L1, L2, R0, R1, R2, ambient, heatsink), giving 23 bytes
            // in total.
            byte[] rawdutyMinutes = new byte[] { data[2], data[3], data[4], data[5] }; //min
            byte[] rawtemperatureL0 = new byte[] { data[7], data[8] }; //0.01ºC
            byte[] rawtemperatureL1 = new byte[] { data[9], data[10] }; //0.01ºC
            byte[] rawtemperatureL2 = new byte[] { data[11], data[12] }; //0.01ºC
            byte[] rawtemperatureR0 = new byte[] { data[13], data[14] }; //0.01ºC
            byte[] rawtemperatureR1 = new byte[] { data[15], data[16] }; //0.01ºC
            byte[] rawtemperatureR2 = new byte[] { data[17], data[18] }; //0.01ºC
            byte[] rawtemperatureAmbient = new byte[] { data[19], data[20] }; //0.01ºC
            byte[] rawtemperatureHeatsink = new byte[] { data[21], data[22] }; //0.01ºC

            // The minute count and all eight temperature pairs must be reversed together on
            // little-endian hosts. Byte 6 is a single byte and needs no reversal.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(rawdutyMinutes);
                Array.Reverse(rawtemperatureL0);
                Array.Reverse(rawtemperatureL1);
                Array.Reverse(rawtemperatureL2);
                Array.Reverse(rawtemperatureR0);
                Array.Reverse(rawtemperatureR1);
                Array.Reverse(rawtemperatureR2);
                Array.Reverse(rawtemperatureAmbient);
                Array.Reverse(rawtemperatureHeatsink);
            }

            // As in the maintenance parser, values pass through float so that dividing by 100
            // keeps two decimals. For example, 0x1F 0x40 gives 8000, which becomes 80.00.
            float temperatureL0 = BitConverter.ToUInt16(rawtemperatureL0, 0);
            float temperatureL1 = BitConverter.ToUInt16(rawtemperatureL1, 0);
            float temperatureL2 = BitConverter.ToUInt16(rawtemperatureL2, 0);
            float temperatureR0 = BitConverter.ToUInt16(rawtemperatureR0, 0);
            float temperatureR1 = BitConverter.ToUInt16(rawtemperatureR1, 0);
            float temperatureR2 = BitConverter.ToUInt16(rawtemperatureR2, 0);
            float temperatureAmbient = BitConverter.ToUInt16(rawtemperatureAmbient, 0);
            float temperatureHeatsink = BitConverter.ToUInt16(rawtemperatureHeatsink, 0);

            // The minute count is kept as an unsigned integer with no scaling. For example, 0x00
            // 0x00 0x01 0x2C gives 300.
            return new InstrumentInterface.TemperatureLoggingData(device)
            {
                dutyMinutes = BitConverter.ToUInt32(rawdutyMinutes, 0),
                dutyCounter = data[6],
                temperatureL0 = temperatureL0 / 100,
                temperatureL1 = temperatureL1 / 100,
                temperatureL2 = temperatureL2 / 100,
                temperatureR0 = temperatureR0 / 100,
                temperatureR1 = temperatureR1 / 100,
                temperatureR2 = temperatureR2 / 100,
                temperatureAmbient = temperatureAmbient / 100,
                temperatureHeatsink = temperatureHeatsink / 100
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.LEDErrorData GetLEDErrorData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Layout: bytes 2 and 3 hold a 16-bit status and bytes 4 and 5 a 16-bit error code,
            // both big-endian. The 6-byte frame checked in InvokeLEDError ends at byte 5.
            byte[] rawStatusCode = new byte[] { data[2], data[3] };
            byte[] rawErrorCode = new byte[] { data[4], data[5] };
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(rawStatusCode);
                Array.Reverse(rawErrorCode);
            }

            return new InstrumentInterface.LEDErrorData(device)
            {
                LEDStatus = (InstrumentInterface.LEDErrorData.eLEDStatus)BitConverter.ToUInt16(rawStatusCode, 0),
                ErrorCode = (InstrumentInterface.eLEDErrorCode)BitConverter.ToUInt16(rawErrorCode, 0)
            };
        }

        /// <summary>
        /// Convert Event Data in Function parameters
        /// </summary>
        /// <param name="data">Incoming Data</param>
        /// <returns>Function parameters</returns>
        static InstrumentInterface.ButtonPressedData GetButtonPressedData(InstrumentInterface.eDevice device, byte[] data)
        {
            // Byte 2 is the button identifier, cast unchecked to eButtonID.
            return new InstrumentInterface.ButtonPressedData(device)
            {
                buttonID = (InstrumentInterface.ButtonPressedData.eButtonID)data[2]
            };
        }

        /// <summary>
        /// Requires exactly 9 bytes: 2 opcode bytes, 1 result code, 2 bytes of additional
        /// information and 4 float bytes. The decoded fields are logged at error level before
        /// subscribers are notified.
        /// </summary>
        void InvokeGenericError(InstrumentInterface.eDevice device, byte[] data)
        {
            // The length check comes before parsing, so a short frame produces the size error
            // message in RaiseEvent rather than an index exception.
            if (data.Length != 9)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }

            InstrumentInterface.GenericErrorData eventParameters = GetGenericErrorData(device, data);

            // Two format strings differ here. The 16-bit additional information is logged in hex,
            // while the float is logged in its default text form.
            m_logger.LogError(string.Format("{0} [{1}] [<--] Additional information = {2:X}", LibraryManager.m_libraryName, device, eventParameters.additionalInformation1));
            m_logger.LogError(string.Format("{0} [{1}] [<--] Additional information = {2}", LibraryManager.m_libraryName, device, eventParameters.additionalInformation2));
            m_logger.LogError(string.Format("{0} [{1}] [<--] Result Code = {2}", LibraryManager.m_libraryName, device, eventParameters.ResultCode));

            // Subscribers are notified only after logging, so the log is written even if a handler
            // throws.
            if (DeviceGenericError != null) { DeviceGenericError(eventParameters); }
        }

        /// <summary>
        /// Accepts two frame sizes, 3 or 4 bytes, and takes different paths for them. Only the
        /// 4-byte path decodes the option flags, updates the device table and signals the started
        /// wait handle. Both paths reset that handle at the end.
        /// </summary>
        void InvokeDeviceStarted(InstrumentInterface.eDevice device, byte[] data)
        {
            // Every length other than 3 or 4 is rejected before either branch runs.
            if (!data.Length.Equals(4) && !data.Length.Equals(3))
            {
                throw new EventParseException() { IsWrongeLength = true };
            }

            // The 3-byte path logs the options byte as a raw number and raises DeviceStarted. It
            // leaves the bootloader flag and the wait handle's Set untouched.
            if (data.Length.Equals(3))
            {
                // The first three bytes are copied into a new array, and the parser receives the
                // copy rather than the frame itself.
                byte[] dataCopy = new byte[3];

                for(int i = 0; i < 3; i++)
                    dataCopy[i] = data[i];

                InstrumentInterface.DeviceStartedData eventParameters = GetDeviceStartedData(device, dataCopy);

                // The options byte is logged under the label Result Code, as a plain number
                // without bit decoding.
                m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}", LibraryManager.m_libraryName, device, eventParameters.OptionsBit));

                // DeviceStarted fires here with BootloaderVersion left at its default, because the
                // 3-byte frame has no fourth byte.
                if (DeviceStarted != null) { DeviceStarted(eventParameters); }
            }
            else
            {
                // In the 4-byte path, byte 2 is the options byte and byte 3 is the bootloader
                // version.
                InstrumentInterface.DeviceStartedData eventParameters = GetDeviceStartedData(device, data);

                // Bits 0, 1 and 2 of the options byte are tested on their own; bit 3 is not
                // examined here. For example, an options byte of 0x35 has bits 0 and 2 set, so the
                // first and third messages are logged.
                if (CheckBitSet(eventParameters.OptionsBit, 0))
                {
                    m_logger.LogInfo(string.Format("{0} [{1}] [<--] Options Bit = NEED_NEW_FIRMWARE", LibraryManager.m_libraryName, device));
                }
                if (CheckBitSet(eventParameters.OptionsBit, 1))
                {
                    m_logger.LogInfo(string.Format("{0} [{1}] [<--] Options Bit = HARWARE_VERSION_INCOMPATIBLE", LibraryManager.m_libraryName, device));
                }
                if (CheckBitSet(eventParameters.OptionsBit, 2))
                {
                    // Bit 2 chooses between the bootloader and firmware log lines, and only the
                    // bootloader case touches device state.
                    m_logger.LogInfo(string.Format("{0} [{1}] [<--] Options Bit = EVENT_WAS_SENT_BY_BOOTLOADER", LibraryManager.m_libraryName, device));
                    // Records on the device's table entry that this start came from the
                    // bootloader. Nothing in this class sets it back to false.
                    LibraryManager.m_deviceTable[(int)device].m_comingFromBootloader = true;
                }
                else
                {
                    m_logger.LogInfo(string.Format("{0} [{1}] [<--] Options Bit = EVENT_WAS_SENT_BY_FIRMWARE", LibraryManager.m_libraryName, device));
                }
                // The upper four bits of the options byte hold the hardware version. For example,
                // 0x35 shifted right by 4 gives 3.
                byte HardwareVersion = (byte)(eventParameters.OptionsBit >> 4);
                m_logger.LogInfo(string.Format("{0} [{1}] [<--] Hardware Version = {2}", LibraryManager.m_libraryName, device, HardwareVersion));
                m_logger.LogInfo(string.Format("{0} [{1}] [<--] Bootloader Version = {2}", LibraryManager.m_libraryName, device, eventParameters.BootloaderVersion));

                // Signals the device's started wait handle before subscribers run, so code waiting
                // on that handle can continue. It is indexed by the device's enum value, which
                // must be a valid index into m_deviceTable.
                LibraryManager.m_deviceTable[(int)device].m_WaitForDeviceStartedEvent.Set();

                if (DeviceStarted != null) { DeviceStarted(eventParameters); }
            }
            // This line runs after both paths, so the wait handle is left unsignalled once the
            // event has been handled. That includes the 3-byte path, which never set it.
            LibraryManager.m_deviceTable[(int)device].m_WaitForDeviceStartedEvent.Reset();
        }

        /// <summary>
        /// Requires exactly 4 bytes: the opcode plus a 16-bit big-endian update result.
        /// </summary>
        void InvokeFirmwareUpdated(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 4)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            // The result is logged through the enum's ToString. An unnamed value therefore appears
            // as its number.
            InstrumentInterface.FirmwareUpdatedData eventParameters = GetFirmwaredUpdateData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}", LibraryManager.m_libraryName, device, eventParameters.ResultCode));

            if (FirmwareUpdated != null) { FirmwareUpdated(eventParameters); }
            // After subscribers have run, the device's started wait handle is reset, so a later
            // wait needs a fresh DeviceStarted signal.
            LibraryManager.m_deviceTable[(int)device].m_WaitForDeviceStartedEvent.Reset();
        }

        /// <summary>
        /// Requires exactly 3 bytes: the opcode and a single detection status byte.
        /// </summary>
        void InvokePlateStatusChanged(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 3)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.PlateData eventParameters = GetPlateData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Plate Detection Status = {2}", LibraryManager.m_libraryName, device, eventParameters.plateDetectionStatus));

            if (PlateStatusChanged != null) { PlateStatusChanged(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 2 bytes, the opcode alone. No payload is parsed or logged, and
        /// subscribers receive only the device.
        /// </summary>
        void InvokeDigitalPowerOutputError(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 2)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.DeviceData eventParameters = GetDeviceData(device, data);

            if (DigitalPowerOutputError != null) { DigitalPowerOutputError(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 72 bytes: the opcode and a 70-byte debug blob.
        /// </summary>
        void InvokeDebugEvent(InstrumentInterface.eDevice device, byte[] data)
        {
            // The 70 here must match the fixed count in DebugData. A mismatch would either reject
            // valid frames or read past the copied range.
            if (data.Length != (70 + 2))
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.DebugEventData eventParameters = DebugData(device, data);

            // Logs at verbose level only. BitConverter.ToString renders the 70 bytes as
            // dash-separated hex pairs, for example 0A-FF-00.
            m_logger.LogVerbose(string.Format("{0} [{1}] [<--] Debug Information = {2}", LibraryManager.m_libraryName, device, BitConverter.ToString(eventParameters.DebugData)));

            if (DebugEvent != null) { DebugEvent(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 2 bytes, the opcode alone, and raises MotionStarted carrying only the
        /// device.
        /// </summary>
        void InvokeMotionStarted(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 2)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.DeviceData eventParameters = GetDeviceData(device, data);

            if (MotionStarted != null) { MotionStarted(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 8 bytes: the opcode, a 16-bit status and a 4-byte final position.
        /// </summary>
        void InvokeMotionCompleted(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 8)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            // The status is logged through the enum's ToString, so a value with no named member
            // shows as its number.
            InstrumentInterface.MotionCompletedData eventParameters = GetMotionCompletedData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Status: {2}", LibraryManager.m_libraryName, device, eventParameters.motorStatus));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final Position = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalPosition));

            if (MotionCompleted != null) { MotionCompleted(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 12 bytes: the opcode, a 16-bit status and two 4-byte positions.
        /// </summary>
        void InvokeHomeCompleted(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 12)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.HomeCompletedData eventParameters = GetHomeCompletedData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Status = {2}", LibraryManager.m_libraryName, device, eventParameters.motorStatus));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Flag Position = {2}", LibraryManager.m_libraryName, device, eventParameters.flagPosition));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Motor Position = {2}", LibraryManager.m_libraryName, device, eventParameters.motorPostition));

            if (HomeCompleted != null) { HomeCompleted(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 8 bytes: the opcode, a 16-bit status and a 32-bit error word. Both
        /// decoded values are logged at error level.
        /// </summary>
        void InvokeMotorEvent(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 8)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.MotorEventData eventParameters = GetMotorEventData(device, data);

            // The status and error are logged through enum ToString, so values outside the named
            // members print as plain numbers.
            m_logger.LogError(string.Format("{0} [{1}] [<--] Motor Status: {2}", LibraryManager.m_libraryName, device, eventParameters.motorStatus));
            m_logger.LogError(string.Format("{0} [{1}] [<--] Motor error = {2}", LibraryManager.m_libraryName, device, eventParameters.motorError));

            if (MotorEvent != null) { MotorEvent(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 2 bytes, the opcode alone, and raises TemperatureRampingStarted
        /// carrying only the device.
        /// </summary>
        void InvokeTemperatureRampingStarted(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 2)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.DeviceData eventParameters = GetDeviceData(device, data);

            if (TemperatureRampingStarted != null) { TemperatureRampingStarted(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 27 bytes: the opcode, a status byte and six 4-byte zone temperatures.
        /// </summary>
        void InvokeTemperatureRampingCompleted(InstrumentInterface.eDevice device, byte[] data)
        {
            // Written as 2 + 25: two opcode bytes, then 1 status byte plus 6 × 4 float bytes.
            if (data.Length != 2 + 25)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.TemperatureRampingCompletedData eventParameters = GetTemperatureRampingCompletedData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Status = {2}", LibraryManager.m_libraryName, device, eventParameters.Status));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone L0 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneL0));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone L1 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneL1));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone L2 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneL2));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone R0 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneR0));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone R1 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneR1));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Final temperature for Zone R2 = {2}", LibraryManager.m_libraryName, device, eventParameters.FinalTemperatureForZoneR2));

            if (TemperatureRampingCompleted != null) { TemperatureRampingCompleted(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 6 bytes: the opcode and a 32-bit error word. The decoded error is
        /// logged at error level under the label Status.
        /// </summary>
        void InvokeCyclerError(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 2 + 4)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.CyclerErrorData eventParameters = GetCyclerErrorData(device, data);

            m_logger.LogError(string.Format("{0} [{1}] [<--] Status = {2}", LibraryManager.m_libraryName, device, eventParameters.ErrorBit));

            if (CyclerError != null) { CyclerError(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 81 bytes. The process ID and three nominal temperatures are each logged
        /// on their own line, and the 36 sensor values are grouped into three lines by level.
        /// </summary>
        void InvokeCyclerMaintenanceInfo(InstrumentInterface.eDevice device, byte[] data)
        {
            // 81 comes from 2 opcode bytes, 1 process ID byte and 39 × 2 temperature bytes. It has
            // to change together with the offsets in GetCyclerMaintenanceInfoData.
            if (data.Length != 81)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.CyclerMaintenanceInfoData eventParameters = GetCyclerMaintenanceInfoData(device, data);
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] ProcessID = {2}", LibraryManager.m_libraryName, device, eventParameters.processID));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] NominalCalibrationTemperatureLOW = {2}", LibraryManager.m_libraryName, device, eventParameters.nominalCalibrationTemperatureLOW));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] NominalCalibrationTemperatureMEDIUM = {2}", LibraryManager.m_libraryName, device, eventParameters.nominalCalibrationTemperatureMEDIUM));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] NominalCalibrationTemperatureHIGH = {2}", LibraryManager.m_libraryName, device, eventParameters.nominalCalibrationTemperatureHIGH));
            // Builds a single line per level by joining the prefix with twelve formatted values.
            // Every value but the last is followed by a comma, for example ending in 23.45°C,
            // 23.5°C.
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] TempSensors 1-12 ProcessValue LOW: ", LibraryManager.m_libraryName, device)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor1MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor2MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor3MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor4MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor5MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor6MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor7MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor8MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor9MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor10MaintenanceProcessValueLOW)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor11MaintenanceProcessValueLOW)
                + string.Format("{0}°C", eventParameters.temperatureSensor12MaintenanceProcessValueLOW));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] TempSensors 1-12 ProcessValue MEDIUM: ", LibraryManager.m_libraryName, device)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor1MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor2MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor3MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor4MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor5MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor6MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor7MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor8MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor9MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor10MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor11MaintenanceProcessValueMEDIUM)
                + string.Format("{0}°C", eventParameters.temperatureSensor12MaintenanceProcessValueMEDIUM));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] TempSensors 1-12 ProcessValue HIGH: ", LibraryManager.m_libraryName, device)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor1MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor2MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor3MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor4MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor5MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor6MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor7MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor8MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor9MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor10MaintenanceProcessValueHIGH)
                + string.Format("{0}°C, ", eventParameters.temperatureSensor11MaintenanceProcessValueHIGH)
                + string.Format("{0}°C", eventParameters.temperatureSensor12MaintenanceProcessValueHIGH));

            if (CyclerMaintenanceInfo != null) { CyclerMaintenanceInfo(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 23 bytes: the opcode, a 4-byte minute count, a 1-byte counter and eight
        /// 2-byte temperatures. Each decoded field is logged on its own line.
        /// </summary>
        void InvokeTemperatureLogging(InstrumentInterface.eDevice device, byte[] data)
        {
            // Written as 2 + 21: two opcode bytes, then 4 + 1 + 8 × 2 payload bytes.
            if (data.Length != 2 + 21)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.TemperatureLoggingData eventParameters = GetTemperatureLoggingData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Duty minutes = {2}", LibraryManager.m_libraryName, device, eventParameters.dutyMinutes));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Duty counter = {2}", LibraryManager.m_libraryName, device, eventParameters.dutyCounter));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature L0 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureL0));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature L1 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureL1));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature L2 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureL2));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature R0 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureR0));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature R1 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureR1));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature R2 = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureR2));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature Ambient = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureAmbient));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature Heatsink = {2}", LibraryManager.m_libraryName, device, eventParameters.temperatureHeatsink));

            if (TemperatureLogging != null) { TemperatureLogging(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 6 bytes: the opcode and two 16-bit big-endian codes. Both are logged at
        /// error level before LEDError is raised.
        /// </summary>
        void InvokeLEDError(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 2 + 4)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.LEDErrorData eventParameters = GetLEDErrorData(device, data);

            m_logger.LogError(string.Format("{0} [{1}] [<--] Status Code = {2}", LibraryManager.m_libraryName, device, eventParameters.LEDStatus));
            m_logger.LogError(string.Format("{0} [{1}] [<--] Error Code = {2}", LibraryManager.m_libraryName, device, eventParameters.ErrorCode));

            if (LEDError != null) { LEDError(eventParameters); }
        }

        /// <summary>
        /// Requires exactly 3 bytes: the opcode and a single button identifier byte.
        /// </summary>
        void InvokeButtonPressed(InstrumentInterface.eDevice device, byte[] data)
        {
            if (data.Length != 3)
            {
                throw new EventParseException() { IsWrongeLength = true };
            }
            InstrumentInterface.ButtonPressedData eventParameters = GetButtonPressedData(device, data);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] ButtonID = {2}", LibraryManager.m_libraryName, device, eventParameters.buttonID));

            // As with every event in this class, handlers run on the thread that called
            // RaiseEvent, and any exception they throw is logged there.
            if (ButtonPressed != null) { ButtonPressed(eventParameters); }
        }

        #endregion
    }    
}
