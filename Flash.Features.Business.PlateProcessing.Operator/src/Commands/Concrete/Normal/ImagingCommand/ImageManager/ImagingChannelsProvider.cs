/*
 * Builds the ordered list of channels to image for a task. The constructor picks the five-plex
 * imaging feature config for a five-plex instrument and the two-plex config for any other plex
 * type, and it copies that config's reference filter definitions. GenerateImagingChannels copies
 * the task's channels and appends any missing reference channels. It then sorts the list with
 * ImagingChannelsComparer, so the appended references are placed by the same rules as the task
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Instrument;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel.Profile;
using Flash.DataModel.Tasks;
using Flash.Module.Imager;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public class ImagingChannelsProvider : IImagingChannelsProvider
{
    /// <summary>
    /// Names that lack this text get it prepended when a reference channel is created here.
    /// </summary>
    private const string REF_PREFIX = "REF";
    
    private readonly IList<ReferenceFilterDefinition> _availableReferenceFilters;
    private readonly IImagerModule _imagerModule;

    public ImagingChannelsProvider(IHardwareInfo hardwareInfo)
    {
        PlexType plexType = hardwareInfo.InstrumentSettings.PlexType;
        
        SystemFeatureConfigJson systemFeatureConfig = hardwareInfo.SystemFeature;

        var imagingFeature = plexType switch
        {
            PlexType.FivePlex => systemFeatureConfig.FivePlex.ImagingFeature,
            _ => systemFeatureConfig.TwoPlex.ImagingFeature
        };
        _availableReferenceFilters = imagingFeature.AvailableReferenceFilters.ToList();
        _imagerModule = hardwareInfo.ImagerModule;
    }

    /// <summary>
    /// This method prepare a list of images to take.
    /// </summary>
    public List<ImagingChannel> GenerateImagingChannels(ImagingTask task)
    {
        var comparer = new ImagingChannelsComparer(_imagerModule);
        // Works on a copy, so the additions and the sort leave the task's own list unchanged.
        var channelsToImage = new List<ImagingChannel>(task.ImagingChannels);

        AddReferenceChannelsIfNeeded(task, channelsToImage);
        // List.Sort is not stable, so channels that the comparer ranks equal may come out in any
        // relative order.
        channelsToImage.Sort(comparer);
        
        return channelsToImage;
    }

    private bool IsNewReferenceChannelChosen(ImagingTask task)
    {
        // REF2 counts as chosen only when it is configured for this plex type and the task names
        // it as its reference channel.
        var refChannelNew = _availableReferenceFilters.FirstOrDefault(r => r.FilterName == "REF2");
        if(refChannelNew == null)
        {
            return false;
        }
        
        return task.ReferenceChannelName == refChannelNew.FilterName;
    }
    
    private void AddReferenceChannelsIfNeeded(ImagingTask task, List<ImagingChannel> channelsToImage)
    {
        if (IsNewReferenceChannelChosen(task))
        {
            AddNewReferenceChannelIfNeeded(channelsToImage);
        }
        //REF1 is always checked
        AddStandardReferenceChannelIfNeeded(channelsToImage);
    }

    /// <summary>
    /// Checks if the reference channel is set and adds it to the list of channels to image when it is missing.
    /// </summary>
    private void AddReferenceChannelIfNeeded(List<ImagingChannel> channelsToImage, string refFilterName)
    {
        var refChannelDef = _availableReferenceFilters.FirstOrDefault(f => f.FilterName == refFilterName);
        if (refChannelDef is null)
        {
            return;
        }
            
        // A task channel covers the reference only when it has both filters of the definition and
        // is flagged as a reference. A non-reference channel with the same filters does not
        // prevent the addition.
        var refChannel = channelsToImage.Find(se => se.LedFilter == refChannelDef.LedFilter &&
                                                            se.CameraFilter == refChannelDef.CameraFilter && 
                                                            se.IsReferenceChannel);
        //if nothing specifies reference channel - use the default
        if (refChannel is null)
        {
            string channelName = refChannelDef.FilterName;
            //the channel name gets the REF prefix when it does not already contain it
            if(!refChannelDef.FilterName.Contains(REF_PREFIX))
            {
                channelName = REF_PREFIX + refChannelDef.FilterName;
            }
            // Exposure and gain come from the definition. The new channel is appended here and
            // gets its final position from the later sort.
            channelsToImage.Add(new ImagingChannel
            {
                CameraFilter = refChannelDef.CameraFilter,
                LedFilter = refChannelDef.LedFilter,
                IsReferenceChannel = true,
                Name = channelName,
                DurationOfExposure = refChannelDef.Exposure,
                Gain = refChannelDef.Gain
            });
        }
    }
    
    private void AddStandardReferenceChannelIfNeeded(List<ImagingChannel> channelsToImage)
    {
        AddReferenceChannelIfNeeded(channelsToImage, "REF1");
    }
    
    private void AddNewReferenceChannelIfNeeded(List<ImagingChannel> channelsToImage)
    {
        AddReferenceChannelIfNeeded(channelsToImage, "REF2");
    }
}
