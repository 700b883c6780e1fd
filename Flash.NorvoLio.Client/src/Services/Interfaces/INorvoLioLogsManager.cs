/*
 * Writes the service logs for a time window to the given file.
 */
using System;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioLogsManager
{
    void SaveLogsToFile(DateTime since, DateTime until, string logFilePath);
}
