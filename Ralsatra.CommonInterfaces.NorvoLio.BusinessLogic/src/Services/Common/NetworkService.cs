/*
 * Collects the names and IPv4 addresses by which this machine can be reached. It first adds the
 * DNS entries for its own host name and for "localhost", then the unicast IPv4 addresses of every
 * network interface whose status is Up. Duplicates are removed at the end.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common
{
    [ExcludeFromCodeCoverage(Justification = "Not able to unit test network interfaces")]
    public class NetworkService : INetworkService
    {
        private const string LOCALHOST = "localhost";

        public IList<string> GetAllIPv4Addresses()
        {
            var addresses = new List<string>();
            PopulateAddresses(Dns.GetHostName(), addresses);
            PopulateAddresses(LOCALHOST, addresses);

            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var n in networkInterfaces)
            {
                // Interfaces that are down, testing or in any other non-Up state contribute no
                // addresses.
                if (n.OperationalStatus == OperationalStatus.Up)
                {
                    var ipProperty = n.GetIPProperties();
                    foreach (var ip in ipProperty.UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            addresses.Add(ip.Address.ToString());
                        }
                    }
                }
            }

            return addresses.Distinct().ToList();
        }

        /// <summary>
        /// Adds the queried name itself, the resolved host name, any aliases and the entry's IPv4
        /// addresses; IPv6 addresses are skipped. An empty name adds nothing. If a name fails to
        /// resolve, GetHostEntry throws before anything is added to the list.
        /// </summary>
        private static void PopulateAddresses(string hostName, List<string> addressesList)
        {
            if (!string.IsNullOrEmpty(hostName))
            {
                var hostEntry = Dns.GetHostEntry(hostName);
                addressesList.Add(hostName);
                addressesList.Add(hostEntry.HostName);
                if (hostEntry.Aliases.Any())
                {
                    addressesList.AddRange(hostEntry.Aliases);
                }

                var anyIpv4EntryAddresses = hostEntry.AddressList
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString());
                addressesList.AddRange(anyIpv4EntryAddresses);
            }
        }
    }
}
