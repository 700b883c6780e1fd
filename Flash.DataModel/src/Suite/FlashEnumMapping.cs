/*
 * Turns a notification name and an error code into the task history entry it should produce, and
 * returns the parsed NotificationStatus through the out parameter.
 */
using System;
using Flash.DataModel.Tasks;

namespace Flash.DataModel.Suite
{
    public static class FlashEnumMapping
    { 
        public static TaskHistoryType GetTaskHistoryType(string notification, int error, 
            out NotificationStatus notificationStatus)
        {
            // Parsing ignores case, so "priming_started" matches PRIMING_STARTED; an unknown name
            // yields _IGNORE_ and leaves notificationStatus at its default.
            var parsed = Enum.TryParse(notification, true, out notificationStatus);
            if (!parsed)
            {
                return TaskHistoryType._IGNORE_;
            }

            switch (notificationStatus)
            {
                case NotificationStatus.LOADED:
                case NotificationStatus.RUN_STARTED:
                case NotificationStatus.RUN_COMPLETED:
                case NotificationStatus.REMOVED_FROM_INSTRUMENT:
                case NotificationStatus.IMAGE_TRANSFER_STARTED:
                case NotificationStatus.IMAGE_TRANSFER_COMPLETED:
                    return TaskHistoryType._IGNORE_;
                case NotificationStatus.PRIMING_COMPLETED:
                case NotificationStatus.CYCLING_COMPLETED:
                case NotificationStatus.IMAGING_COMPLETED:
                    return TaskHistoryType.COMPLETED;
                case NotificationStatus.PRIMING_STARTED:
                case NotificationStatus.CYCLING_STARTED:  
                case NotificationStatus.IMAGING_STARTED:
                    return TaskHistoryType.STARTED;
                case NotificationStatus.RUN_STOPPED:
                    // A stop with error 0 counts as an abort; any other code, negative values
                    // included, counts as an error.
                    return error == 0 ? TaskHistoryType.ABORTED : TaskHistoryType.ERROR;
            }

            // Reached by any parsed status that the switch does not name.
            return TaskHistoryType._IGNORE_;
        }
    }
}
