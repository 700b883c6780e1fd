namespace Flash.Features.Business.PlateProcessing.Operator.Commands;

/// <summary>
/// A command that tells the name of the module it took the plate to.
/// </summary>
public interface IPullOutModuleName
{
    string GetModuleName();
}
