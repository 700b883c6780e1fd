/*
 * Sorts plate states for run tracking: IsCompleted picks final outcomes, IsRunning picks pending,
 * active, aborting or stopping runs, and CanAbort picks the narrower set that can still be
 * aborted. Each method accepts both the PascalCase and upper-case spelling of a state. No state is
 * both completed and running, and every abortable state is also running.
 */
namespace Flash.DataModel.Plates
{
    public static class PlateStateExtensions
    {
        /// <summary>
        /// This method returns true if the Plate status is a "final" state and concerning a Run.
        /// </summary>
        public static bool IsCompleted(this PlateState me)
        {
            // Idle, ReadyToAbort, TipsRemoved and ProcessedAndRemovedFromDrawer reach false here
            // and in IsRunning.
            switch (me)
            {
                case PlateState.RUN_COMPLETED:
                case PlateState.Completed:
                case PlateState.Aborted:
                case PlateState.Canceled:
                case PlateState.Failed:
                case PlateState.Error:
                case PlateState.BadPlate:
                case PlateState.ABORTED:
                case PlateState.STOPPED:
                case PlateState.ABORT_FAILED:
                case PlateState.STOP_FAILED:
                    return true;
            }

            return false;
        }

        public static bool IsRunning(this PlateState me)
        {
            switch (me)
            {
                case PlateState.RUN_REQUESTED:
                case PlateState.RUNNING:
                case PlateState.RunRequested:
                case PlateState.Running:
                // Abort and stop requests count as running, but CanAbort returns false for them.
                case PlateState.Aborting:
                case PlateState.ABORT_REQUESTED:
                case PlateState.STOP_REQUESTED:
                    return true;
            }

            return false;
        }

        public static bool CanAbort(this PlateState me)
        {
            return me == PlateState.RUN_REQUESTED || me == PlateState.RUNNING ||
                   me == PlateState.RunRequested || me == PlateState.Running;
        }
    }
}
