/*
 * Two channel constants: NEW holds REF2 and STANDARD holds REF1.
 */
namespace Flash.DataModel.Constants
{
    public static class ReferenceChannels
    {
        #region Fields

        public const string NEW = "REF2";
        public const string STANDARD = "REF1";

        #endregion Fields

    }

}
