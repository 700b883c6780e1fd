/*
 * Lets a component report its resource state: GetResourceStatus returns a snapshot with a name,
 * availability and recovery flags, and descriptive resource strings.
 */
namespace Talbetra.Flash.Common.Resources
{
    public interface IResource
    {
        IResourceStatus GetResourceStatus();
    }

    public interface IResourceStatus
    {
        string Name { get; }
        bool Available { get; }
        bool Recovered { get; }
        string ResourceRequired { get; }
        string AdditionalResourceRequired { get; }
        string ResourceFree { get; }
        string CurrentResourceInfo { get; }
    }
}
