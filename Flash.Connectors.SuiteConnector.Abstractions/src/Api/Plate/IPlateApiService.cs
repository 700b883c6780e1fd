/*
 * Contract for plate traffic with the suite: querying plates, looking up a uuid, locking,
 * unlocking, posting and setting a barcode. A plate is locked by id or by instance to put it in
 * progress, and later unlocked by id. Lock and post return the plate as the suite sends it back,
 * while unlock and barcode updates return only a ServiceResponseCode.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Plate
{
    public interface IPlateApiService
    {
        /// <summary>
        /// Gets plates created with the instance of Flash.
        /// </summary>
        /// <param name="param">Instance of PlateQueryParameter with proper values to download plates.</param>
        Task<IReadOnlyList<FlashPlateInfo>> GetPlatesAsync(PlateQueryParameter param);

        /// <summary>
        /// Gets uuid for plate with plate id.
        /// </summary>
        /// <param name="id">Plate id.</param>
        /// <returns>FlashPlateInfo instance with uuid.</returns>
        Task<FlashPlateInfo?> GetPlateUuidAsync(string id);

        /// <summary>
        /// Locks plate - it means this plate will be in progress.
        /// </summary>
        /// <param name="id">Plate id.</param>
        /// <returns>Locked plate.</returns>
        Task<FlashPlateInfo> LockPlateAsync(string id);

        /// <summary>
        /// Locks plate - it means this plate will be in progress.
        /// </summary>
        /// <param name="plate">Plate instance.</param>
        /// <returns>Locked plate.</returns>
        Task<FlashPlateInfo> LockPlateAsync(FlashPlateInfo plate);

        /// <summary>
        /// Post plate to run on Flash.
        /// </summary>
        /// <param name="param">Helper contains serialized object and current user.</param>
        /// <returns>Plate after post.</returns>
        Task<FlashPlateInfo> PostPlateAsync(FlashPlateInfoParamHelper param);

        /// <summary>
        /// Unlocks plate.
        /// </summary>
        /// <param name="id">Plate id.</param>
        /// <returns>ResponseCode.</returns>
        Task<ServiceResponseCode> UnlockPlateAsync(string id);

        /// <summary>
        /// Sets plate barcode value in Suite.
        /// </summary>
        Task<ServiceResponseCode> SetPlateBarcodeAsync(FlashPlateInfo flashPlateInfo);
    }
}
