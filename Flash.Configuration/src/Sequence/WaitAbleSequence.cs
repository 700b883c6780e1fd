/*
 * Base for steps with a required wait mode, which Execute uses to run an action. NoWait starts the
 * action on the thread pool and returns the running task. WaitUntilDone runs it on the caller's
 * thread and returns a completed task, so its exceptions surface directly. Any other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class WaitAbleSequence : Sequence
    {
        [JsonProperty(Required = Required.Always)]
        public WaitUntilDoneSequence WaitUntilDone { get; set; }

        public Task Execute(Action action)
        {
            switch (WaitUntilDone)
            {
                case WaitUntilDoneSequence.NoWait:
                    return Task.Run(action);
                case WaitUntilDoneSequence.WaitUntilDone:
                    action.Invoke();
                    return Task.CompletedTask;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
