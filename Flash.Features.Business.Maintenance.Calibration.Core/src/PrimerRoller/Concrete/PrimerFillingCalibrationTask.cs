/*
 * Carries the filling calibration settings into the command and holds the plunger home offset, in
 * steps and millimetres, that the command writes when it ends and the service reads.
 */
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete
{
	public class PrimerFillingCalibrationTask : TaskBase
	{
		public PrimerFillingCalibrationTask(FillingCalibrationSettings calibrationSettings)
		{
			CalibrationSettings = calibrationSettings;
		}

		public double? PlungerCalibratedHomeOffsetInMotorSteps { get; set; }
		public double? PlungerCalibratedHomeOffsetInMillimeters { get; set; }
		public FillingCalibrationSettings CalibrationSettings { get; }
	}
}
