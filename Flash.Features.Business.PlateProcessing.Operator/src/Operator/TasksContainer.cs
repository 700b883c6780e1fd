/*
 * Holds the pending work for one processing pass as five separate lists, one per kind of task,
 * which callers read and change directly through the get-only properties. EnqueueTaskWithPlate
 * sorts a plate task into the matching list by its runtime type, and ToString renders the counts
 * and a per-list summary for logging.
 */
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator
{
    public sealed class TasksContainer
    {
        public List<ScanBarcodeTask> ScanBarcodeTasks { get; } = new ();

        public List<MovePlateTask> ReturnTasks { get; } = new ();

        public List<PrimeAndRollTask> PrimeAndRollTasks { get; } = new ();

        public List<ThermocycleTask> ThermoCyclerTasks { get; } = new ();

        public List<ImagingTask> ImagingTasks { get; } = new ();

        public override string ToString()
            => $"List of tasks to process by NormalOperator S/R/P/T/I: {ScanBarcodeTasks.Count}/{ReturnTasks.Count}/{PrimeAndRollTasks.Count}/{ThermoCyclerTasks.Count}/{ImagingTasks.Count}. \n" +
               $"{(!ScanBarcodeTasks.Any() ? string.Empty : "ScanBarcodes: " + string.Join(" ||| ", ScanBarcodeTasks.Select(s => $"Created: {s.Created}, ScanDrawer: {s.DrawerID}, CheckDrawerState: {s.IsCheckingDrawerState}, Slots to scan: {string.Join(',', s.PlatesPresence.Select(a => a ? "true" : "false"))} ")) + "\n")}" +
               $"{(!ReturnTasks.Any() ? string.Empty : "ReturnPlate : " + string.Join(" ||| ", ReturnTasks.Select(r => $"Created: {r.Created}, ReturnPlate: {r.PlateInfo?.Barcode} from {r.PlateInfo?.CurrentPosition} to {r.PlateInfo?.InitialPositionAtDrawer}, Type:{r.Type}, AltUnclamp:{r.UseAlternativeUnclamp}")) + "\n")}" +
               $"{(!PrimeAndRollTasks.Any() ? string.Empty : "PrimingTasks: " + string.Join(" ||| ", PrimeAndRollTasks.Select(p => $"Created: {p.Created}, PrimePlate: {p.PlateInfo?.Barcode}")) + "\n")}" +
               $"{(!ThermoCyclerTasks.Any() ? string.Empty : "CyclingTasks: " + string.Join(" ||| ", ThermoCyclerTasks.Select(t => $"Created: {t.Created}, PrimePlate: {t.PlateInfo?.Barcode}")) + "\n")}" +
               $"{(!ImagingTasks.Any() ? string.Empty : "ImagingTasks: " + string.Join(" ||| ", ImagingTasks.Select(i => $"Created: {i.Created}, ImgPlate: {i.PlateInfo?.Barcode}")))}";

        public void EnqueueTaskWithPlate(TaskWithPlateBase task)
        {
            // Routing is by runtime type. A task of any type not matched below, or a null task,
            // reaches the default case and throws NotSupportedException.
            switch (task)
            {
                case MovePlateTask requestedReturnTask:
                    ReturnTasks.Add(requestedReturnTask);
                    break;
                case PrimeAndRollTask requestedPrimingTask:
                    PrimeAndRollTasks.Add(requestedPrimingTask);
                    break;
                case ThermocycleTask requestedThermocyclingTask:
                    ThermoCyclerTasks.Add(requestedThermocyclingTask);
                    break;
                case ImagingTask requestedImagingTask:
                    ImagingTasks.Add(requestedImagingTask);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
