/*
 * Flags a plate as not sealed when its first prime-and-roll run step names a velocity profile that
 * has waypoints and the sealing sensor of the plate's initial drawer slot reports no plate. The
 * plate and its plate info get the same error code.
 */
using System;
using System.Linq;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.Module.Drawer;

namespace Flash.Features.Business.PlateCreating.Core;

public static class PlateAutomaticSealerHelper
{
    public static void SetTopSealErrorIfNeeded(IPlate plateInfo, FlashPlateInfo flashPlateInfo, IDrawerModule[] drawers)
    {
        // A null result means no prime-and-roll step, no profile, or no matching profile uuid, and
        // leaves both error statuses as they are.
        var isAutoSealerUsed = IsAutoSealerUsed(flashPlateInfo, plateInfo);
        if (isAutoSealerUsed.HasValue && 
            !isAutoSealerUsed.Value && 
            flashPlateInfo.DpcrRunSteps.Any())
        {
            var slot = drawers[plateInfo.InitialPosition.Module.ID]
                .Slots[plateInfo.InitialPosition.DrawerSlot];
            if (!slot.SealingSensor.LatestPlatePresence)
            {
                plateInfo.ErrorStatus = flashPlateInfo.ErrorStatus = 
                    Flash.Common.ServiceResponse.ServiceResponseCode.AutoSealTopSealErrorPlateNotSealed;
            }
        }
    }

    private static bool? IsAutoSealerUsed(FlashPlateInfo flashPlateInfo, IPlate plateInfo)
    {
        var prime = flashPlateInfo.DpcrRunSteps.FirstOrDefault(c => c is PrimeAndRollRunStep) as PrimeAndRollRunStep;
        var velocityProfile = prime?.VelocityProfile;
        if (velocityProfile is null)
        {
            return null;
        }

        var primeAndRollMotorSettings = plateInfo.PlateInfo.MicroplateReference.VelocityProfiles.FirstOrDefault(c => c.Uuid.Equals(velocityProfile, StringComparison.OrdinalIgnoreCase))?.Waypoints;
        // Returns true for empty waypoints, false for a profile with, say, three waypoints, and
        // null when no profile matches.
        return !primeAndRollMotorSettings?.Any();
    }
}
