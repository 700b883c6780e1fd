using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Core;
using Flash.Features.LowLevel.SuiteConnectionTesting.Core.Notifiers;
using Flash.Features.LowLevel.SuiteConnectionTesting.Core.Worker;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Registrations;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// The Suite connection state and its tests; the sustainer worker (Program) runs the tests.
    /// </summary>
    public static IServiceCollection AddSuiteConnectionTesting(this IServiceCollection services)
    {
        services.AddSingleton<SuiteConnectionStatus>();
        services.AddSingleton<ISuiteConnectionStatusService, SuiteConnectionStatusService>();
        services.AddSingleton<ISuiteConnectionWorkerService, SuiteConnectionWorkerService>();
        services.AddTransient<ISuiteConnectionTestFactory, SuiteConnectionTestFactory>();
        services.AddTransient<IExamineConnectionComponentsService, ExamineConnectionComponentsService>();
        services.AddSingleton<ISuiteConnectionNotifier, SuiteConnectionNotifier>();
        services.AddScoped<ISuiteImportantCommunicationTaskService, SuiteImportantCommunicationTaskService>();
        return services;
    }
}
