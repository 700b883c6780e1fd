namespace Ralsatra.CommonInterfaces.Common.Models.Options
{
    /// <summary>
    /// A certificate file (PFX with its password, or PEM/DER), relative paths from the application folder.
    /// </summary>
    public class CertificateLocation
    {
        public string Path { get; set; }

        public string Password { get; set; }
    }
}
