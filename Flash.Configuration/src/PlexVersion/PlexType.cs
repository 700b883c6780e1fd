/*
 * Configuration wrapper that carries a single imaging feature setting for a plex type.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Flash.Configuration.PlexVersion
{
    public class PlexType
    {
        public ImagingFeature ImagingFeature { get; set; }
    }
}
