/*
 * DNS server addresses, the nameservers section of an interface in the netplan YAML.
 */
namespace Talbetra.Flash.Common.Linux {
	using System.Collections.Generic;

	public class NameServers {
		public IList<string> Addresses { get; set; }
	}
}
