/*
 * Reads lockout, master-server and log-rollover settings through SettingsHelper, using the
 * SqliteConnection it is given. Lockout values are returned to the caller. Master-server and
 * log-rollover values are passed on to MasterUrlManager.Set and LogRolloverPolicyManager.Set
 * instead of being returned.
 */
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Microsoft.Data.Sqlite;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic
{
    [ExcludeFromCodeCoverage]
    public static class SettingsManager
    {
        /// <summary>
        /// Both values are parsed with int.Parse, which throws when the stored text is not a whole
        /// number. The tuple order differs from the order of the keys in the request: the
        /// locked-out interval comes first and the attempts count second. For example, "15" and "5"
        /// return (15, 5).
        /// </summary>
        public static (int lockoutTimeoutInMinutes, int lockoutMaxNumberOfFailAttempts) GetLockoutSettings(
            SqliteConnection connection)
        {
            const string incorrectAttemptsCountKey = "user-incorrect-attempts-count";
            const string lockedOutIntervalKey = "user-locked-out-interval";

            var settings = SettingsHelper.GetSettings(connection, new[]
            {
                incorrectAttemptsCountKey, lockedOutIntervalKey
            });

            // The lockout timeout is taken from the "user-locked-out-interval" key, and the
            // maximum number of failed attempts from "user-incorrect-attempts-count".
            var lockedOutInterval = int.Parse(settings[lockedOutIntervalKey]);
            var incorrectAttemptsCount = int.Parse(settings[incorrectAttemptsCountKey]);

            return (lockedOutInterval, incorrectAttemptsCount);
        }

        public static void SetMasterSettings(SqliteConnection connection)
        {
            const string masterIdentityHostKey = "master-identity-host";
            const string masterIdentityHttpsPortKey = "master-identity-https-port";
            const string masterIdentityHttpPortKey = "master-identity-http-port";
            const string masterCertificateCaThumbprintKey = "master-certificate-ca-thumbprint";

            var settings = SettingsHelper.GetSettings(connection, new[]
            {
                masterIdentityHostKey,
                masterIdentityHttpsPortKey,
                masterIdentityHttpPortKey,
                masterCertificateCaThumbprintKey
            });

            // The ports are optional. int.TryParse returns false for null, empty or non-numeric
            // text, which leaves the port null rather than throwing. For example, an HTTPS port of
            // "443" and an empty HTTP port give HttpsPortNumber 443 and HttpPortNumber null.
            int? masterIdentityHttpsPort = null;
            int? masterIdentityHttpPort = null;
            if (int.TryParse(settings[masterIdentityHttpsPortKey], out int masterIdentityHttpsPortValue))
            {
                masterIdentityHttpsPort = masterIdentityHttpsPortValue;
            }
            if (int.TryParse(settings[masterIdentityHttpPortKey], out int masterIdentityHttpPortValue))
            {
                masterIdentityHttpPort = masterIdentityHttpPortValue;
            }
            // The host and CA thumbprint are passed through as stored, without parsing or checks.
            var masterIdentityHost = settings[masterIdentityHostKey];
            var masterCertificateCaThumbprint = settings[masterCertificateCaThumbprintKey];

            MasterUrlManager.Set(new MasterUrlSetting
            {
                Host = masterIdentityHost,
                HttpPortNumber = masterIdentityHttpPort,
                HttpsPortNumber = masterIdentityHttpsPort
            }, masterCertificateCaThumbprint);
        }

        public static void SetLogRolloverPoliciesSettings(SqliteConnection connection)
        {
            LogRolloverPolicyViewModel logPoliciesSettings = SettingsHelper.GetLogRolloverPolicies(connection);
            // When SettingsHelper returns no policy, LogRolloverPolicyManager.Set is not called,
            // so whatever it already holds stays in place.
            if (logPoliciesSettings is not null)
            {
                LogRolloverPolicyManager.Set(logPoliciesSettings);
            }
        }
    }
}
