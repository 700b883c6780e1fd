/*
 * Pairs a command and its arguments with the entry name its output goes under; nothing is
 * validated, so any of the three may be null.
 */
namespace Flash.Features.Business.SupportPackages.Core.Service.Package;

internal sealed class SupportPackageCmdExecutable
{
    public SupportPackageCmdExecutable(
        string entryName,
        string command,
        string args)
    {
        Command = command;
        Arguments = args;
        EntryName = entryName;
    }

    public string Arguments { get; }

    public string Command { get; }

    public string EntryName { get; }

    public override string ToString()
    {
        return $"--------------| {Command} {Arguments} |--------------";
    }
}
