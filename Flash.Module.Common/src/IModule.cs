/*
 * Extends the module contract with a typed current state and an event raised when it changes.
 */
using System;
using Flash.DataModel;
using Flash.DataModel.Modules;

namespace Flash.Module.Common
{
  public interface IModule<TStateType> : IModule, IModuleWithDebugInfos
  {
    event EventHandler<ModuleStateChangedEventArgs<TStateType>> OnStateChanged;
    TStateType CurrentState { get; }
  }
}
