/*
 * Immutable pair of a plate and a run step, both fixed at construction. It does not derive from
 * EventArgs, unlike the event-argument classes beside it.
 */
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;

namespace Flash.DataModel.EventArguments
{
    public class RunStepStateChangedData
    {
        public RunStepStateChangedData(IPlate plate, RunStepBase runStep)
        {
            Plate = plate;
            RunStep = runStep;
        }

        #region Properties

        public IPlate Plate { get; }

        public RunStepBase RunStep { get; }

        #endregion Properties
    }
}
