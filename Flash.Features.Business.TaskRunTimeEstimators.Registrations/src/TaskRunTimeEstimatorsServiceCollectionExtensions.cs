using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Core;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Imaging;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;
using Microsoft.Extensions.DependencyInjection;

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
        services.AddSingleton<IThermocycleTimeEstimator, ThermocycleTimeEstimator>();
        services.AddSingleton<IImagingTimeEstimator, ImagingTimeEstimator>();
        services.AddSingleton<ITaskRunTimeEstimator, TaskRunTimeEstimator>();
        services.AddSingleton<IPlatesScheduleEstimatorService, PlatesScheduleEstimatorService>();
        return services;
    }
}
