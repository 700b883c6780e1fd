/*
 * One row of nmcli's device listing (device, type, state), set once through the constructor and
 * read-only afterwards.
 */
namespace Talbetra.Flash.Common.Linux {
	public class NetworkDevice {
		public NetworkDevice(string device, string type, string state) {
			Device = device;
			Type = type;
			State = state;
		}

		public string Device { get; private set; }

		public string Type { get; private set; }

		public string State { get; private set; }
	}
}
