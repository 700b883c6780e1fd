using System.Diagnostics.CodeAnalysis;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Infrastructure.DeviceAdapters.Registrations
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the factories that build the camera and the barcode scanner from their settings.
        /// </summary>
        public static IServiceCollection AddDeviceAdapters(this IServiceCollection services)
        {
            services.AddSingleton<ICameraFactory, CameraFactory>();
            services.AddSingleton<IBarcodeScannerFactory, BarcodeScannerFactory>();

            return services;
        }
    }
}
