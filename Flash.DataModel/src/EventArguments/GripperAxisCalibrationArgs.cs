/*
 * Gripper calibration progress data. The base class fixes the module name at construction and
 * holds an axis and a status, which only SetAxisAndStatus changes, so both always change together.
 * Until that call they keep their types' default values. The derived class adds a drawer slot,
 * fixed at construction.
 */
using Flash.DataModel.MechanicalTeaching;
using Newtonsoft.Json;

namespace Flash.DataModel.EventArguments
{
    public class GripperAxisCalibrationArgs
    {
        #region Constructors

        public GripperAxisCalibrationArgs(string moduleName)
        {
            ModuleName = moduleName;
        }

        #endregion Constructors

        #region Properties

        public GripperCalibrationAxis Axis { get; private set; }

        public GripperCalibrationStatus Status { get; private set; }

        public string ModuleName { get; }

        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return $"ModuleName: {ModuleName}, Status: {Status}, Axis: {Axis}";
        }

        public void SetAxisAndStatus(GripperCalibrationAxis axis, GripperCalibrationStatus status)
        {
            Axis = axis;
            Status = status;
        }

        #endregion Methods
    }

    public class GripperAxisCalibrationAtDrawerArgs : GripperAxisCalibrationArgs
    {
        #region Constructors

        public GripperAxisCalibrationAtDrawerArgs(string moduleName, int slot) : base(moduleName)
        {
            DrawerSlot = slot;
        }

        #endregion Constructors

        #region Properties

        public int DrawerSlot { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// This builds the whole string itself instead of calling base.ToString, so a field added
        /// to the base class must also be added here.
        /// </summary>
        public override string ToString()
        {
            return $"ModuleName: {ModuleName}, Status: {Status}, Axis: {Axis}, DrawerSlot: {DrawerSlot}";
        }

        #endregion Methods
    }
}
