/*
 * Reads details of the instrument's network adapters through System.Net.NetworkInformation. Each
 * static method takes the first adapter of the wanted type from the operating system's list,
 * throws InvalidOperationException if there is none, and returns values through out parameters.
 * Values the adapter lacks come back as empty strings. The two methods share no state and can be
 * called in any order.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Talbetra.Flash.Common.Connectivity
{
    public class NetworkInfo
    {
        public static String GetWirelessNetworkDeviceName(out string ipAddress)
        {
            var allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // The predicate checks only the adapter type, so a disabled Wi-Fi adapter can be
            // chosen, and any later wireless adapters are ignored.
            var inetInterface = allInterfaces.FirstOrDefault(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
            if (inetInterface == null)
                throw new InvalidOperationException("there is no wifi device connected to this instrument");

            var ipProperties = inetInterface.GetIPProperties();
            // Only IPv4 addresses count, so an adapter that has only IPv6 addresses yields an
            // empty ipAddress.
            var ipAddr = ipProperties.UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
            ipAddress = ipAddr == null ? string.Empty : ipAddr.Address.ToString();

            return inetInterface.Name;
        }

        public static void GetWiredConnection(out String name, out String macAddress, out String ipv4Address, out String subnetMask, out String defaultGateway, out String dnsServer)
        {
            var allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            var inetInterface = allInterfaces.FirstOrDefault(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
            if (inetInterface == null)
                throw new InvalidOperationException("there is no ethernet device connected to this instrument");

            name = inetInterface.Name;

            var macBytes = inetInterface.GetPhysicalAddress().GetAddressBytes();
            // Each byte becomes two uppercase hex digits joined by hyphens, so bytes 0x00, 0x1A,
            // 0x2B give "00-1A-2B".
            macAddress = String.Join("-", macBytes.Select(b => b.ToString("X2")));

            // Every out parameter must be assigned before the method returns, so these start empty
            // in case no IPv4 address is found below.
            ipv4Address = String.Empty;
            subnetMask = String.Empty;            
            var ipProperties = inetInterface.GetIPProperties();
            var ipAddr = ipProperties.UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
            if (ipAddr != null)
            {
                ipv4Address = ipAddr.Address.ToString();
                subnetMask = ipAddr.IPv4Mask.ToString();
            }

            // Only the first DNS server and gateway are reported, and these are not filtered to
            // IPv4.
            var dnsAddr = ipProperties.DnsAddresses.FirstOrDefault();
            dnsServer = dnsAddr != null ? dnsAddr.ToString() : string.Empty;

            var gatewayAddr = ipProperties.GatewayAddresses.FirstOrDefault();
            defaultGateway = gatewayAddr != null ? gatewayAddr.Address.ToString() : string.Empty;
        }
    }
}
