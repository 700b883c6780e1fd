/*
 * Holds the details of one wireless network as read-only values. The constructor copies its
 * arguments into properties with private setters, so they cannot change after construction.
 */
namespace Talbetra.Flash.Common.Connectivity
{
    public class SsidInfo
    {
        /// <summary>
        /// Arguments are stored exactly as given, with no checks, so null strings and any signal
        /// strength are accepted.
        /// </summary>
        public SsidInfo(string ssid, string bssid, string mode, string rate, int signalStrength, string security, bool active)
        {
            Ssid           = ssid;
            Bssid          = bssid;
            Mode           = mode;
            Rate           = rate;
            SignalStrength = signalStrength;
            Security       = security;
            Active         = active;
        }

        public string Ssid           { get; private set; }
        public string Bssid          { get; private set; }
        public string Mode           { get; private set; }
        public string Rate           { get; private set; }
        public int    SignalStrength { get; private set; }
        public string Security       { get; private set; }
        public bool   Active         { get; private set; }
    }
}
