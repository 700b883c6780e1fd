namespace ConsoleTool.Core.Interfaces;

using System.Threading.Tasks;

public interface ICommand
{
    Task ExecuteAsync();
}
