/*
 * Contract for sending images and support packages to the suite.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Database.Interface;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Upload
{
    public interface IUploadApiService
    {
        /// <summary>
        /// Upload image to Suite.
        /// </summary>
        /// <param name="parameter">Instance of FlashImageToUpload.</param>
        /// <returns>Task.</returns>
        Task UploadImageAsync(IFlashImageToUpload parameter);

        /// <summary>
        /// Uploads support package to Suite.
        /// </summary>
        /// <param name="parameter">Instance of FlashSupportPckgToUpload with proper values.</param>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null or when parameter.SupportPackageFilePath is null.</exception>
        /// <exception cref="ArgumentException">Thrown when parameter.SupportPackageFilePath contains blank string.</exception>
        /// <returns>Response of the upload.</returns>
        Task<ServiceResponse> UploadSupportPackageAsync(IFlashSupportPckgToUpload parameter);
    }
}
