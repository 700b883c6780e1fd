using Flash.Configuration;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DataLogic;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DE2120;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;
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

    private static string[] ScanOnce(IBarcodeScanner scanner)
    {
        scanner.StartScan();
        Thread.Sleep(600);
        scanner.StopScan();
        return scanner.GetScanResult();
    }

    [Fact]
    public void ShippedSimulatorScansTheBarcodeItWasSetTo()
    {
        var scanner = Create(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config/BarcodeScanner/BarcodeScanner.json")));
        scanner.Initialize();
        ((BarcodeScannerSimulator)scanner).SetScanValue("PLATE-0001");

        Assert.Equal(new[] { "PLATE-0001" }, ScanOnce(scanner));
    }

    [Fact]
    public void ScanWithNoBarcodeSetReadsNothing()
    {
        var scanner = Create(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config/BarcodeScanner/BarcodeScanner.json")));
        scanner.Initialize();

        Assert.Empty(ScanOnce(scanner));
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
