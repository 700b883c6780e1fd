using Flash.DataModel.Profile;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

/// <summary>
/// The channels an imaging task captures, reference channels included.
/// </summary>
public interface IImagingChannelsProvider
{
    List<ImagingChannel> GenerateImagingChannels(ImagingTask task);
}
