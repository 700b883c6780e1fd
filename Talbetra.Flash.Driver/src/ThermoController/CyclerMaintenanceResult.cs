/*
 * Keeps three measured temperatures, low, medium and high, in that order in one array, and
 * compares two results by those values.
 */
using System.Linq;

namespace Talbetra.Flash.Driver.ThermoController
{
    public class CyclerMaintenanceResult
    {
        public CyclerMaintenanceResult(float low, float medium, float high)
        {
            // Index 0 is low, 1 is medium and 2 is high, so (20f, 50f, 90f) prints as [20,50,90].
            MeasuredTemp = new float[] { low, medium, high };
        }

        public float[] MeasuredTemp { get; set; }

        public override bool Equals(object? obj)
        {
            CyclerMaintenanceResult? other = obj as CyclerMaintenanceResult;
            if (other == null)
            {
                return false;
            }
            // Arrays of different length are unequal, which also keeps the index in range for
            // other.
            if (other.MeasuredTemp.Length != MeasuredTemp.Length)
            {
                return false;
            }
            bool result = true;
            // Entries are compared with exact float equality, so 50.0f against 50.01f makes the
            // results unequal.
            for (int i = 0; i < MeasuredTemp.Length; ++i)
            {
                result &= MeasuredTemp[i] == other.MeasuredTemp[i];
            }
            return result;
        }

        public override int GetHashCode()
        {
            return MeasuredTemp.Aggregate(17, (h, t) => unchecked(h * 31 + (t == 0f ? 0 : t.GetHashCode())));
        }

        public override string ToString()
        {
            return $"[{string.Join(",", MeasuredTemp)}]";
        }
    }
}
