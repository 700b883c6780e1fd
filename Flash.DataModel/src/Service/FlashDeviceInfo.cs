/*
 * Immutable snapshot of the instrument: general status, notification errors and system settings.
 * All three are supplied at construction and exposed read-only.
 */
using System.Collections.Generic;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Service;

public sealed class FlashDeviceInfo
{
    public FlashDeviceInfo(
        FlashInfo flashInfo,
        IEnumerable<IServiceResponse> notificationErrors,
        SystemSettingsInfo systemSettings)
    {
        FlashInfo = flashInfo;
        NotificationErrors = notificationErrors;
        SystemSettings = systemSettings;
    }

    public FlashInfo FlashInfo { get; }
    public IEnumerable<IServiceResponse> NotificationErrors { get; }

    public SystemSettingsInfo SystemSettings { get; }
}
