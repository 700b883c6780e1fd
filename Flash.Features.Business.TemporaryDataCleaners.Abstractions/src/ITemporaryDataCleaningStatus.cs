namespace Flash.Features.Business.TemporaryDataCleaners.Abstractions;

public interface ITemporaryDataCleaningStatus
{
    TemporaryDataCleanerInfo GetStatus();
}
