/*
 * Top-level network section of the netplan YAML, with interfaces keyed by name under ethernets.
 */
namespace Talbetra.Flash.Common.Linux {
	using System.Collections.Generic;

	public class Network {
		public int Version { get; set; }

		public string Renderer { get; set; }

		public Dictionary<string, NetworkInterface> Ethernets { get; set; }
	}
}
