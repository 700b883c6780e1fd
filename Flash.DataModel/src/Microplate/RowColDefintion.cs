/*
 * Geometry of one plate axis: well count and pitch, sections per well and section pitch, and
 * filling and imaging offsets, all settable only during initialization.
 */
namespace Flash.DataModel.Microplate
{
    public class RowColDefintion
    {
        #region Properties

        public float OffsetFilling { get; init; }
        
        public float OffsetImaging { get; init; }
        
        public float SectionPitch { get; init; }
        
        public float WellPitch { get; init; }

        public ushort Count { get; init; }
        
        public ushort Sections { get; init; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A pitch must be positive only when there are two or more items, so Count 1 with
        /// WellPitch 0 still passes.
        /// </summary>
        public bool IsValid()
        {
            return Count > 0 &&
                (Count == 1 || WellPitch > 0) &&
                Sections > 0 &&
                (Sections == 1 || SectionPitch > 0);
        }

        #endregion Methods
    }
}
