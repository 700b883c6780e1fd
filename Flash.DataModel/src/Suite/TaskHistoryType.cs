namespace Flash.DataModel.Suite;

public enum TaskHistoryType
{
    _IGNORE_,
    STARTED,
    COMPLETED,
    ABORTED,
    ERROR
}
