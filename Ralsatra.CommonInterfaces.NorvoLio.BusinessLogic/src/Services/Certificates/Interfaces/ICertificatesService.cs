namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates.Interfaces
{
    public interface ICertificatesService
    {
        /// <summary>
        /// Makes a new root CA and a server certificate signed by it, in the configured files (used from the next start).
        /// </summary>
        void Regenerate();
    }
}
