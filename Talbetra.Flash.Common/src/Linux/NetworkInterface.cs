/*
 * Per-interface netplan settings; camelCase naming maps these properties to keys such as dhcp4 and
 * gateway4.
 */
namespace Talbetra.Flash.Common.Linux {
	public class NetworkInterface {
		public bool Dhcp4 { get; set; }

		public string[] Addresses { get; set; }

		public string Gateway4 { get; set; }

		public NameServers Nameservers { get; set; }
	}
}
