/*
 * Key strings for software information, grouped in the nested Software class. They are static
 * readonly rather than const, so they can't be used in attribute arguments or switch case labels.
 */
namespace Flash.DataModel.Constants
{
    public static class SuiteConstants
    {

        #region Nested Types

        public static class Software
        {

            #region Fields

            public static readonly string BuildDate = "build-date";
            public static readonly string DownloadUrl = "download-url";
            public static readonly string Name = "software-name";
            public static readonly string Version = "software-version";

            #endregion Fields

        }

        #endregion Nested Types

    }
}
