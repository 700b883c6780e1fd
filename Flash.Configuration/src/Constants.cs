/*
 * Shared enums and string constants for directories, file extensions, message names, suite URL
 * markers and NorvoLio login keys and scopes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Configuration;
/// <summary>
/// StringEnumConverter makes this enum read and write as member names such as "Ascending" rather
/// than as numbers.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ImagingChannelOrder
{
    Ascending,
    Descending
}

[JsonConverter(typeof(StringEnumConverter))]
public enum ImagingChannelSort
{
    AFOffset,
    Position
}

/// <summary>
/// This enum has no StringEnumConverter, so Newtonsoft.Json writes its values as integers by
/// default.
/// </summary>
public enum HmiLedEvent
{
    PlateEmpty,
    PlateFinished,
    PlateError,
    PlateLoaded,
    Extracted,
    LatchingError,
    MaintenanceMode
}

public static class Constants
{
    public const string UPDATE_DIRECTORY = "update";
    public const string WEB_UI_DIRECTORY = "html";
    public const string LIFETIME_CONTENT_DIRECTORY = "Content";
    public const string STORAGE_SINGLE_CAPTURE_DIRECTORY = "Storage/SingleCapture";
    public const string CSW_BUTTON_DRAWER_PRESSED_ON_UI = "CswButtonDrawerPressedOnUi";
    public const string FILE_EXTENSION_JSON = ".json";
    public const string FILE_EXTENSION_SEQUENCE = ".sequence";
    public const string FILE_EXTENSION_SIM_JSON = ".sim.json";
    public const string FILE_EXTENSION_VAR_JSON = ".var.json";
    public const string HARDWARE_DIAGNOSTICS_EXT = ".txt";
    public const string HARDWARE_DIAGNOSTICS_FILE = "HardwareDiagnostics";
    /// <summary>
    /// This regex matches an uppercase letter, any one character, an uppercase letter, then a
    /// digit; it is not anchored, so it can match inside a longer string.
    /// </summary>
    public const string INSTRUMENT_VERSION_AND_TYPE_PATTERN = @"[A-Z].{1}[A-Z]{1}[\d]"; // regex                
    /// <summary>
    /// This aliases HARDWARE_DIAGNOSTICS_EXT, so changing that constant also changes this
    /// extension.
    /// </summary>
    public const string NORVOLIO_OLD_LOG_FILE_NAME_EXTENSION = HARDWARE_DIAGNOSTICS_EXT;
    public const string NORVOLIO_NEW_LOG_FILE_EXTENSION = ".csv";
    public const string NORVOLIO_LOG_FILE_NAME_PREFIX = "norvolio_log";
    /// <summary>
    /// Built from the prefix at compile time, this yields "norvolio_log_db_".
    /// </summary>
    public const string NORVOLIO_LOG_FILE_NAME_PREFIX_FOR_LOGS_FROM_DB = $"{NORVOLIO_LOG_FILE_NAME_PREFIX}_db_";
    public const string SIGNALR_MESSAGE_NAME = "ApiMessageBusMessageReceived";
    public const string SUITE_LOCALHOST_URL = "localhost";
    public const string SUITE_SIMULATION_URL = "simulation";

    public static class NorvoLio
    {
        public static class DictionaryKeys
        {
            /// <summary>
            /// Key strings spelled like OAuth 2.0 token request fields such as client_id and
            /// grant_type.
            /// </summary>
            public const string CLIENT_ID = "client_id";
            public const string CLIENT_SECRET = "client_secret";
            public const string SCOPE = "scope";
            public const string GRANT_TYPE = "grant_type";
            public const string USERNAME = "username";
            public const string PASSWORD = "password";
            public const string REFRESH_TOKEN = "refresh_token";
        }

        public static class Scopes
        {
            public const string APPLICATION = "application";
            public const string IDENTITY = "identity_setup";
            public const string REFRESH_TOKEN = "refresh_token";
            public const string SUPPORT_PACKAGE = "support_package";
            /// <summary>
            /// Several scopes are packed into one string and separated by spaces.
            /// </summary>
            public const string USER = "profile roles offline_access";
        }
    }
}
