/*
 * Declares one one-way notification method per instrument event kind. Each parameter type matches
 * the delegate of the same event in InstrumentInterface. Each method also has one bit in
 * ReceivedEvents, so the methods, the InstrumentFunction events and the flags stay in step. Adding
 * an event means adding it in all three places.
 */
using System.ServiceModel;
using InstrumentInterface;

namespace InstrumentFunctions
{
    namespace Test
    {
        interface IFunctionEvents
        {
            /// <summary>
            /// IsOneWay lets the sender carry on without waiting for a reply, and WCF allows that
            /// only on void methods. So no result or fault from a handler reaches the sender.
            /// </summary>
            [OperationContract(IsOneWay = true)]
            void OnGenericError(GenericErrorData data);
            [OperationContract(IsOneWay = true)]
            void OnDeviceStarted(DeviceStartedData data);
            [OperationContract(IsOneWay = true)]
            void OnFirmwareUpdated(FirmwareUpdatedData data);
            [OperationContract(IsOneWay = true)]
            void OnPlateStatusChanged(PlateData data);
            [OperationContract(IsOneWay = true)]
            void OnDigitalPowerOutputError(DeviceData data);
            [OperationContract(IsOneWay = true)]
            void OnDebugEvent(DebugEventData data);

            [OperationContract(IsOneWay = true)]
            void OnMotionStarted(DeviceData data);

            [OperationContract(IsOneWay = true)]
            void OnMotionCompleted(MotionCompletedData data);
            [OperationContract(IsOneWay = true)]
            void OnHomeCompleted(HomeCompletedData data);
            /// <summary>
            /// Pairs with the OnMotorEvent event and the MotorEvent delegate, which use a different
            /// name for the same MotorEventData notification.
            /// </summary>
            [OperationContract(IsOneWay = true)]
            void OnMotorError(MotorEventData data);

            [OperationContract(IsOneWay = true)]
            void OnTemperatureRampingStarted(DeviceData data);
            [OperationContract(IsOneWay = true)]
            void OnTemperatureRampingCompleted(TemperatureRampingCompletedData data);

            [OperationContract(IsOneWay = true)]
            void OnCyclerError(CyclerErrorData data);

            [OperationContract(IsOneWay = true)]
            void OnCyclerMaintenanceInfo(CyclerMaintenanceInfoData data);

            [OperationContract(IsOneWay = true)]
            void OnTemperatureLogging(TemperatureLoggingData data);

            [OperationContract(IsOneWay = true)]
            void OnLEDError(LEDErrorData data);
            [OperationContract(IsOneWay = true)]
            void OnButtonPressed(ButtonPressedData data);

        }
    }
}
