/*
 * Checks suite connection settings. Validate runs all three checks (host, instrument path and
 * port) and throws one SuiteConnectionSettingException with SuiteUrlIncorrect if any of them
 * fails. A blank host or path throws at once with a message naming the field. Every pattern is
 * built per call and matched with IgnoreCase.
 */
using System.Text.RegularExpressions;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Validators
{
    public class SuiteConnectionSettingsValidator
    {
        /// <summary>
        /// Accepts paths such as "instrument/v2/"; the version digits and the trailing slash are
        /// required.
        /// </summary>
        private const string INSTRUMENT_REGEX = "^instrument/v\\d+/$";
        private const string POSSIBLE_IP_ADDRESS_REGEX = @"^(\d+\.)*\d+$";
        private const string IP_VALIDATION_REGEX =
            @"^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";

        private const string SINGLE_WORD_REGEX = @"^[\w-]+$";
        private const string SINGLE_WORD_HOSTNAME_REGEX = "^(localhost|simulation)$";
        /// <summary>
        /// Labels of letters, digits and underscores joined by single hyphens, then optional
        /// dot-separated labels, then an optional slash-separated path; no label or path segment
        /// may start with a hyphen.
        /// </summary>
        private const string HOST_REGEX = @"^(?!-)[A-Za-z0-9_]{1,256}(?:-[A-Za-z0-9_]{1,256})*(?:\.(?!-)[A-Za-z0-9]+(?:-[A-Za-z0-9]+)*)*(?:\/(?![-\/])[A-Za-z0-9_]+(?:-[A-Za-z0-9_]+)*(?:\/(?![-\/])[A-Za-z0-9_]+(?:-[A-Za-z0-9_]+)*)*)?$";

        public void Validate(string address, string instrumentPath, int? portNumber)
        {
            var validAddress = ValidateHostName(address, "Host");
            var validInstrumentPath = ValidateWithRegex(instrumentPath, INSTRUMENT_REGEX, "InstrumentPath");
            var validPortNumber = PortValidator(portNumber);
            if (!validAddress || !validInstrumentPath || !validPortNumber)
            {
                throw new Suite.SuiteConnectionSettingException("SuiteConnectionSettings are incorrect", ServiceResponseCode.SuiteUrlIncorrect);
            }
        }

        public void ValidateUrl(string url)
        {
            // Only checks that a URL is present; its form is not examined.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new Suite.SuiteConnectionSettingException("Suite url is required",
                    ServiceResponseCode.SuiteUrlIncorrect);
            }
        }

        private bool ValidateHostName(string input, string field)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new Suite.SuiteConnectionSettingException($"Suite {field} is required",
                    ServiceResponseCode.SuiteUrlIncorrect);
            }

            var regSingleWord = new Regex(SINGLE_WORD_REGEX, RegexOptions.IgnoreCase);
            // A single word with no dots is accepted only as localhost or simulation, so "server1"
            // fails.
            if (regSingleWord.IsMatch(input))
            {
                var regLocalhosts = new Regex(SINGLE_WORD_HOSTNAME_REGEX, RegexOptions.IgnoreCase);
                return regLocalhosts.IsMatch(input);
            }

            var regPossibleIP = new Regex(POSSIBLE_IP_ADDRESS_REGEX, RegexOptions.IgnoreCase);
            // Input made only of digits and dots must be a four-part IPv4 address with each part
            // from 0 to 255; three parts, or a part above 255, fails here instead of falling
            // through to the host pattern.
            if (regPossibleIP.IsMatch(input))
            {
                var regIP = new Regex(IP_VALIDATION_REGEX, RegexOptions.IgnoreCase);
                return regIP.IsMatch(input);
            }

            var regexHost = new Regex(HOST_REGEX, RegexOptions.IgnoreCase);
            return regexHost.IsMatch(input);
        }

        private bool ValidateWithRegex(string input, string regexPattern, string field)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new Suite.SuiteConnectionSettingException($"Suite {field} is required",
                    ServiceResponseCode.SuiteUrlIncorrect);
            }

            var reg = new Regex(regexPattern, RegexOptions.IgnoreCase);
            return reg.IsMatch(input);
        }

        private bool PortValidator(int? portNumber)
        {
            // A null port compares false and fails; valid ports run from 1 to 65535.
            return portNumber > 0 && portNumber <= 65535;
        }
    }
}
