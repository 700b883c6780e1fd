/*
 * Rewrites the timestamp of one journal output line, given the arguments that produced it.
 */
namespace Flash.Features.Business.SupportPackages.Core.Journal;

public interface IJournalLogConverter
{
    string ModifyTimestampFormat(string journalArguments, string journalLine);
}
