/*
 * Declares two asynchronous queries that return log entries as a list. One query returns all
 * entries, and the other filters them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs.Interface
{
    public interface ILogService
    {
        Task<IList<LogReadModel>> GetAll();

        /// <summary>
        /// Severities arrive as one string. Both time bounds are nullable, so a caller may pass
        /// null for either one.
        /// </summary>
        Task<IList<LogReadModel>> GetFiltered(string severityList, DateTime? olderThan, DateTime? youngerThan, string message, string clientId,
                                              string deviceType, string serialNumber, string correlationId);
    }
}
