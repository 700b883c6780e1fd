/*
 * Holds a named module's error-clearing state.
 */
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;

public record ModuleErrorClearingState(
    string ModuleName,
    ErrorClearingState ClearingState
)
{
    /// <summary>
    /// The setter lets the state change after construction, while ModuleName stays init-only.
    /// </summary>
    public ErrorClearingState ClearingState { get; set; } = ClearingState;
}
