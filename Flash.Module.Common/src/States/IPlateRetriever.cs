/*
 * Contract for a component that readies itself for its next plate retrieval.
 */
namespace Flash.Module.Common.States
{
    public interface IPlateRetriever
    {
        void PrepareForNextRetrieve();
    }
}
