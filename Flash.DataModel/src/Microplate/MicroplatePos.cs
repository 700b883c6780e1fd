/*
 * Mutable struct that locates one imaging section: a well's row and column, and a section row and
 * column inside that well. The iterator keeps all four in the range 0 to count−1. As a struct, it
 * is copied on every assignment.
 */
namespace Flash.DataModel.Microplate
{
    public struct MicroplatePos
    {
        public MicroplatePos(int wellRow, int wellCol, int sectionRow, int sectionCol)
        {
            WellRow = wellRow;
            WellCol = wellCol;
            SectionRow = sectionRow;
            SectionCol = sectionCol;
        }

        public int SectionCol { get; set; }

        public int SectionRow { get; set; }

        public int WellCol { get; set; }

        public int WellRow { get; set; }

        public override string ToString()
        {
            return $"{WellRow},{WellCol},{SectionRow},{SectionCol}";
        }
    }
}
