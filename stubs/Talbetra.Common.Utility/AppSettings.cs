// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     The program's own properties: AppSettings.properties beside the program (absent: all defaults).
    /// </summary>
    public class AppSettings : PropertyFile
    {
        private static AppSettings _instance;

        private AppSettings() : base(System.IO.Path.Combine(AppContext.BaseDirectory, "AppSettings.properties"))
        {
        }

        public static AppSettings Instance => _instance ??= new AppSettings();
    }
}
