/*
 * Result of one error-clearing run: affected modules, split into cleared and uncleared, plus
 * success flags for each step.
 */
using System.Collections.Generic;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;

public record ErrorsClearingDto(
    IList<ModuleError>? ModulesWithClearedErrors,
    IList<ModuleError>? ModulesWithUnclearedErrors,
    bool? EscapingPlatesSuccessful,
    bool? ScanningBarcodesSuccessful,
    bool ClearingSuccessful
);
