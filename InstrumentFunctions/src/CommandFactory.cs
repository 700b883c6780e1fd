/*
 * Turns a raw integer opcode and an untyped payload into the concrete ICommand that handles that
 * opcode. GetCommand first rejects integers that name no Opcode member and then rejects a null
 * payload. It then switches on the opcode and builds the matching command, casting the payload
 * with `as` to the data type that command's constructor takes. A few data types serve two opcodes:
 * ClearFaultData for cycler and motor fault clearing, and DriverRegisterData for reading and
 * writing driver registers.
 */
using System;
using InstrumentFunctions.Command;
using InstrumentInterface;

namespace InstrumentFunctions
{
    public static class CommandFactory
    {
        /// <summary>
        /// Throws ArgumentException for an undefined opcode and ArgumentNullException for a null
        /// payload, in that order. A payload of the wrong type is not rejected here, because `as`
        /// yields null and that null is what the constructor receives.
        /// </summary>
        public static ICommand GetCommand(int opcode, object data)
        {
            // Stays null for a defined opcode that has no case below. For example,
            // Opcode.ErrorResponse passes the IsDefined check but is not in the switch, so the
            // method returns null for it.
            ICommand command = null;

            // Casting an int to an enum never fails in C#, so this check is what rejects unknown
            // numbers. It runs before the null check, so a bad opcode with a null payload reports
            // the opcode error.
            if (!Enum.IsDefined(typeof(Opcode), (Opcode)opcode))
            {
                throw new ArgumentException($"{LibraryManager.IF_LOG_PREFIX} - {nameof(Opcode)} is not defined.", nameof(opcode));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Each case pairs an opcode with one command class and the payload type its
            // constructor expects; adding an Opcode member needs a case here or the method returns
            // null.
            switch ((Opcode)opcode)
            {
                case Opcode.AbortMotorMove: command = new AbortMotorMoveCommand(data as AbortMotorMoveData); break;
                // ClearFaultData is shared with the ClearMotorFaults case on the next line; only
                // the opcode decides which command class is built.
                case Opcode.ClearCyclerFaults: command = new ClearCyclerFaultsCommand(data as ClearFaultData); break;
                case Opcode.ClearLEDError: command = new ClearLEDErrorCommand(data as ClearLEDErrorData); break;
                case Opcode.ClearMotorFaults: command = new ClearMotorFaultsCommand(data as ClearFaultData); break;
                // The enum member is spelled DownlaodFirmware, and that exact name must be used
                // wherever this opcode is matched.
                case Opcode.DownlaodFirmware: command = new DownloadFirmwareCommand(data as DownloadFirmwareData); break;
                case Opcode.GetCyclerInformation: command = new GetCyclerInformationCommand(data as CyclerInformationData); break;
                case Opcode.GetCyclerStatus: command = new GetCyclerStatusCommand(data as CyclerStatusData); break;
                case Opcode.GetHomingClearance: command = new GetHomingClearanceCommand(data as GetHomingClearanceData); break;
                case Opcode.GetMeasurement: command = new GetMeasurementCommand(data as MeasurementData); break;
                case Opcode.GetMotorConfiguration: command = new GetMotorConfigurationCommand(data as GetMotorConfigurationData); break;
                case Opcode.GetMotorPosition: command = new GetMotorPositionCommand(data as GetMotorPositionData); break;
                case Opcode.GetMotorStatus: command = new GetMotorStatusCommand(data as MotorStatusData); break;
                case Opcode.GetPresenceStatus: command = new GetPresenceStatusCommand(data as PresenceStatusData); break;
                case Opcode.GetRGBSensorValue: command = new GetRGBSensorValueCommand(data as RGBSensorData); break;
                case Opcode.StoreParameter: command = new StoreParameterCommand(data as StoreParameterData); break;
                case Opcode.ReadParameter: command = new ReadParameterCommand(data as ReadParameterData); break;
                case Opcode.GetDistanceMeasurementResult: command = new GetDistanceMeasurementResultCommand(data as DistanceMeasurementData); break;
                case Opcode.DebugCommand: command = new DebugCommandCommand(data as DebugCommandData); break;
                case Opcode.GetSerialNumber: command = new GetSerialNumberCommand(data as GetSerialNumberData); break;
                case Opcode.GetSurfaceDetectedState: command = new GetSurfaceDetectedStateCommand(data as SurfaceDetectedStateData); break;
                case Opcode.GetVersion: command = new GetVersionCommand(data as GetVersionData); break;
                case Opcode.GetVisualStatusInformation: command = new GetVisualStatusInformationCommand(data as GetVisualStatusInformationData); break;
                case Opcode.HomeMotor: command = new HomeMotorCommand(data as HomeMotorData); break;
                // DriverRegisterData is shared with the WriteDriverRegister case, so the same
                // payload object shape serves both register reads and writes.
                case Opcode.ReadDriverRegister: command = new ReadDriverRegisterCommand(data as DriverRegisterData); break;
                case Opcode.RestartDevice: command = new RestartDeviceCommand(data as RestartDeviceData); break;
                case Opcode.SetCyclerMaintenance: command = new SetCyclerMaintenanceCommand(data as CyclerMaintenanceData); break;
                case Opcode.GetCyclerCartridgeSerialNumber: command = new GetCyclerCartridgeSerialNumberCommand(data as GetCyclerCartridgeSerialNumberData); break;
                case Opcode.GetCyclerMaintenanceStatus: command = new GetCyclerMaintenanceStatusCommand(data as GetCyclerMaintenanceStatusData); break;
                case Opcode.SetCyclerPowerState: command = new SetCyclerPowerStateCommand(data as CyclerPowerStateData); break;
                case Opcode.SetCyclerTemperature: command = new SetCyclerTemperatureCommand(data as CyclerTemperatureData); break;
                case Opcode.SetCyclerGradientTemperature: command = new SetCyclerGradientTemperatureCommand(data as CyclerGradientTemperatureData); break;
                case Opcode.SetDigitalPowerOutput: command = new SetDigitalPowerOutputCommand(data as DigitalPowerOutputData); break;
                // The opcode name says parameters while the command and data types say
                // configuration; the opcode alone selects this pairing.
                case Opcode.SetEncoderParameters: command = new SetEncoderConfigurationCommand(data as EncoderConfigurationData); break;
                case Opcode.SetLEDCurrent: command = new SetLEDCurrentCommand(data as LEDCurrentData); break;
                case Opcode.SetMotorConfiguration: command = new SetMotorConfigurationCommand(data as SetMotorConfigurationData); break;
                case Opcode.SetSerialNumber: command = new SetSerialNumberCommand(data as SetSerialNumberData); break;
                case Opcode.SetVisualStatusInformation: command = new SetVisualStatusInformationCommand(data as SetVisualStatusInformationData); break;
                case Opcode.StartMotorForceMove: command = new StartMotorForceMoveCommand(data as MotorForceMoveData); break;
                case Opcode.StartMotorLimitswitchMove: command = new StartMotorLimitswitchMoveCommand(data as MotorLimitswitchMoveData); break;
                case Opcode.StartMotorPositionMove: command = new StartMotorPositionMoveCommand(data as StartMotorPositionMoveData); break;
                case Opcode.StartMotorUnconditionalMove: command = new StartMotorUnconditionalMoveCommand(data as MotorUnconditionalMoveData); break;
                case Opcode.StartMotorValidatedMove: command = new StartMotorValidatedMoveCommand(data as MotorValidatedMoveData); break;
                case Opcode.WriteDriverRegister: command = new WriteDriverRegisterCommand(data as DriverRegisterData); break;
                case Opcode.GetCyclerTemperatures: command = new GetCyclerTemperaturesCommand(data as GetCyclerTemperaturesData); break;
                case Opcode.GetCyclerCartridgeTemperatures: command = new GetCyclerCartridgeTemperaturesCommand(data as GetCyclerCartridgeTemperaturesData); break;
            }

            // Null is returned only when the opcode is defined but unmatched; the two
            // invalid-input cases throw instead of returning.
            return command;
        }
    }
}
