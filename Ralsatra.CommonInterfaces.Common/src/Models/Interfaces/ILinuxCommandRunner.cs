using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    public interface ILinuxCommandRunner
    {
        Task<CommandResult> Run(string command);
    }
}
