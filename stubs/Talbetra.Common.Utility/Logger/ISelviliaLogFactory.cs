// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
namespace Talbetra.Common.Utility.Logger
{
    public interface ISelviliaLogFactory
    {
        ISelviliaLogger GetLogger();

        ISelviliaLogger GetLogger(string id);
    }
}
