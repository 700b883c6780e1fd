/*
 * Reads stored log rows through raw SQL in the repository, either all of them or narrowed by
 * optional filters, ordered by Timestamp in both cases. Filtering happens in two stages: SQL
 * conditions for dates, text, instrument and correlation id, then an in-memory pass for severity.
 */
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs;

[ExcludeFromCodeCoverage]
public class LogService : ILogService
{
    public LogService(IRepository repository, ILogger<LogService> logger)
    {
        _repository = repository;
        _logger = logger;
    }

    #region Methods

    public async Task<IList<LogReadModel>> GetAll()
    {
        _logger.LogInformation("Retrieving logs");

        return await _repository.GetExecutedSql<LogReadModel, Log>($"SELECT * FROM Logs ORDER BY Timestamp");
    }

    public async Task<IList<LogReadModel>> GetFiltered(string severityList, DateTime? olderThan, DateTime? youngerThan, string message,
        string clientId, string deviceType, string serialNumber, string correlationId)
    {
        _logger.LogInformation("Retrieving filtered logs");

        // Device type and serial number must be given together; giving just one is rejected.
        if (!string.IsNullOrWhiteSpace(deviceType) && string.IsNullOrWhiteSpace(serialNumber))
        {
            throw new ValidationException("Instrument's serial number is missing.");
        }

        if (string.IsNullOrWhiteSpace(deviceType) && !string.IsNullOrWhiteSpace(serialNumber))
        {
            throw new ValidationException("Instrument's device type is missing.");
        }

        string instrument = default;

        if (!string.IsNullOrWhiteSpace(deviceType) && !string.IsNullOrWhiteSpace(serialNumber))
        {
            // The instrument key joins both parts with '&' and lowercases the result, so "Pump"
            // and "SN01" give "pump&sn01", which is matched against LOWER(Instrument).
            instrument = $"{deviceType}&{serialNumber}".ToLower();
        }

        // Each CASE yields 1 when its argument is null, so an omitted filter matches every row.
        // Message and clientId use LIKE, so callers may pass % wildcards. Dates are formatted with
        // seven fractional digits and a trailing Z.
        var logs = await _repository.GetExecutedSql<LogReadModel, Log>(@$"SELECT *
                        FROM Logs
                        WHERE
                            (CASE WHEN {olderThan} IS NOT NULL THEN Timestamp < {olderThan?.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ")} ELSE 1 END) AND
                            (CASE WHEN {youngerThan} IS NOT NULL THEN Timestamp > {youngerThan?.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ")} ELSE 1 END) AND
                            (CASE WHEN {message} IS NOT NULL THEN RenderedMessage LIKE {message} ELSE 1 END) AND
                            (CASE WHEN {clientId} IS NOT NULL THEN ClientId LIKE {clientId} ELSE 1 END) AND
                            (CASE WHEN {instrument} IS NOT NULL THEN LOWER(Instrument) = {instrument} ELSE 1 END) AND
                            (CASE WHEN {correlationId} IS NOT NULL THEN CorrelationId = {correlationId} ELSE 1 END)

                        ORDER BY Timestamp");

        if (!string.IsNullOrWhiteSpace(severityList))
        {
            // The severity filter runs after the query. The list splits on comma, semicolon or
            // space, and Level must match a piece exactly, case included, so "Error,Warning" keeps
            // just those two levels.
            logs = logs.Where(z => severityList.Split(new[] { ',', ';', ' ' }).Contains(z.Level)).ToList();
        }

        return logs;
    }

    #endregion

    #region Fields

	    private readonly ILogger<LogService> _logger;
	    private readonly IRepository _repository;

	    #endregion
}
