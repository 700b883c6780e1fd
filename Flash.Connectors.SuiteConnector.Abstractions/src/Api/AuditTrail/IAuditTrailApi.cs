/*
 * Contract for reporting instrument and user events to the suite's audit trail, with one method
 * per event kind. Every method takes an event value, the user's login and the time of the action,
 * and returns a bool result asynchronously.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail
{
    public interface IAuditTrailApi
    {
        Task<bool> ReportAutoLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportCalibrationAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportCreatingSupportPackageAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportDrawerAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportErrorClearingAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        /// <summary>
        /// Three methods take a subjectId: this one, ReportExperimentRunAsync and
        /// ReportThermocyclerUsedAsync. In each it sits between the login and the date, so callers
        /// passing arguments by position must keep that order.
        /// </summary>
        Task<bool> ReportExperimentCanceledAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate);

        Task<bool> ReportExperimentRunAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate);

        Task<bool> ReportLogInFailureActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportLogInSuccessActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportPlateScheduleUpdateAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportUpdateStartedAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportUserLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

        Task<bool> ReportThermocyclerUsedAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate);

        Task<bool> ReportSetAutoLogOffSettingsAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate);

    }
}
