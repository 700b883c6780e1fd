/*
 * Reports that picking up or placing a plate at a drawer slot failed because of ToF sensor
 * readings. The message is built from the error code and a text produced by
 * PlateGrippingErrorString. The drawer, slot and code are also kept as properties so handlers can
 * read them without parsing the text.
 */
using System;

namespace Flash.Module.Hand
{
    public enum PlateGrippingErrorCode
    {
        None,
        ToFPlatePickingError,
        ToFPlatePlacingError,
    }

    public class PlateGrippingException : Exception
    {
        /// <summary>
        /// The message joins the upper-cased code with the friendly text, which starts with that
        /// code again, for example "Hand module, TOFPLATEPICKINGERROR. TOFPLATEPICKINGERROR,
        /// picking up the plate from the drawer 1 slot 2 failed ...".
        /// </summary>
        public PlateGrippingException(int drawerId, int slotId, PlateGrippingErrorCode errCode)
            : base($"Hand module, {errCode.ToString().ToUpper()}. {PlateGrippingErrorString.GetFriendlyErrorString(errCode, drawerId, slotId)}")
        {
            ErrCode = errCode;
            DrawerId = drawerId;
            SlotId = slotId;
        }
        public int DrawerId { get; }
        public int SlotId { get; }
        public PlateGrippingErrorCode ErrCode { get; }
    }

    public static class PlateGrippingErrorString
    {
        public static string GetFriendlyErrorString(PlateGrippingErrorCode error, int drawerId, int slotId)
        {
            return error.ToString().ToUpper() + ", " + GetErrorString(error, drawerId, slotId);
        }

        private static string GetErrorString(PlateGrippingErrorCode error, int drawerId, int slotId)
        {
            switch (error)
            {
                case PlateGrippingErrorCode.None:
                    return "no error occurred";

                case PlateGrippingErrorCode.ToFPlatePickingError:
                    return $"picking up the plate from the drawer {drawerId} slot {slotId} failed due to ToF sensors reading";

                case PlateGrippingErrorCode.ToFPlatePlacingError:
                    return $"placing the plate on the drawer {drawerId} slot {slotId} failed due to ToF sensors reading";

                // Reached for integer values that name no member; for those, ToString returns the
                // number itself, so the text still carries the code.
                default:
                    return "no information is currently available for this error - "
                        + error.ToString().ToUpperInvariant() + " ";
            }
        }
    }
}
