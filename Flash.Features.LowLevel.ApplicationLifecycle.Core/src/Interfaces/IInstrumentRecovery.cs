using Flash.DataModel.Service;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

/// <summary>
/// State of the recovery of plates left in the instrument at initialization.
/// </summary>
public interface IInstrumentRecovery
{
    RecoveryStateData RecoveryStateData { get; }

    void ResetRecoveryStateData();

    void SetDrawerIsFull();
}
