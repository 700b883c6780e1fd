/*
 * Reports audit-trail events to the remote service as JSON POST requests. Each public Report
 * method fixes the event action and category, then PrepareRequestRawContent builds and serializes
 * the payload. ReportEvent posts that payload with the user login in a header and turns the HTTP
 * status into a bool. Only an exact 200 OK counts as success; any other status is logged as a
 * warning and returns false. ReportThermocyclerUsedAsync is the one method that uses the PLATE
 * category. Only the experiment and thermocycler methods pass a subjectId, which also sets
 * SubjectType.
 */
using System.Net;
using Flash.Configuration.Extensions;
using Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.DataModel.Database.Enums;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flash.Connectors.SuiteConnector.Core.Api.AuditTrail
{
	/// <summary>
	/// Payload written into the request body. Property names go out in camelCase through
	/// GetJsonSerializerSettings, so renaming a property here changes the name on the wire.
	/// </summary>
	[Serializable]
	internal class AuditTrailEventsContent
	{
		public DateTimeOffset EventActionDate { get; set; }
		/// <summary>
		/// Filled from the enum's GetDescription() result, not from the enum member name.
		/// </summary>
		public string? EventAction { get; set; }
		public string? EventCategory { get; set; }
		public string? EventValue { get; set; }
		/// <summary>
		/// Null for every method that passes no subjectId, and Newtonsoft still writes it as null
		/// because the default NullValueHandling includes nulls.
		/// </summary>
		public string? SubjectId { get; set; }
		/// <summary>
		/// PLATE when SubjectId is non-blank, otherwise null; it is never set independently of
		/// SubjectId.
		/// </summary>
		public string? SubjectType { get; set; }
	}

	internal class AuditTrailApi : IAuditTrailApi
	{
		/// <summary>
		/// Category sent for every event except the thermocycler one.
		/// </summary>
		private const string INSTRUMENT_CATEGORY = "INSTRUMENT";
		/// <summary>
		/// Used both as the thermocycler event's category and as the SubjectType of any event that
		/// carries a subject id.
		/// </summary>
		private const string PLATE_CATEGORY = "PLATE";
		/// <summary>
		/// One HTTP client shared by every Report method; all of them post to the same relative
		/// path in ReportEvent.
		/// </summary>
		private readonly ICommonHttpClient<SuiteApiClient, AuditTrailApi> _commonHttpClient;
		private readonly ICSWLogger _logger;

		public AuditTrailApi(ICSWLogger logger, ICommonHttpClient<SuiteApiClient, AuditTrailApi> commonHttpClient)
		{
			_logger = logger;
			_commonHttpClient = commonHttpClient;
		}

		/// <summary>
		/// All Report methods follow one pattern: build the payload, then post it; the enum value
		/// is passed twice, once for the payload and once for the log text.
		/// </summary>
		public async Task<bool> ReportAutoLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.AutoLogOffActionEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.AutoLogOffActionEvent);
		}

		public async Task<bool> ReportCalibrationAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.CalibrationEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.CalibrationEvent);
		}

		public async Task<bool> ReportCreatingSupportPackageAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.CreatingSupportPackageEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.CreatingSupportPackageEvent);
		}

		public async Task<bool> ReportDrawerAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.DrawerEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.DrawerEvent);
		}

		public async Task<bool> ReportErrorClearingAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.ErrorClearingEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.ErrorClearingEvent);
		}

		/// <summary>
		/// The subjectId is forwarded, so this payload gets SubjectType PLATE unless the id is null
		/// or whitespace.
		/// </summary>
		public async Task<bool> ReportExperimentCanceledAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.ExperimentCanceledEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY,
				subjectId);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.ExperimentCanceledEvent);
		}

		public async Task<bool> ReportExperimentRunAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.ExperimentRunEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY,
				subjectId);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.ExperimentRunEvent);
		}

		public async Task<bool> ReportLogInFailureActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.LogInFailureActionEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.LogInFailureActionEvent);
		}

		public async Task<bool> ReportLogInSuccessActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.LogInSuccessActionEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.LogInSuccessActionEvent);
		}

		/// <summary>
		/// The category is INSTRUMENT and no subjectId is passed, so SubjectId and SubjectType are
		/// both null in this payload.
		/// </summary>
		public async Task<bool> ReportPlateScheduleUpdateAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.PlateScheduleUpdatedEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.PlateScheduleUpdatedEvent);
		}

		public async Task<bool> ReportUpdateStartedAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.UpdateStartedEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.UpdateStartedEvent);
		}

		public async Task<bool> ReportUserLogOutActionAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.UserLogOffActionEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.UserLogOffActionEvent);
		}

		/// <summary>
		/// The only event sent with the PLATE category; with a non-blank subjectId both
		/// EventCategory and SubjectType read PLATE.
		/// </summary>
		public async Task<bool> ReportThermocyclerUsedAsync(string eventValue, string userLogin, string subjectId, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.ThermoCyclerUsedEvent,
				eventValue,
				eventActionDate,
				PLATE_CATEGORY,
				subjectId);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.ThermoCyclerUsedEvent);
		}

		public async Task<bool> ReportSetAutoLogOffSettingsAsync(string eventValue, string userLogin, DateTimeOffset eventActionDate)
		{
			var content = PrepareRequestRawContent(
				SynchronizationAuditEnum.SetAutoLogOffSettingsEvent,
				eventValue,
				eventActionDate,
				INSTRUMENT_CATEGORY);
			return await ReportEvent(content, userLogin, SynchronizationAuditEnum.SetAutoLogOffSettingsEvent);
		}

		/// <summary>
		/// Built fresh on each call. The camelCase strategy turns EventActionDate into
		/// "eventActionDate" and SubjectId into "subjectId".
		/// </summary>
		private static JsonSerializerSettings GetJsonSerializerSettings()
		{
			return new JsonSerializerSettings
			{
				ContractResolver = new DefaultContractResolver
				{
					NamingStrategy = new CamelCaseNamingStrategy(),
				},
			};
		}

		/// <summary>
		/// Defaults give INSTRUMENT and no subject. For example, (CalibrationEvent, "x", date)
		/// yields eventCategory "INSTRUMENT" with null subjectId and subjectType.
		/// </summary>
		private string PrepareRequestRawContent(
			SynchronizationAuditEnum eventAction,
			string eventValue,
			DateTimeOffset eventActionDate,
			string eventCategory = INSTRUMENT_CATEGORY,
			string? subjectId = null)
		{
			var eventContent = new AuditTrailEventsContent
			{
				EventActionDate = eventActionDate,
				EventAction = eventAction.GetDescription(),
				EventCategory = eventCategory,
				EventValue = eventValue,
				SubjectId = subjectId,
				SubjectType = string.IsNullOrWhiteSpace(subjectId) ? null : PLATE_CATEGORY,
			};

			return JsonConvert.SerializeObject(eventContent, GetJsonSerializerSettings());
		}

		private async Task<bool> ReportEvent(string rawContent, string userLogin, SynchronizationAuditEnum synchronizationActivityEnum)
		{
			// The caller's login travels only in this "userName" header, never in the JSON body.
			var headers = new Dictionary<string, string>
			{
				{ "userName", userLogin },
			};
			// The same relative path is used for every event type; the event kind is told apart
			// only by eventAction in the body.
			var response = await _commonHttpClient.SendPostAsync<string>("instrument/v0/audit-trail/events", rawContent, headers);

			// Compared against OK alone, so another success code such as 201 or 204 ends in the
			// false branch.
			if (response.StatusCode == HttpStatusCode.OK)
			{
				_logger.LogDebug($"Event {synchronizationActivityEnum.GetDescription()} was logged successfully");
				return true;
			}
			else
			{
				_logger.LogWarn($"Event {synchronizationActivityEnum.GetDescription()} was not logged successfully");
				return false;
			}
		}
	}
}
