using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DataLogic;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DE2120;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;
using Flash.Module.BarcodeScanner;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common.States;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.DeviceAdapters;

public class BarcodeScannerTests
{
    private static IBarcodeScanner Create(string settingsJson) =>
        DeviceAdapterFixture.Services().GetRequiredService<IBarcodeScannerFactory>()
            .Create(JsonConvert.DeserializeObject<BarcodeScannerModuleSettings>(settingsJson).ScannerSetting);

    private static BarcodeScannerModule CreateShippedModule()
    {
        var services = DeviceAdapterFixture.Services();
        var settings = JsonConvert.DeserializeObject<BarcodeScannerModuleSettings>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config/BarcodeScanner/BarcodeScanner.json")));
        var module = new BarcodeScannerModule(settings, services.GetRequiredService<IBarcodeScannerFactory>(),
            services.GetRequiredService<ICSWLogger>());
        module.Initialize();
        return module;
    }

    [Fact]
    public void ModuleScansTheBarcodeTheSimulatorWasSetTo()
    {
        var module = CreateShippedModule();
        ((BarcodeScannerSimulator)module.Scanner).SetScanValue("PLATE-0001");

        Assert.True(module.Scan(null, out var barcode, ScanRegion.Left));
        Assert.Equal("PLATE-0001", barcode);
        Assert.Equal(ModuleState.Idle, module.CurrentState);
    }

    [Fact]
    public void ScanWithNoBarcodeSetIsReportedWithoutFaultingTheModule()
    {
        var module = CreateShippedModule();

        Assert.False(module.Scan(out var barcodes));
        Assert.Empty(barcodes);
        Assert.False(module.IsFaulted);
    }

    [Fact]
    public void FaultedModuleRefusesToScanUntilTheFaultIsCleared()
    {
        var module = CreateShippedModule();
        ((BarcodeScannerSimulator)module.Scanner).SetScanValue("PLATE-0002");
        module.SetFault(ServiceResponseCode.BarcodeScannerInitError);

        var refused = Assert.Throws<ServiceResponseException>(() => module.Scan(out _));
        module.ClearFault();

        Assert.Equal(ServiceResponseCode.BarcodeScannerInitError, refused.ResponseCode);
        Assert.True(module.Scan(out var barcodes));
        Assert.Equal(new[] { "PLATE-0002" }, barcodes);
    }

    [Fact]
    public void SerialScannerTypesGetTheirOwnSettings()
    {
        var scanner = Create("""
            { "ModuleID": 0, "ScannerSetting": { "Type": "DE_2120", "PortName": "/dev/null", "ScanTrigger": "^_^SCAN." } }
            """);

        Assert.IsType<DE2120BarcodeScanner>(scanner);
    }

    [Fact]
    public void DLMatrix120TriggersAgainAfterAnEmptyReadAndThenStops()
    {
        var port = new FakeSerialPort("\r\n", "4711\r\n");
        var scanner = new DLMatrix120Scanner(JsonConvert.DeserializeObject<BarcodeScannerModuleSettings>("""
            { "ModuleID": 0, "ScannerSetting": { "Type": "DLMATRIX120", "PortName": "x", "ScanTrigger": "T", "StopTrigger": "S" } }
            """).ScannerSetting, new CSWLogger(log4net.LogManager.GetLogger(GetType())), port);

        Assert.True(scanner.StartScan());
        Assert.Equal(new[] { "4711" }, scanner.GetScanResult());
        Assert.Equal(new[] { "T", "T", "S" }, port.Written);
    }

    private sealed class FakeSerialPort : IFlashSerialPort
    {
        private readonly Queue<string> _lines;

        public FakeSerialPort(params string[] lines) => _lines = new Queue<string>(lines);

        public List<string> Written { get; } = new();
        public bool IsOpen => true;
        public string PortName => "fake";
        public void AssignDataReceived(System.IO.Ports.SerialDataReceivedEventHandler handler) { }
        public void ClearBuffer() { }
        public void Close() { }
        public string[] GetPortNames() => new[] { PortName };
        public void Open() { }
        public string ReadExisting() => string.Empty;
        public string ReadLine() => _lines.Count > 0 ? _lines.Dequeue() : throw new TimeoutException();
        public void Write(string text) => Written.Add(text);
    }
}
