using Microsoft.Extensions.Hosting;

namespace Ralsatra.CommonInterfaces.Common.Extensions
{
    public static class HostBuilderExtensions
    {
        /// <summary>
        /// Runs as a systemd or Windows service when started by one; as a console program otherwise.
        /// </summary>
        public static IHostBuilder AsAService(this IHostBuilder builder)
        {
            return builder.UseSystemd().UseWindowsService();
        }
    }
}
