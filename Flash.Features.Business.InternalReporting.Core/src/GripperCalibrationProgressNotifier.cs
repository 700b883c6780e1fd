/*
 * Forwards gripper axis calibration progress over SignalR by wrapping each argument object in a
 * payload message tagged "HandCalibrationOnAxisStartEnd".
 */
namespace Flash.Features.Business.InternalReporting.Core
{
    using DataModel.EventArguments;
    using Flash.Features.Business.InternalReporting.Abstractions;
    using Flash.Infrastructure.SignalRMessaging.Abstractions;
    using Infrastructure.SignalRMessaging.Abstractions.Models;

    public class GripperCalibrationProgressNotifier : IGripperCalibrationProgressNotifier
    {
        private readonly ISignalRMessageSender _signalRMessageSender;

        public GripperCalibrationProgressNotifier(ISignalRMessageSender signalRMessageSender)
        {
            _signalRMessageSender = signalRMessageSender;
        }

        /// <summary>
        /// Sends one message per call, passing args through without filtering, copying or
        /// buffering.
        /// </summary>
        public void NotifyGripperCalibrationAxis(GripperAxisCalibrationArgs args)
        {
            _signalRMessageSender.Send(new PayloadMessage<GripperAxisCalibrationArgs>("HandCalibrationOnAxisStartEnd", args));
        }
    }
}
