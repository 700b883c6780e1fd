/*
 * Carries a single flag telling whether error clearing failed.
 */
namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;

public record ErrorClearingExceptionMessage(
    bool ErrorClearingFailed
);
