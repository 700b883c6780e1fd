using System;
using System.Collections.Generic;

namespace Flash.Common.Services.JournalLogs.Abstractions;

public interface IJournalLogsService
{
    /// <summary>Arguments of journalctl printing the given services' entries between the two times.</summary>
    string GetJournalLogsGenerationArguments(DateTime since, DateTime until, IEnumerable<string> services);

    /// <summary>Writes the control software service's journal between the two times into the Logs folder.</summary>
    void DumpJournalLogs(DateTime since, DateTime until);
}
