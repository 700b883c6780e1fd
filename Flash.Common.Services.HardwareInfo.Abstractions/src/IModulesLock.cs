using System;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// One lock for all the modules: whoever books or frees modules holds it until the returned object is disposed.
/// The same thread may take it again while holding it.
/// </summary>
public interface IModulesLock
{
    IDisposable Lock();
}
