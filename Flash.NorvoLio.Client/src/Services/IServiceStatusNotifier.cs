/*
 * Single hook raised when the sign-in service is found to be down.
 */
namespace Flash.NorvoLio.Client.Services
{
    public interface IServiceStatusNotifier
    {
        void NotifyNorvoLioIsDown();
    }
}
