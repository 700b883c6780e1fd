/*
 * Instrument status flags for network, simulation, removable disk and free storage, plus
 * per-module details and LAN information, all settable.
 */
using System.Collections.Generic;
using Flash.Features.Business.NetworkConfigurator.Abstractions;

namespace Flash.DataModel.Service;

public sealed class FlashInfo
{
    public bool ConnectedToNetwork { get; set; }
    public bool IsRunningOnSimulation { get; set; }
    public bool RemovableDiskConnected { get; set; }
    public bool StorageHasEnoughSpace { get; set; }
    public IList<FlashModuleInfo> FlashModuleInfo { get; set; }
    public LanInfo LanInfo { get; set; }
}
