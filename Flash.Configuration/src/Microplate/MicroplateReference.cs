/*
 * Describes a microplate layout and maps well and section indices to names, numbers, grid cells
 * and imaging positions. Every calculation reads RowDefinition and ColDefinition, so these must be
 * set before any helper is called. Corner lookups go through MapWellCornerToIndex. Its indices
 * feed both the well name and the plate position. Positions are built per axis by
 * GetOffsetImaging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Flash.Common.Coordinate;
using Flash.DataModel.Microplate;

namespace Flash.Configuration.Microplate
{
    public class MicroplateReference : IMicroplateReference, IPlatePrime
    {
        #region [ PlatePrime ]

        public float CycledVolumePerWell { get; set; }
        public float PlateHeight { get; set; }
        public ImagingDirection ImagingDirection { get; set; }
        public int PartitionColsPerWell { get; set; }
        public int PartitionCount { get; set; }
        public int PartitionRowsPerWell { get; set; }
        public List<VelocityProfile> VelocityProfiles { get; set; }
        public Roller Roller { get; set; }
        public RowColDefintion ColDefinition { get; set; }
        public RowColDefintion RowDefinition { get; set; }
        public string BarcodePattern { get; set; }
        public string Checksum { get; set; }
        public string Name { get; set; }
        public string PlateType { get; set; }
        public string Uuid { get; set; }
        
        public override string ToString()
        {
            return this.Name + " | Pattern: " + this.BarcodePattern;
        }

        /// <summary>
        /// Returns the name of the well at a plate corner as a row letter plus a 1-based column
        /// number.
        /// </summary>
        public string GetCalibrationPointCoordinateWellName(WellCorner corner)
        {
            bool upper = true;
            int r, c;

            this.MapWellCornerToIndex(corner, out r, out c);

            // upper is always true, so rows start at 'A' (65). On an 8x12 plate the bottom-right
            // corner gives r=7 and c=11, which yields "H12". Rows past 26 run beyond 'Z'.
            char row = (char)((upper ? 65 : 97) + r);
            int col = c + 1;
            return $"{row}{col}";
        }

        public Position3D GetWellPositionAtPlate(WellCorner corner)
        {
            int r, c;
            this.MapWellCornerToIndex(corner, out r, out c);
            // Section indices are zero, so the position is the corner well's first section.
            MicroplatePos m = new MicroplatePos(r, c, 0, 0);

            return this.GetWellPositionAtPlate(m);
        }

        /// <summary>
        /// X comes from the column definition and Y from the row definition, and Z is always 0.
        /// </summary>
        public Position3D GetWellPositionAtPlate(MicroplatePos microplatePos)
        {
            // Calculate the imaging offset position
            return new Position3D(
                GetOffsetImaging(this.ColDefinition, microplatePos.WellCol, microplatePos.SectionCol),
                GetOffsetImaging(this.RowDefinition, microplatePos.WellRow, microplatePos.SectionRow),
                0);
        }

        /// <summary>
        /// With OffsetImaging 10, WellPitch 9 and SectionPitch 2, well 3 and section 1 give 10 + 27
        /// + 2 = 39.
        /// </summary>
        public static float GetOffsetImaging(RowColDefintion rowColDefinition, int well, int section) 
            => rowColDefinition.OffsetImaging + 
                well * rowColDefinition.WellPitch +
                section * rowColDefinition.SectionPitch;

        /// <summary>
        /// Sections are lettered row by row across ColDefinition.Sections. With 2 column sections,
        /// SectionRow 1 and SectionCol 0 give index 2, which is 'C'.
        /// </summary>
        public string GetSectionAlphabet(MicroplatePos microplatePos) =>
            ((char) (65 + (microplatePos.SectionRow * this.ColDefinition.Sections + microplatePos.SectionCol)))
                .ToString();

        public Point GetImagingSectorCoordinates(MicroplatePos microplatePos)
        {
            // Here x follows rows and y follows columns. With 2 row sections, WellRow 3 and
            // SectionRow 1 give x = 7. With a single section, only the well index is used.
            int x = this.RowDefinition.Sections > 1 ? this.RowDefinition.Sections * microplatePos.WellRow + microplatePos.SectionRow : microplatePos.WellRow;
            int y = this.ColDefinition.Sections > 1 ? this.ColDefinition.Sections * microplatePos.WellCol + microplatePos.SectionCol : microplatePos.WellCol;
            return new Point(x, y);
        }

        /// <summary>
        /// An 8x12 plate with 2x2 sections per well gives 8 * 12 * 2 * 2 = 384 targets.
        /// </summary>
        public int CountImagingTargets() => this.RowDefinition.Count * this.ColDefinition.Count * this.RowDefinition.Sections * this.ColDefinition.Sections;

        public int GetWellNumber(MicroplatePos microplatePos)
        {
            // Wells are numbered from 1, row by row. On a 12-column plate, WellRow 1 and WellCol 2
            // give 12 + 2 + 1 = 15.
            return (microplatePos.WellRow* this.ColDefinition.Count) + microplatePos.WellCol + 1;
        }
        
        /// <summary>
        /// Any corner value not matched below leaves both indices 0, the same as TOP_LEFT.
        /// </summary>
        public void MapWellCornerToIndex(WellCorner corner, out int rowPart, out int colPart)
        {
            rowPart = 0;
            colPart = 0;

            switch (corner)
            {
                case WellCorner.TOP_LEFT:
                    break;
                case WellCorner.TOP_RIGHT:
                    colPart = this.ColDefinition.Count - 1;
                    break;
                case WellCorner.BOT_RIGHT:
                    rowPart = this.RowDefinition.Count - 1;
                    colPart = this.ColDefinition.Count - 1;
                    break;
                case WellCorner.BOT_LEFT:
                    rowPart = this.RowDefinition.Count - 1;
                    break;
            }
        }

        /// <summary>
        /// Calibration points cannot be set on this type; the call always throws.
        /// </summary>
        public PointF SetCalibrationPointCoordinate(string calibrationPointName, PointF coordinate, string coordinateWellName = "")
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
