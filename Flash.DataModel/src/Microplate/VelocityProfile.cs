/*
 * Mutable motion profile: an approach target, a list of waypoint targets and identifying text
 * fields. Waypoints is null until it is set.
 */
using Talbetra.Flash.Driver.Motor;
using System.Collections.Generic;

namespace Flash.DataModel.Microplate
{
    public class VelocityProfile
    {
        public FlashMotorTarget ApproachTarget { get; set; }

        public List<FlashMotorTarget> Waypoints { get; set; }

        public string Assay { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public string Uuid { get; set; }
    }
}
