using System.Threading.Tasks;

namespace Flash.DataModel.Modules;

/// <summary>
/// A business command; the modules it runs on are booked by it.
/// </summary>
public interface ICommand
{
    Task RunAsync();
}
