namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

public enum InstrumentTestType
{
    Quick,
    Extended
}
