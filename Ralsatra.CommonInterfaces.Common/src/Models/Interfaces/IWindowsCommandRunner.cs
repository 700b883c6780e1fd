using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    public interface IWindowsCommandRunner
    {
        Task<CommandResult> Run(string command);
    }
}
