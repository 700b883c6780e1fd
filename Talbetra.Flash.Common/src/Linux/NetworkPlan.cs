/*
 * Root object of the netplan YAML file.
 */
namespace Talbetra.Flash.Common.Linux {
	using System.Collections.Generic;

	public class NetworkPlan {
		public Network Network { get; set; }

		/// <summary>
		/// Builds a version 2 plan for the networkd renderer that holds exactly one Ethernet entry,
		/// keyed by name.
		/// </summary>
		public static NetworkPlan CreateNewEthernet(string name, NetworkInterface networkInterface) {
			return new NetworkPlan {
				Network = new Network {
					Version = 2,
					Renderer = "networkd",
					Ethernets = new Dictionary<string, NetworkInterface> {
						[name] = networkInterface
					}
				}
			};
		}
	}
}
