/*
 * Fluent helper that wraps a module operation in state changes: an optional begin state is applied
 * before the action, and an optional end state after it returns normally. Any exception is turned
 * into a module fault by HandleError, which always throws, so the end state is skipped on failure
 * and the module stays in its fault state.
 */
using System;
using Flash.Common.ServiceResponse;

namespace Flash.Module.Common.States
{
  public class ModuleStateTransition<TStateType>
  {
    private readonly ModuleBase<TStateType> _module;
    private bool _hasBeginState;
    private bool _hasEndState;
    private TStateType _beginState;
    private TStateType _endState;

    public ModuleStateTransition(ModuleBase<TStateType> module)
    {
      _module = module;
      Prerequisite = new ModuleStateTransitionCheck<TStateType>(this, _module);
    }

    public ModuleStateTransitionCheck<TStateType> Prerequisite { get; }

    public ModuleStateTransition<TStateType> Begin(TStateType state)
    {
      _beginState = state;
      _hasBeginState = true;
      return this;
    }

    public ModuleStateTransition<TStateType> CanChangeStateTo(TStateType state) => Begin(state);

    public ModuleStateTransition<TStateType> End(TStateType state)
    {
      _endState = state;
      _hasEndState = true;
      return this;
    }

    public ModuleStateTransition<TStateType> Execute(Action action)
    {
      if (_hasBeginState)
      {
        _module.ChangeState(_beginState);
      }

      try
      {
        action();
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }

      if (_hasEndState)
      {
        _module.ChangeState(_endState);
      }

      return this;
    }

    /// <summary>
    /// A ServiceResponseException keeps its own code; any other exception uses the module's
    /// existing ErrorCode if it is already faulted, otherwise GenericErrorCode, and is wrapped.
    /// Example: an idle module whose action throws InvalidOperationException is faulted with
    /// GenericErrorCode, and the caller gets a ServiceResponseException.
    /// </summary>
    private void HandleError(Exception ex)
    {
      if (ex is ServiceResponseException responseCodeException)
      {
        _module.SetFault(responseCodeException.ResponseCode);
        throw ex;
      }

      var errno = _module.IsFaulted ? _module.ErrorCode : _module.GenericErrorCode;
      _module.SetFault(errno);
      throw new ServiceResponseException($"Error occurred while executing {_module.Name} function.", errno, ex);
    }

    public TReturn Execute<TReturn>(Func<TReturn> function)
    {
      if (_hasBeginState)
      {
        _module.ChangeState(_beginState);
      }

      var returnObject = default(TReturn);
      try
      {
        returnObject = function();
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }

      if (_hasEndState)
      {
        _module.ChangeState(_endState);
      }

      return returnObject;
    }

  }
}
