using Flash.DataModel.Suite;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Core;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Infrastructure.Messaging.Registrations;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SignalRMessaging.Registrations;
using Talbetra.Flash.Common.Logger;
using Flash.UIService.Tests.Maintenance;
using Xunit;

namespace Flash.UIService.Tests.Storages;

[Collection("Config")]
public class PlateStoreTests
{
    /// <summary>Plate store, messaging and SignalR as their registrations join them, over the drawers the instrument builder
    /// makes from the shipped settings, with 029's message buffer.</summary>
    private static void AddPlateServices(IServiceCollection services)
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(PlateStoreTests))));
        services.AddCacheService();
        services.AddSingleton<IFlashPlateMessageBuffer, FlashPlateMessageBuffer>();
        services.AddInstrumentModules();
        services.AddPlateStore();
        services.AddMessaging();
        services.AddSignalServices();
    }

    private static ServiceProvider Services()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        AddPlateServices(services);
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task PlateUpdateIsStoredReadBackAndReachesTheUi()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        AddPlateServices(builder.Services);
        builder.Services.AddHostedService<FlashPlateMessageBufferManager>();
        await using var app = builder.Build();
        app.UseRouting();
        app.UseSignalR();
        await app.StartAsync();

        var received = new TaskCompletionSource<JObject>();
        await using var client = new HubConnectionBuilder()
            .WithUrl("http://localhost" + SignalRServiceCollectionExtensions.HUB_PATH,
                o => o.HttpMessageHandlerFactory = _ => app.GetTestServer().CreateHandler())
            .AddNewtonsoftJsonProtocol()
            .Build();
        client.On<JObject>("ApiMessageBusMessageReceived", m => received.TrySetResult(m));
        await client.StartAsync();
        while (!app.Services.GetRequiredService<ISignalRConnectionVerifier>().SignalRIsConnected) await Task.Delay(20);

        await app.Services.GetRequiredService<IFlashPlateUpdateNotifier>()
            .NotifyUpdatePlateAt(0, 1, new FlashPlateInfo { Barcode = "Q24-7", Uuid = "u-7" });

        Assert.Equal("u-7", app.Services.GetRequiredService<IFlashPlateInfoRepository>().GetPlateInfoByLocalization(0, 1).Uuid);
        var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("FlashPlateInfoUpdate", (string)message["name"]);
        Assert.Equal(1, (int)message["payload"]["slotIndex"]);
        Assert.Equal("Q24-7", (string)message["payload"]["flashPlateInfo"]["barcode"]);
    }

    [Fact]
    public async Task UpdateOfAnUnknownPlateChangesAndSendsNothing()
    {
        using var provider = Services();
        var repository = provider.GetRequiredService<IFlashPlateInfoRepository>();
        repository.UpdatePlateInfoByLocalization(0, 0, new FlashPlateInfo { Barcode = "Q24-1" });

        await provider.GetRequiredService<IFlashPlateUpdateNotifier>()
            .NotifyUpdatePlateByBarcode("Q24-unknown", new FlashPlateInfo { Barcode = "Q24-2" });

        Assert.Equal("Q24-1", repository.GetPlateInfoByLocalization(0, 0).Barcode);
        Assert.Null(repository.GetPlateInfoByBarcode("Q24-2"));
        Assert.Null(provider.GetRequiredService<IFlashPlateMessageBuffer>().Dequeue());
    }

    [Fact]
    public async Task MessageWithABarcodeReportsWhereThePlateIsNow()
    {
        using var provider = Services();
        provider.GetRequiredService<IFlashPlateInfoRepository>().UpdatePlateInfoByLocalization(0, 2, new FlashPlateInfo { Barcode = "Q24-3" });

        await provider.GetRequiredService<IMessageBus>().PublishAsync(new FlashPlateInfoUpdateMessage(0, 0, "Q24-3"));

        var update = provider.GetRequiredService<IFlashPlateMessageBuffer>().Dequeue();
        Assert.Equal((0, 2), (update.DrawerId, update.SlotIndex));
    }
}
