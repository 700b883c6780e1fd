namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// The reports of the instrument test running now and its type; both null when none runs.
/// </summary>
public record InstrumentTestState(IList<InstrumentTestReport>? Reports, InstrumentTestType? Type);
