namespace Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;

/// <summary>
/// Moves of the primer roller module that open it for a roller exchange.
/// </summary>
public interface IExchangeRollerModule
{
    void UnclampPressureArm();

    void MoveRollerArmToUpperLimit();
}
