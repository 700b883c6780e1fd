using Flash.DataModel.Modules;
using Newtonsoft.Json;

namespace Flash.DataModel.Plates
{
    public class PlatePosition
    {
        public PlatePosition(IModule module)
        {
            Module = module;
        }

        /// <summary>
        /// Do not serialize nor deserialize it into JSON because it contains circular reference to itself
        /// </summary>
        [JsonIgnore]
        public IModule Module { get; }

        public override string ToString()
        {
            return "PlatePosition, module=" + Module.Name;
        }
    }
}
