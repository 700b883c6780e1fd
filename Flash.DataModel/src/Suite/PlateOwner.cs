/*
 * Pairs a plate owner's display name with a user id, serialized as "name" and "userId" inside a
 * plate's owner list.
 */
using Newtonsoft.Json;

namespace Flash.DataModel.Suite
{
    public class PlateOwner
    {
        public PlateOwner(string name, string userId)
        {
            Name = name;
            UserId = userId;
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}
