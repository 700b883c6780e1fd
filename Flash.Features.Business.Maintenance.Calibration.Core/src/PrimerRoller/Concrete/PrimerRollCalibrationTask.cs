/*
 * Carries roll calibration settings into a calibration run and receives its rounded position
 * result, which stays null when none is produced.
 */
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete
{
    public class PrimerRollCalibrationTask : TaskBase
    {
		public PrimerRollCalibrationTask(RollCalibrationSettings settings) 
		{
			CalibrationSettings = settings;
		}


		public double? PositionResult { get; set; }

		public RollCalibrationSettings CalibrationSettings { get; }
	}
}
