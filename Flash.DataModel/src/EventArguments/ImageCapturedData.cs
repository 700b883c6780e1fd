/*
 * Immutable record of one captured image: its folder, the plate's barcode and UUID, and the run
 * step index and well index. The constructor stores its arguments unchecked, so null strings pass
 * through.
 */
namespace Flash.DataModel.EventArguments
{
    public sealed class ImageCapturedData
    {
        public ImageCapturedData(string pathFolder, string plateBarcode, string plateUuid, int runStepIdx, int wellIndex)
        {
            PathFolder = pathFolder;
            PlateBarcode = plateBarcode;
            PlateUuid = plateUuid;
            RunStepIdx = runStepIdx;
            WellIndex = wellIndex;
        }

        #region Properties

        public string PathFolder { get; }
        public string PlateBarcode { get; }
        public string PlateUuid { get; }
        public int RunStepIdx { get; }
        public int WellIndex { get; }

        #endregion Properties
    }
}
