using System.Collections.Generic;
using Flash.DataModel.Profile;
using Flash.Module.Imager;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

/// <summary>
/// These channels should be sorted in the follow order:
/// 1. Channels with the highest focus offset should be first.
/// 2. References are last.
/// 3. Channels whose LED filter equals the camera filter come before the others.
/// </summary>
public class ImagingChannelsComparer : IComparer<ImagingChannel>
{
    private readonly IImagerModule _module;
    
    public ImagingChannelsComparer(IImagerModule module)
    {
        _module = module;
    }
    
    public int Compare(ImagingChannel x, ImagingChannel y)
    {
        if (x == null && y == null)
        {
            return 0;
        }

        if (x is null)
        {
            return -1;
        }

        if (y is null)
        {
            return 1;
        }
        
        double focusOffsetX = _module.GetAfCompensation(x.CameraFilter);
        double focusOffsetY = _module.GetAfCompensation(y.CameraFilter);
        int afCompensationDifference = focusOffsetY.CompareTo(focusOffsetX);
        
        if (afCompensationDifference != 0)
        {
            return afCompensationDifference;
        }
        
        if (x.IsReferenceChannel && !y.IsReferenceChannel)
        {
            return 1;
        }
        if (!x.IsReferenceChannel && y.IsReferenceChannel)
        {
            return -1;
        }
        if(x.LedFilter == x.CameraFilter && y.LedFilter != y.CameraFilter)
        {
            return -1;
        }
        if(x.LedFilter != x.CameraFilter && y.LedFilter == y.CameraFilter)
        {
            return 1;
        }

        return 0;
    }
}
