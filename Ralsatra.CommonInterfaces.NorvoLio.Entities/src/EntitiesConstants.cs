/*
 * Shared string constants for a fixed client id, role names, scope names and setting keys, so
 * every part of the server refers to the same literals.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities
{
    [ExcludeFromCodeCoverage]
    public static class EntitiesConstants
    {
        /// <summary>
        /// Because the value is const, it is copied into each assembly that uses it at compile
        /// time, so changing it requires rebuilding those assemblies.
        /// </summary>
        public const string APP_CLIENT_ID = "efabc0df-0b12-4258-9e6e-f68056b8a56b";

        /// <summary>
        /// Every value except PREFIX equals its member name. Role names have a unique index in the
        /// model, so each name can be stored only once.
        /// </summary>
        public static class Roles
        {
            public const string PREFIX = "GLOBAL";
            public const string CLIENTS_READ = "CLIENTS_READ";
            public const string CLIENTS_MANAGE = "CLIENTS_MANAGE";
            public const string USERS_READ = "USERS_READ";
            public const string USERS_MANAGE = "USERS_MANAGE";
            public const string USERS_ACTIVATION = "USERS_ACTIVATION";
            public const string USERS_DELETE = "USERS_DELETE";
            public const string ROLES_READ = "ROLES_READ";
            public const string ROLES_MANAGE = "ROLES_MANAGE";
            public const string ROLES_DELETE = "ROLES_DELETE";
            public const string ROLE_GROUPS_READ = "ROLE_GROUPS_READ";
            public const string ROLE_GROUPS_MANAGE = "ROLE_GROUPS_MANAGE";
            public const string ROLE_GROUPS_DELETE = "ROLE_GROUPS_DELETE";
            public const string SETTINGS_MANAGE = "SETTINGS_MANAGE";
            public const string LOGS_READ = "LOGS_READ";
            public const string LOGS_POLICIES_MANAGE = "LOGS_POLICIES_MANAGE";

            public const string PREVENT_USER_LOCK_OUT = "PREVENT_USER_LOCK_OUT";
            public const string PREVENT_USER_PASSWORD_EXPIRATION = "PREVENT_USER_PASSWORD_EXPIRATION";
        }

        /// <summary>
        /// Scope names are lower case, unlike the role names, and profile matches the standard
        /// OpenID Connect scope of that name.
        /// </summary>
        public static class Scopes
        {
            public const string APPLICATION = "application";
            public const string IDENTITY_SETUP = "identity_setup";
            public const string SUPPORT_PACKAGE = "support_package";

            public const string PROFILE = "profile";
            public const string ROLES = "roles";
        }

        /// <summary>
        /// Setting keys are kebab-case strings. Setting.Key is required and unique in the model, so
        /// each key can name at most one stored setting row.
        /// </summary>
        public static class Settings
        {
            public const string MASTER_CERTIFICATE_CA_THUMBPRINT = "master-certificate-ca-thumbprint";
            public const string MASTER_HOST_KEY = "master-identity-host";
            public const string MASTER_HTTP_PORT_KEY = "master-identity-http-port";
            public const string MASTER_HTTPS_PORT_KEY = "master-identity-https-port";

            public const string USER_LOCKED_OUT_INTERVAL_KEY = "user-locked-out-interval";
            public const string USER_INCORRECT_ATTEMPTS_COUNT_KEY = "user-incorrect-attempts-count";
            public const string USER_CACHE_DAYS_TO_LIVE_KEY = "user-cache-days-to-live";
            public const string ENABLE_UDP_DISCOVERY_KEY = "enable-udp-discovery";
            public const string PASSWORD_EXPIRATION_KEY = "password-expiration";
            public const string ENABLE_PASSWORD_EXPIRATION_KEY = "enable-password-expiration";
        }
    }
}
