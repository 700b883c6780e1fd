/*
 * Plate grid size in rows and columns, plus section row and column counts.
 */
namespace Flash.DataModel.Service;

public class PlateRowColDefinitionData
{
    public int ColCount { get; set; }
    public int RowCount { get; set; }
    public int SectionColCount { get; set; }
    public int SectionRowCount { get; set; }
}
