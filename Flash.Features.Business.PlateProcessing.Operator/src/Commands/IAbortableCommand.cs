namespace Flash.Features.Business.PlateProcessing.Operator.Commands;

public interface IAbortableCommand
{
    void Abort();
}
