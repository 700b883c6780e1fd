/*
 * Shortens journalctl timestamps. When the arguments request the short-iso-precise format and a
 * line opens with a microsecond ISO timestamp, the line is rewritten with millisecond precision
 * and a Z suffix. Any other line passes through unchanged.
 */
using System.Text.RegularExpressions;

namespace Flash.Features.Business.SupportPackages.Core.Journal;

public class JournalLogConverter : IJournalLogConverter
{
    private const string JOURNAL_ISO = "short-iso-precise";
    private const string REGEX_PATTERN = @"[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{6}";
    private const string ZULU_TIME_SYMBOL = @"Z";

    private readonly Regex _regex;

    public JournalLogConverter()
    {
        _regex = new Regex(REGEX_PATTERN, RegexOptions.IgnoreCase);
    }

    public string ModifyTimestampFormat(string journalArguments, string journalLine)
    {
        if (!journalArguments.Contains(JOURNAL_ISO) || !LogLineStartsWithDate(journalLine))
        {
            return journalLine;
        }

        // Index 23 follows the third fractional digit, so removing eight characters drops three
        // digits plus the next five; '...:05.123456+0100 x' becomes '...:05.123 x', and Z is then
        // inserted at 23, giving '...:05.123Z x'.
        var logLineNoOffset = journalLine.Remove(23, 8);
        var logLineTz = logLineNoOffset.Insert(23, ZULU_TIME_SYMBOL);

        return logLineTz;
    }

    private bool LogLineStartsWithDate(string journalLogLine)
    {
        if (journalLogLine is null || journalLogLine.Length < 26)
        {
            return false;
        }

        var journalLogsDatePart = journalLogLine.Substring(0, 26);

        return _regex.IsMatch(journalLogsDatePart);
    }
}
