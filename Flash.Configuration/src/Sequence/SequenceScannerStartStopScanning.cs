/*
 * Step that starts or stops a named scanner according to its action value. It derives directly
 * from Sequence, so it has no wait mode.
 */
using System;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceScannerStartStopScanning : Sequence
    {
        public ScannerAction Action { get; set; }
        public string ScannerName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, scanner_name={Convert.ToString(ScannerName)}, action={Action}";
        }
    }
}
