/*
 * Contract that returns a list of IPv4 addresses as strings.
 */
using System.Collections.Generic;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces
{
    public interface INetworkService
    {
        IList<string> GetAllIPv4Addresses();
    }
}
