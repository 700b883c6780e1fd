using System.Collections.Generic;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;

/// <summary>
/// An instrument test command booking the modules it tests: its task, its reports so far, and its abort.
/// </summary>
internal interface IInstrumentTestCommand : ICommand
{
    InstrumentTestsTask CurrentTask { get; }

    IList<InstrumentTestReport> GetCurrentProgress();

    void Abort();
}
