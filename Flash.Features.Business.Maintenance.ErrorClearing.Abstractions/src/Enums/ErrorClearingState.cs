namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;

/// <summary>
/// Progress of one step of error clearing as the UI shows it.
/// </summary>
public enum ErrorClearingState
{
    IN_PROGRESS,
    SUCCESSFUL,
    DISPLAY_RETRY_PROMPT
}
