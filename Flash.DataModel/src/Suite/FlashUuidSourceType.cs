namespace Flash.DataModel.Suite;

public enum FlashUuidSourceType
{
    Plate
}
