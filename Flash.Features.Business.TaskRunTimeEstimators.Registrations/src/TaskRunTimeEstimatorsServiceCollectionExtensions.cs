using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Core;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Imaging;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Registrations;

public static class TaskRunTimeEstimatorsServiceCollectionExtensions
{
    public static IServiceCollection AddTaskRunTimeEstimators(this IServiceCollection services)
    {
        services.AddSingleton<PrimerRollerEstimationParameters>();
        services.AddSingleton<ThermocycleEstimationParameters>();
        services.AddSingleton<ImagingEstimationParameters>();
        services.AddSingleton<SchedulerParameters>();
        services.AddSingleton<IPrimeAndRollTimeEstimator, PrimeAndRollTimeEstimator>();
        // the thermocycler modules take it too (their registration asks for it, if there is one)
        services.TryAddSingleton<IOverUndershootFunction, OverUndershootFunction>();
        services.AddSingleton<IThermocycleTimeEstimator, ThermocycleTimeEstimator>();
        services.AddSingleton<IImagingTimeEstimator, ImagingTimeEstimator>();
        services.AddSingleton<ITaskRunTimeEstimator, TaskRunTimeEstimator>();
        services.AddSingleton<IPlatesScheduleEstimatorService, PlatesScheduleEstimatorService>();
        return services;
    }
}
