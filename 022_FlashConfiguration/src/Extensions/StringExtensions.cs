using System.IO;

namespace Flash.Configuration.Extensions
{
    public static class StringExtensions
    {
        public static string GetConfigFileNameWithoutExtension(this string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return filePath;
            }

            string filePathWithoutVar = filePath.Replace(".var", string.Empty);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePathWithoutVar);
            return fileNameWithoutExtension;
        }
    }
}
