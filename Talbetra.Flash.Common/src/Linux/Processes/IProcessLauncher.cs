namespace Talbetra.Flash.Common.Linux.Processes
{
    public interface IProcessLauncher
    {
        ProcessResult RunToCompletionAsSuperUser(string fileName, string args);

        ProcessResult RunToCompletion(string fileName, string args);

        ProcessResult RunToCompletionUsingBash(string bashArgs, bool logErrorsOnly = false);
    }
}
