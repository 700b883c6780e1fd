/*
 * Reads a JSON array of run steps into a List<RunStepBase>, choosing each element's concrete type
 * from the fields it carries, and writes such a list back as a plain array. ToRunStep classifies
 * each element, and AssignStatus sets Status from a completed or isCompleted flag when no status
 * field exists. ReadJson then sorts the steps by Index and rejects repeated indexes.
 */
using System;
using System.Collections.Generic;
using Flash.DataModel.RunSteps;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flash.DataModel.Tasks
{
    public class PlateTaskJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // True for IList<RunStepBase> and for the interfaces and object it is assignable to.
            return objectType.IsAssignableFrom(typeof(IList<RunStepBase>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var result = new List<RunStepBase>();
            var array = JArray.Load(reader);
            foreach (var token in array)
            {
                // Every element must be a JSON object; any other token fails the cast.
                result.Add(ToRunStep((JObject) token));
            }

            // Sorting first means the duplicate check only compares neighbours: indexes 2, 0, 2
            // become 0, 2, 2, and the second pair throws.
            result.Sort((a, b) => a.Index.CompareTo(b.Index));
            for (var i = 1; i < result.Count; i++)
            {
                if (result[i - 1].Index == result[i].Index)
                {
                    throw new ArgumentException("Duplicated index");
                }
            }

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Goes through the given serializer, so its settings apply to each step; no type
            // marker is written, and reading relies on the field checks in ToRunStep.
            var stepArray = JArray.FromObject(value, serializer);
            stepArray.WriteTo(writer);
        }

        private static void AssertNull(RunStepBase runStep)
        {
            if (runStep != null)
            {
                throw new ArgumentException("Multiple tasks defined in a node");
            }
        }

        private static void AssignStatus(RunStepBase runStep, JObject o)
        {
            if (o.GetValue("status", StringComparison.OrdinalIgnoreCase) == null)
            {
                // completed wins over isCompleted when both exist; true gives Completed, false
                // gives Queued, and with neither flag the deserialized status is kept.
                var completed = o.GetValue("completed", StringComparison.OrdinalIgnoreCase) ??
                                o.GetValue("isCompleted", StringComparison.OrdinalIgnoreCase);
                if (completed != null)
                {
                    runStep.Status = completed.Value<bool>() ? TaskState.Completed : TaskState.Queued;
                }
            }
        }

        private static int GetIndexStepBase(String propertyName, JObject o)
        {
            var node = o.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
            if (node == null || node.Type == JTokenType.Null)
            {
                // A missing or null index reads as -1, which never passes the index 0 test in
                // ToRunStep.
                return -1;
            }

            return node.ToObject<int>();
        }

        private static bool IsNull(string propertyName, JObject o)
        {
            var node = o.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
            return node == null || node.Type == JTokenType.Null;
        }

        private static RunStepBase ToRunStep(JObject o)
        {
            RunStepBase runStep = null;
            // A node may carry only one of cycles, imagingChannels or velocityProfile; a second
            // one makes AssertNull throw.
            if (!IsNull("cycles", o))
            {
                runStep = o.ToObject<ThermocycleRunStep>();
            }

            if (!IsNull("imagingChannels", o))
            {
                AssertNull(runStep);
                runStep = o.ToObject<ImagingRunStep>();

                if (runStep is ImagingRunStep imagingRunStep && imagingRunStep.ImagingChannels != null)
                {
                    // Channels without a display order are numbered in list order, counting only
                    // those channels: orders 0, 5, 0 become 1, 5, 2.
                    var order = 1;
                    foreach (var imagingChannel in imagingRunStep.ImagingChannels)
                    {
                        if (imagingChannel.DisplayOrder == 0) imagingChannel.DisplayOrder = order++;
                    }
                }
            }

            if (!IsNull("velocityProfile", o))
            {
                AssertNull(runStep);
                runStep = o.ToObject<PrimeAndRollRunStep>();
            }

            // An element with index 0 and none of the three marker fields becomes a default prime
            // and roll step.
            if (GetIndexStepBase("index", o) == 0 && runStep == null)
            {
                runStep = new PrimeAndRollRunStep();
            }

            if (runStep == null)
            {
                throw new ArgumentException("Unknown task");
            }

            AssignStatus(runStep, o);
            return runStep;
        }
    }
}
