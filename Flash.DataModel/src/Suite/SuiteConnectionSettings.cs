/*
 * Keeps the suite address as one https URL and converts between that URL and a SuiteConfiguration
 * of host, instrument path and port. Building from a configuration validates the parts and joins
 * them. ToServicePayload validates the URL and splits it back. BaseUrl keeps only scheme, host and
 * port.
 */
using System;
using Flash.Common.Configuration;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Service;
using Flash.DataModel.Validators;
using Newtonsoft.Json;

namespace Flash.DataModel.Suite;

public class SuiteConnectionSettings : ConfigJson<SuiteConnectionSettings>
{
    private const string SCHEME = "https";

    private readonly SuiteConnectionSettingsValidator _suiteConnectionSettingsValidator;

    public SuiteConnectionSettings()
    {
        _suiteConnectionSettingsValidator = new SuiteConnectionSettingsValidator();
    }

    /// <summary>
    /// Chains to the parameterless constructor so the validator exists before Validate runs. A null
    /// configuration throws with SUITE_CONNECTION_SETTING_ERROR.
    /// </summary>
    public SuiteConnectionSettings(SuiteConfiguration config)
        : this()
    {
        if (config == null)
        {
            throw new SuiteConnectionSettingException("Suite configuration missing",
                ServiceResponseCode.SUITE_CONNECTION_SETTING_ERROR);
        }

        _suiteConnectionSettingsValidator.Validate(config.Host, config.InstrumentPath, config.PortNumber);
        Url = GetSuiteAddress(config.Host, config.InstrumentPath, config.PortNumber);
    }

    /// <summary>
    /// Required.Always makes deserialization fail when the SuiteUrl key is missing or null.
    /// </summary>
    [JsonProperty("SuiteUrl", Required = Required.Always)]
    public string Url { get; set; }

    public string BaseUrl
    {
        get
        {
            SplitUrl(Url, out var host, out var instrumentPath, out var portNumber);
            // The path is dropped and the builder's default path "/" is used, so a URL with host
            // H, port 8443 and path /inst becomes https with host H, port 8443 and a lone trailing
            // slash.
            return new UriBuilder(SCHEME, host, portNumber)
                .Uri.OriginalString;
        }
    }

    public static void SplitUrl(string url, out string host, out string instrumentPath, out int portNumber)
    {
        var uriBuilder = new UriBuilder(url);
        host = uriBuilder.Host;
        var instrumentPathStartWithBackslash = uriBuilder.Path;
        // Path always starts with a slash, which is cut off. A URL with no path gives "/" and
        // therefore an empty instrument path. A URL without a scheme is read as http.
        instrumentPath = instrumentPathStartWithBackslash[1..instrumentPathStartWithBackslash.Length];
        portNumber = uriBuilder.Port;
    }

    public SuiteConfiguration ToServicePayload()
    {
        _suiteConnectionSettingsValidator.ValidateUrl(Url);
        SplitUrl(Url, out var host, out var instrumentPath, out var portNumber);
        return new SuiteConfiguration
        {
            InstrumentPath = instrumentPath,
            Host = host,
            PortNumber = portNumber
        };
    }

    private static string GetSuiteAddress(string host, string instrumentPath, int portNumber)
    {
        // Host H, path inst and port 8443 give https, host H, port 8443 and path /inst; the
        // builder adds the slash before the path.
        var suiteLinkageBuilder = new UriBuilder(SCHEME, host, portNumber, instrumentPath);
        return suiteLinkageBuilder.Uri.OriginalString.Replace("http:", "https:");
    }
}
