/*
 * Guards a transition on the module's current state, returning the owning transition so the chain
 * continues when the guard passes, and otherwise throwing ServiceResponseException with the
 * module's current ErrorCode.
 */
using System;
using System.Linq;
using Flash.Common.ServiceResponse;

namespace Flash.Module.Common.States
{
  public class ModuleStateTransitionCheck<TStateType>
  {
    private readonly ModuleBase<TStateType> _module;
    private readonly ModuleStateTransition<TStateType> _moduleStateTransition;

    public ModuleStateTransitionCheck(ModuleStateTransition<TStateType> moduleStateTransition, ModuleBase<TStateType> module)
    {
      _moduleStateTransition = moduleStateTransition;
      _module = module;
    }

    public ModuleStateTransition<TStateType> Any(params TStateType[] states)
    {
      if (states.Any(b => b.Equals(_module.CurrentState)))
      {
        return _moduleStateTransition;
      }

      // The listed states are joined with pipes, for example Idle|Busy, in the message; an empty
      // list always fails Any.
      var stateString = string.Join("|", states);
      throw new ServiceResponseException(
        $"Invalid state transition, pre-requisite: {stateString}, current: {_module.CurrentState}", _module.ErrorCode);
    }

    public ModuleStateTransition<TStateType> Except(params TStateType[] states)
    {
      // With no states given, Except always passes.
      if (!states.Any(c => c.Equals(_module.CurrentState)))
      {
        return _moduleStateTransition;
      }

      var stateString = string.Join("|", states);
      throw new ServiceResponseException(
        $"{_module.Name} Invalid state transition, pre-requisite: {stateString}, current: {_module.CurrentState}", _module.ErrorCode);
    }
  }
}
