/*
 * Reads and writes the netplan configuration for one Ethernet interface and applies it.
 * SetLanConfiguration builds a NetworkPlan, serializes it to camelCase YAML and writes it through
 * ElevatedCommandUtility. GetLanConfiguration parses the same file back. Apply runs netplan apply,
 * so a saved change takes effect only after Apply is called.
 */
namespace Talbetra.Flash.Common.Linux {
	using global::Flash.Common.ServiceResponse;
	using global::Flash.Utils.Processes;
	using Talbetra.Common.Utility;
	using Talbetra.Flash.Common.Serializer;
	using System;
	using System.IO;
	using YamlDotNet.Serialization;

	public class LanUtility {
		private const string Directory = "/etc/netplan";

		private const string FileName = "01-netcfg.yaml";

		private static readonly ISerializer Serializer = new SerializerBuilder()
			.WithNamingConvention(new YamlCamelCaseNamingConvention())
			.Build();

		/// <summary>
		/// Unknown YAML keys are skipped instead of failing the parse, so a file with extra
		/// settings still loads.
		/// </summary>
		private static readonly IDeserializer Deserializer = new DeserializerBuilder()
			.IgnoreUnmatchedProperties()
			.WithNamingConvention(new YamlCamelCaseNamingConvention())
			.Build();

		/// <summary>
		/// Replaces the whole file with a plan holding only this interface, so any other interfaces
		/// in it are dropped. Every failure returns SaveConfigurationFailed, and success returns
		/// Ok.
		/// </summary>
		public static ServiceResponseCode SetLanConfiguration(string interfaceName, NetworkInterface networkInterface) {
			var dir = new DirectoryInfo(Directory);
			if (!dir.Exists) {
				var exitCode = dir.CreateElevated();
				if (exitCode != 0) {
					Log.LogError($"Error occurred during creating directory '{Directory}'");
					return ServiceResponseCode.SaveConfigurationFailed;
				}
			}

			var filePath = Path.Combine(Directory, FileName);
			var networkPlan = NetworkPlan.CreateNewEthernet(interfaceName, networkInterface);
			try {
				string yaml = Serializer.Serialize(networkPlan);
				var writeExitCode = ElevatedCommandUtility.FileWriteAllText(filePath, yaml);
				if (writeExitCode != 0) {
					Log.LogError($"Error occurred during writing to file '{filePath}'");
					return ServiceResponseCode.SaveConfigurationFailed;
				}
			}
			catch (Exception e) {
				Log.LogError($"Error occurred during writing to file '{filePath}'", e);
				return ServiceResponseCode.SaveConfigurationFailed;
			}

			return ServiceResponseCode.Ok;
		}

		/// <summary>
		/// Returns null when the file is missing, cannot be parsed, or has no entry for
		/// interfaceName. Read errors from ReadAllText are not caught.
		/// </summary>
		public static NetworkInterface GetLanConfiguration(string interfaceName) {
			var filePath = Path.Combine(Directory, FileName);
			if (!File.Exists(filePath)) {
				return null;
			}
			string contents = File.ReadAllText(filePath);
			try {
				var networkPlan = Deserializer.Deserialize<NetworkPlan>(contents);
				if (networkPlan?.Network?.Ethernets != null && networkPlan.Network.Ethernets.ContainsKey(interfaceName)) {
					return networkPlan.Network.Ethernets[interfaceName];
				}
			}
			catch(Exception e) {
				Log.LogError($"Error occurred during deserializing file '{filePath}'", e);
			}
			return null;
		}

		public static ServiceResponseCode Apply() {
			// Starting at -1 makes an exception from RunProcessAsSuperUser end in
			// ApplyLanConfigFailed.
			var exitCode = -1;
			var stdout = "";
			try {
				exitCode = ProcessUtility.RunProcessAsSuperUser("netplan", "apply", out stdout);
			}
			catch(Exception e) {
				Log.LogError($"Error occurred when trying to apply new LAN configuration. (running process 'netplan apply')", e);
			}
			finally {
				// Runs even when the process call throws, and then logs an empty output.
				Log.LogVerbose($"netplan output: {stdout}");
			}
			return exitCode == 0 ? ServiceResponseCode.Ok : ServiceResponseCode.ApplyLanConfigFailed;
		}
	}
}
