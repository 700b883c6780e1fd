using System;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Modules;

/// <summary>
/// An instrument module (drawer, hand, imager, primer roller, thermocycler, barcode scanner).
/// </summary>
public interface IModule
{
    int ID { get; }
    string Name { get; }
    ModuleType ModuleType { get; }
    ServiceResponseCode ErrorCode { get; }
    bool IsFaulted { get; }
    bool Booked { get; }

    /// <summary>
    /// The command using the module, or null while it is free.
    /// </summary>
    ICommand BookedBy { get; set; }

    event EventHandler OnFaultCleared;

    void SetFault(ServiceResponseCode errorCode);
    void ClearFault();
}
