/*
 * Produces the request used to set the service's master address.
 */
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Builders
{
    public interface ISetMasterUrlRequestBuilder
    {
        SetMasterUrlRequest Build();
    }
}
