/*
 * Suite error codes by numeric value, where 0 is the UnknownError fallback.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Dtos.Enums;

public enum SuiteErrorCode
{
    UnknownError = 0,
    WellImagesAlreadyStored = 301,
    PatchDateTimeIsLaterThanNowDateTime
}
