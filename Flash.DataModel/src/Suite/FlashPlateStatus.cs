namespace Flash.DataModel.Suite;

public enum FlashPlateStatus
{
    WaitBarcode,
    Executed,
    Error
}
