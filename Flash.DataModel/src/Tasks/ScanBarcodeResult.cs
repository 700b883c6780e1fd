/*
 * Reports the scan of one drawer slot: the response code, the barcode read, and optionally whether
 * a top seal was found.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Tasks
{
    public sealed class ScanBarcodeResult
    {
        public ScanBarcodeResult(ServiceResponseCode errorCode, string barcode, int drawerSlot)
        {
            ErrorCode = errorCode;
            Barcode = barcode;
            DrawerSlot = drawerSlot;
        }

        public int DrawerSlot { get; }

        public string Barcode { get; }

        public ServiceResponseCode ErrorCode { get; }
        /// <summary>
        /// Init-only and null unless set; ToString leaves it out.
        /// </summary>
        public bool? TopSealExist { get; init; }

        public override string ToString()
        {
            return $"{nameof(DrawerSlot)}: {DrawerSlot}, {nameof(Barcode)}: {Barcode}, {nameof(ErrorCode)}: {ErrorCode}";
        }
    }
}
