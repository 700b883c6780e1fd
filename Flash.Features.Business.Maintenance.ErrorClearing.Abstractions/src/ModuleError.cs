/*
 * Pairs a module name with one integer error code.
 */
namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;

public record ModuleError(
    string ModuleName,
    int ErrorCode
);
