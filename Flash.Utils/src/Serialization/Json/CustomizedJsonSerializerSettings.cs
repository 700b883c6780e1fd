/*
 * Shared JSON settings for request logging: camelCase names, enums written as names, members with
 * default values still written, and delegate and expression properties left out.
 */
using System.Collections.Generic;
using Flash.Utils.Serialization.Json.ContractResolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flash.Utils.Serialization.Json
{
    public static class CustomizedJsonSerializerSettings
    {
        /// <summary>
        /// One static instance serves every caller, so changing its properties changes all later
        /// serialization that uses it.
        /// </summary>
        public static readonly JsonSerializerSettings SettingsForRequestLogger = new JsonSerializerSettings
        {
            ContractResolver = new ContractResolverWithoutDelegates { NamingStrategy = new CamelCaseNamingStrategy() },
            Converters = new List<Newtonsoft.Json.JsonConverter> { new Newtonsoft.Json.Converters.StringEnumConverter() },
            DefaultValueHandling = DefaultValueHandling.Include
        };
    }
}
