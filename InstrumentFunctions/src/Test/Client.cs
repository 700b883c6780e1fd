/*
 * Forwards every instrument command that IFunction names to a remote WCF service over plain HTTP,
 * so test code can call the instrument as if it were a local object. The constructors chain from a
 * default endpoint, through a fixed binding, to ClientBase, which builds the channel and opens it
 * on first use. Each interface method passes its data object by reference through Channel and
 * returns the service's integer result unchanged. The class holds no state of its own beyond what
 * ClientBase holds, so all calls share one channel and its lifetime.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using InstrumentInterface;
using log4net;

namespace InstrumentFunctions.Test
{
	/// <summary>
	/// Both wraps IFunction and implements it, so an instance can stand in wherever the interface
	/// is expected. It owns a communication channel, so the caller should close or dispose it when
	/// done.
	/// </summary>
	public class Client : ClientBase<IFunction>, IFunction
	{
		/// <summary>
		/// Uses a fixed default endpoint, so calls succeed only when a service is listening at that
		/// address over HTTP.
		/// </summary>
		public Client() : this(new EndpointAddress( "http://10.1.30.168:8080" ))
		{
		}

		/// <summary>
		/// Builds a BasicHttpBinding with security mode None, so messages travel as SOAP over HTTP
		/// with no transport encryption and no client credentials. The service must use a matching
		/// binding or calls fail.
		/// </summary>
		public Client(EndpointAddress address)
			: this((Binding)new BasicHttpBinding { Security = new BasicHttpSecurity() { Mode = BasicHttpSecurityMode.None } }, address)
		{
		}

		/// <summary>
		/// Lets a caller supply any binding and address, which ClientBase uses to build the channel
		/// for every later call.
		/// </summary>
		public Client(Binding binding, EndpointAddress address)
			: base(binding, address)
		{
		}

		public TestServiceCallbackClient CallbackInstance { get; }

        #region IFunction Members

        /// <summary>
        /// Every member below follows one pattern: the data object goes out as the request, and
        /// because the parameter is ref, the caller's variable is replaced by the service's
        /// deserialized reply before the int result is returned. Other references to the original
        /// object do not see the reply values.
        /// </summary>
        public int AbortMotorMove(ref AbortMotorMoveData data)
        {
            // ClientBase creates Channel on first access. A communication failure surfaces here as
            // an exception rather than as an int, and once the channel has faulted, this instance
            // cannot make further calls.
            return Channel.AbortMotorMove(ref data);
        }

        /// <summary>
        /// ClearCyclerFaults and ClearMotorFaults take the same ClearFaultData type, so the method
        /// called, not the data, decides which subsystem the request goes to.
        /// </summary>
        public int ClearCyclerFaults(ref ClearFaultData data)
        {
            return Channel.ClearCyclerFaults(ref data);
        }

        public int ClearLEDError(ref ClearLEDErrorData data)
        {
            return Channel.ClearLEDError(ref data);
        }

        public int ClearMotorFaults(ref ClearFaultData data)
        {
            return Channel.ClearMotorFaults(ref data);
        }

        public int DebugCommand(ref DebugCommandData data)
        {
            return Channel.DebugCommand(ref data);
        }

        /// <summary>
        /// Sends no data, so only the service's int comes back.
        /// </summary>
        public int DeinitLib()
        {
            return Channel.DeinitLib();
        }

        /// <summary>
        /// Runs as one blocking request, so it returns only when the service replies or the
        /// binding's timeout expires.
        /// </summary>
        public int DownloadFirmware(ref DownloadFirmwareData data)
        {
            return Channel.DownloadFirmware(ref data);
        }

        public int GetCyclerInformation(ref CyclerInformationData data)
        {
            return Channel.GetCyclerInformation(ref data);
        }
        
        public int GetCyclerStatus(ref CyclerStatusData data)
        {
            return Channel.GetCyclerStatus(ref data);
        }

        public int GetDistanceMeasurementResult(ref DistanceMeasurementData data)
        {
            return Channel.GetDistanceMeasurementResult(ref data);
        }

        public int GetHomingClearance(ref GetHomingClearanceData data)
        {
            return Channel.GetHomingClearance(ref data);
        }

        public int GetLEDInformation(ref LEDInformationData data)
        {
            return Channel.GetLEDInformation(ref data);
        }

        public int GetMeasurement(ref MeasurementData data)
        {
            return Channel.GetMeasurement(ref data);
        }

        public int GetMotorConfiguration(ref GetMotorConfigurationData data)
        {
            return Channel.GetMotorConfiguration(ref data);
        }

        public int GetMotorPosition(ref GetMotorPositionData data)
        {
            return Channel.GetMotorPosition(ref data);
        }

        public int GetMotorStatus(ref MotorStatusData data)
        {
            return Channel.GetMotorStatus(ref data);
        }

        public int GetPresenceStatus(ref PresenceStatusData data)
        {
            return Channel.GetPresenceStatus(ref data);
        }

        public int GetRGBSensorValue(ref RGBSensorData data)
        {
            return Channel.GetRGBSensorValue(ref data);
        }

        public int GetSerialNumber(ref GetSerialNumberData data)
        {
            return Channel.GetSerialNumber(ref data);
        }

        public int GetSurfaceDetectedState(ref SurfaceDetectedStateData data)
        {
            return Channel.GetSurfaceDetectedState(ref data);
        }

        public int GetVersion(ref GetVersionData data)
        {
            return Channel.GetVersion(ref data);
        }

        public int GetVisualStatusInformation(ref GetVisualStatusInformationData data)
        {
            return Channel.GetVisualStatusInformation(ref data);
        }

        public int HomeMotor(ref HomeMotorData data)
        {
            return Channel.HomeMotor(ref data);
        }

        /// <summary>
        /// Like DeinitLib, it carries no data and returns only the service's int.
        /// </summary>
        public int InitLib()
        {
            return Channel.InitLib();
        }

        /// <summary>
        /// ReadDriverRegister and WriteDriverRegister share DriverRegisterData, so after a read the
        /// caller's variable holds whatever register values the service put into its reply.
        /// </summary>
        public int ReadDriverRegister(ref DriverRegisterData data)
        {
            return Channel.ReadDriverRegister(ref data);
        }

        public int ReadParameter(ref ReadParameterData data)
        {
            return Channel.ReadParameter(ref data);
        }

        public int RestartDevice(ref RestartDeviceData data)
        {
            return Channel.RestartDevice(ref data);
        }

        public int SetCyclerMaintenance(ref CyclerMaintenanceData data)
        {
            return Channel.SetCyclerMaintenance(ref data);
        }

        public int SetCyclerPowerState(ref CyclerPowerStateData data)
        {
            return Channel.SetCyclerPowerState(ref data);
        }

        public int SetCyclerTemperature(ref CyclerTemperatureData data)
        {
            return Channel.SetCyclerTemperature(ref data);
        }

        public int SetCyclerGradientTemperature(ref CyclerGradientTemperatureData data)
        {
            return Channel.SetCyclerGradientTemperature(ref data);
        }

        public int GetCyclerCartridgeSerialNumber(ref GetCyclerCartridgeSerialNumberData data)
        {
            return Channel.GetCyclerCartridgeSerialNumber(ref data);
        }

        public int GetCyclerMaintenanceStatus(ref GetCyclerMaintenanceStatusData data)
        {
            return Channel.GetCyclerMaintenanceStatus(ref data);
        }

        public int GetCyclerTemperatures(ref GetCyclerTemperaturesData data)
        {
            return Channel.GetCyclerTemperatures(ref data);
        }

        public int GetCyclerCartridgeTemperatures(ref GetCyclerCartridgeTemperaturesData data)
        {
            return Channel.GetCyclerCartridgeTemperatures(ref data);
        }

        public int SetDigitalPowerOutput(ref DigitalPowerOutputData data)
        {
            return Channel.SetDigitalPowerOutput(ref data);
        }

        public int SetEncoderConfiguration(ref EncoderConfigurationData data)
        {
            return Channel.SetEncoderConfiguration(ref data);
        }

        public int SetLEDCurrent(ref LEDCurrentData data)
        {
            return Channel.SetLEDCurrent(ref data);
        }

        public int SetMotorConfiguration(ref SetMotorConfigurationData data)
        {
            return Channel.SetMotorConfiguration(ref data);
        }

        public int SetSerialNumber(ref SetSerialNumberData data)
        {
            return Channel.SetSerialNumber(ref data);
        }

        public int SetVisualStatusInformation(ref SetVisualStatusInformationData data)
        {
            return Channel.SetVisualStatusInformation(ref data);
        }

        /// <summary>
        /// Each StartMotor variant takes its own data type, and each call returns as soon as the
        /// service answers the request.
        /// </summary>
        public int StartMotorForceMove(ref MotorForceMoveData data)
        {
            return Channel.StartMotorForceMove(ref data);
        }

        public int StartMotorLimitswitchMove(ref MotorLimitswitchMoveData data)
        {
            return Channel.StartMotorLimitswitchMove(ref data);
        }

        public int StartMotorPositionMove(ref StartMotorPositionMoveData data)
        {
            return Channel.StartMotorPositionMove(ref data);
        }

        public int StartMotorRotationMove(ref MotorRotationMoveData data)
        {
            return Channel.StartMotorRotationMove(ref data);
        }

        public int StartMotorUnconditionalMove(ref MotorUnconditionalMoveData data)
        {
            return Channel.StartMotorUnconditionalMove(ref data);
        }

        public int StartMotorValidatedMove(ref MotorValidatedMoveData data)
        {
            return Channel.StartMotorValidatedMove(ref data);
        }

        public int StoreParameter(ref StoreParameterData data)
        {
            return Channel.StoreParameter(ref data);
        }

        public int WriteDriverRegister(ref DriverRegisterData data)
        {
            // This is the last forwarding member. Any operation added to IFunction needs a
            // matching method in this class, or the class no longer compiles.
            return Channel.WriteDriverRegister(ref data);
        }

        #endregion
    }
}
