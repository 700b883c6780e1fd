/*
 * Implements the audit-trail API without any network call, storage or logging. Every method
 * ignores all of its arguments and returns true, so callers treat each event as reported. The
 * methods are marked async but contain no await, so each runs synchronously and hands back an
 * already completed task. No audit record is kept anywhere, and a caller cannot tell which events
 * were sent or in what order. Swapping this class in for AuditTrailApi changes none of the results
 * callers see: every call reports success whatever the input, including null or empty values.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail;

namespace Flash.Connectors.SuiteConnector.Core.Api.AuditTrail
{
	/// <summary>
	/// The methods cover the same set of events as AuditTrailApi, but none of them builds a payload
	/// or validates its parameters.
	/// </summary>
	internal class AuditTrailSimulationApiService : IAuditTrailApi
	{
		public async Task<bool> ReportAutoLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportCalibrationAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportCreatingSupportPackageAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportDrawerAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportErrorClearingAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		/// <summary>
		/// The subjectId is accepted and dropped, the same as in the other two methods that take
		/// one.
		/// </summary>
		public async Task<bool> ReportExperimentCanceledAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportExperimentRunAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportLogInFailureActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportLogInSuccessActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportPlateScheduleUpdateAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportThermocyclerUsedAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportSetAutoLogOffSettingsAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportUpdateStartedAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}

		public async Task<bool> ReportUserLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			return true;
		}
	}
}
