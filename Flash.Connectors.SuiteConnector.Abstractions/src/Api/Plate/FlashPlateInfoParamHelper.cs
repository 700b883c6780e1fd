/*
 * Wraps a plate's JSON text together with a user name. The JSON is kept exactly as given and is
 * deserialised to FlashPlateInfo only on request, using the thermocycle step converter.
 */
using Flash.DataModel.Suite;
using Flash.DataModel.Converters;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Plate
{
    public class FlashPlateInfoParamHelper : IFlashPlateInfoParamHelper
    {
        private readonly string _json;

        public FlashPlateInfoParamHelper(string json, string userName)
        {
            _json = json;
            UserName = userName;
        }

        /// <summary>
        /// This constructor leaves UserName null and takes the serialized string with the
        /// null-forgiving operator.
        /// </summary>
        public FlashPlateInfoParamHelper(IFlashPlateToUpload plateToUpload)
        {
            _json = plateToUpload.SerializedString!;
        }

        public string UserName { get; }

        public FlashPlateInfo? GetFlashPlateInfo()
        {
            return JsonConvert.DeserializeObject<FlashPlateInfo>(_json, new ThermocycleProfileStepConverter());
        }

        public string GetJsonString()
        {
            return _json;
        }
    }
}
