/*
 * Splits a plate barcode into fixed-position fields: characters 0–1 are the production line, 2–3
 * the plate code, 4–13 the lot number, and 14–19 an expiry date in yyMMdd form. A barcode that is
 * null or shorter than 20 characters leaves every field null. Characters after the twentieth are
 * ignored.
 */
using System;
using System.Globalization;

namespace Flash.DataModel.Microplate
{
    public sealed class MicroplateMetadata
    {
        public MicroplateMetadata(string plateBarcode)
        {
            ExpiryDate = null;
            CodeOfPlate = null;
            LotNumber = null;
            ProductionLineNumber = null;

            if (plateBarcode == null || plateBarcode.Length < 20)
            {
                return;
            }

            ProductionLineNumber = plateBarcode.Substring(0, 2);

            CodeOfPlate = plateBarcode.Substring(2, 2);

            LotNumber = plateBarcode.Substring(4, 10);

            try
            {
                // A date that won't parse, such as 991332 with month 13, is swallowed: ExpiryDate
                // stays null while the other three fields stay filled.
                ExpiryDate = DateTime.ParseExact(plateBarcode.Substring(14, 6),
                                                 "yyMMdd",
                                                 CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
            }
        }

        #region Properties

        public DateTime? ExpiryDate { get; }

        public string CodeOfPlate { get; }

        public string LotNumber { get; }

        public string ProductionLineNumber { get; }

        #endregion Properties
    }
}
