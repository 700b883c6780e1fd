using System.Threading.Tasks;
using Flash.DataModel.Service;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

public interface IInitializeOperator : IInstrumentRecovery
{
    /// <summary>Initializes every module in order and checks (and updates) the firmware.</summary>
    Task<InitializeOperatorResult> Initialize();
}
