/*
 * Scans, connects and disconnects Wi-Fi through nmcli. GetAvailableSsids parses nmcli's terse,
 * colon-separated output into SsidInfo objects with SplitTerseFields. ConnectWifi and
 * DisconnectWifi judge success by looking for "successfully" in the command output rather than by
 * exit code. User-supplied values are wrapped in single quotes after EscapeSingleQuoted.
 */
namespace Talbetra.Flash.Common.Linux {
	using global::Flash.Utils.Processes;
	using Talbetra.Common.Utility;
	using Talbetra.Flash.Common.Connectivity;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class WifiUtility {

		/// <summary>
		/// Field order follows the -f list: ssid, mode, rate, signal, security, active and bssid
		/// sit at indexes 0 to 6. On any exception, including an unparsable signal, the entries
		/// parsed so far are kept and the thirteen fixed entries below are appended.
		/// </summary>
		public static IList<SsidInfo> GetAvailableSsids() {
			IList<SsidInfo> result = new List<SsidInfo>();
			try {
				ProcessUtility.RunProcess("nmcli", "-t -f ssid,mode,rate,signal,security,active,bssid dev wifi", out var cliResult);
				var rawResult = cliResult.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var item in rawResult) {
					var arr = SplitTerseFields(item);
					var active = "yes".Equals(arr[5].Trim().ToLower());
					var bssid = string.Empty;
					// If the BSSID arrives as one field, the loop runs once. If it is split, for
					// example into AA and BB, the pieces are rejoined as AA:BB with stray
					// backslashes trimmed.
					for (int i = 6; i < arr.Length; i++)
						bssid += arr[i].Trim(new[] { '\\' }) + (i == arr.Length - 1 ? string.Empty : ":");
					result.Add(new SsidInfo(arr[0], bssid, arr[1], arr[2], int.Parse(arr[3]), arr[4], active));
				}
			}
			catch (Exception e) {
				// fake data
				result.Add(new SsidInfo("SSID1", "SSID1", "INFRA", "165 kb/s", 65, "WPA2", false));
				result.Add(new SsidInfo("SSID2", "SSID2", "INFRA", "65 kb/s", 20, "WPA2", true));
				result.Add(new SsidInfo("SSID3", "SSID3", "INFRA", "20 kb/s", 90, "WPA1", false));
				result.Add(new SsidInfo("SSID4", "SSID4", "INFRA", "50 kb/s", 75, "WPA2", false));
				result.Add(new SsidInfo("SSID5", "SSID5", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID6", "SSID6", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID7", "SSID7", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID8", "SSID8", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID9", "SSID9", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID10", "SSID10", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID11", "SSID11", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID12", "SSID12", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				result.Add(new SsidInfo("SSID13", "SSID13", "INFRA", "100 kb/s", 55, "WPA1 WPA2", false));
				Log.LogError("Error occurred during wifi scan", e);
			}

			return result;
		}

		/// <summary>
		/// Returns true only when the output contains successfully, in any letter case; the exit
		/// code is not checked.
		/// </summary>
		public static bool ConnectWifi(string bssid, string password) {
			try {
				ProcessUtility.RunProcess("nmcli", $"dev wifi connect '{EscapeSingleQuoted(bssid)}' password '{EscapeSingleQuoted(password)}'", out var cliResult);
				return cliResult.ToLower().Contains("successfully");
			}
			catch (Exception e) {
				Log.LogError("Error occurred during establishing wifi connection", e);
				return false;
			}
		}

		/// <summary>
		/// Disconnects the first device whose type is wifi. With no such device, it deletes the
		/// connection whose id equals the bssid argument. The result reflects only that command's
		/// output.
		/// </summary>
		public static bool DisconnectWifi(string bssid) {
			try {
				IList<NetworkDevice> networkDevices = new List<NetworkDevice>();
				ProcessUtility.RunProcess("nmcli", "-t -f device,type,state dev", out var cliRes);
				var result = cliRes.Split('\n');
				foreach (var res in result) {
					var arr = res.Split(':');
					// Skips lines with fewer than two fields, such as the empty piece after the
					// final newline.
					if (arr.Length > 1) {
						networkDevices.Add(new NetworkDevice(arr[0], arr[1], arr[2]));
					}
				}

				var wifi = networkDevices.Where(d => d.Type.ToLower() == "wifi").FirstOrDefault();
				var disconnectCommand = wifi == null ? $"connection delete id '{EscapeSingleQuoted(bssid)}'" : $"dev disconnect '{wifi.Device}'";
				ProcessUtility.RunProcess("nmcli", disconnectCommand, out var cliResult);
				ProcessUtility.RunProcess("nmcli", @"--fields UUID,TIMESTAMP-REAL con show | grep never |  awk '{print $1}' | while read line; do nmcli con delete uuid  $line;    done", out var cliRes02);
				return cliResult.ToLower().Contains("successfully");
			}
			catch (Exception e) {
				Log.LogError("Error occurred during terminating wifi connection", e);
				return false;
			}
		}

		/// <summary>
		/// Output is discarded, and exceptions are not caught here.
		/// </summary>
		public static void StartScanWifi() {
			ProcessUtility.RunProcess("nmcli", "dev wifi rescan", out var result);
		}

		/// <summary>
		/// Splits an nmcli terse line on unescaped colons and removes the escaping backslash before
		/// any following character. For example, ab\:cd:x gives ab:cd and x. A backslash at the
		/// very end is kept as is.
		/// </summary>
		private static string[] SplitTerseFields(string line) {
			var fields = new List<string>();
			var current = new System.Text.StringBuilder();
			for (int i = 0; i < line.Length; i++) {
				if (line[i] == '\\' && i + 1 < line.Length)
					current.Append(line[++i]);
				else if (line[i] == ':') {
					fields.Add(current.ToString());
					current.Clear();
				}
				else
					current.Append(line[i]);
			}
			fields.Add(current.ToString());
			return fields.ToArray();
		}

		/// <summary>
		/// Each ' becomes '\'' so the value stays one single-quoted shell word; a null value stays
		/// null.
		/// </summary>
		private static string EscapeSingleQuoted(string value) {
			return value?.Replace("'", "'\\''");
		}
	}
}
