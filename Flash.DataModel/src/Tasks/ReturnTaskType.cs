namespace Flash.DataModel.Tasks;

public enum ReturnTaskType
{
    MoveToDrawer,
    MoveToWorkcell,
    ReturnPlate
}
