namespace Flash.DataModel.Suite
{
    public static class SuiteUserNames
    {
        /// <summary>
        /// This user account shall be used for performing any system operations
        /// when Suite is not active.
        /// </summary>
        public static readonly string System = "System";
    }
}
