using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public static class SettingsLoader
    {
        /// <summary>
        /// The main file, then the further files in order, then environment variables, then the command line.
        /// </summary>
        public static IConfigurationRoot GetConfigurationRoot(string file, IList<string> files, string[] args)
        {
            var builder = new ConfigurationBuilder();
            if (!string.IsNullOrEmpty(file))
            {
                builder.AddJsonFile(file, optional: false, reloadOnChange: false);
            }

            foreach (var extraFile in files ?? new List<string>())
            {
                builder.AddJsonFile(extraFile, optional: true, reloadOnChange: false);
            }

            builder.AddEnvironmentVariables();
            if (args != null)
            {
                builder.AddCommandLine(args);
            }

            return builder.Build();
        }

        /// <summary>
        /// Binds the section named like the type.
        /// </summary>
        public static T Load<T>(IConfiguration configuration) where T : new()
        {
            var settings = new T();
            configuration.GetSection(typeof(T).Name).Bind(settings);
            return settings;
        }
    }
}
