using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Core;
using Flash.Features.LowLevel.AutoFocus.Core.Computers;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.AutoFocus.Registrations;

public static class AutoFocusServiceCollectionExtensions
{
    /// <summary>
    /// The camera's autofocus (used by the imaging command and the imager calibration), its focus score,
    /// its settings read from the imaging settings and the saving of its frames.
    /// </summary>
    public static IServiceCollection AddAutoFocus(this IServiceCollection services)
    {
        services.AddSingleton<AutoFocusParameters>();
        services.AddSingleton<IFocusScoring, FocusScoreComputer>();
        services.AddSingleton<IAutoFocusImageSavingService, AutoFocusImageSavingService>();
        services.AddSingleton<ICameraAutoFocusService, CameraAutoFocusService>();
        return services;
    }
}
