namespace Flash.DataModel.Microplate;

public enum ImagingDirection
{
    ROW,
    COLUMN
}
