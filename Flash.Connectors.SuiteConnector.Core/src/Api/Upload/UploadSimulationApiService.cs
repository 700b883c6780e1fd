/*
 * This upload variant sends nothing. Images are dropped silently, and every support package is
 * answered with SuiteConnectorRejectedSupportPackage instead of Success.
 */
using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Upload;
using Flash.DataModel.Database.Interface;


namespace Flash.Connectors.SuiteConnector.Core.Api.Upload
{
    internal class UploadSimulationApiService : IUploadApiService
    {
        public async Task UploadImageAsync(IFlashImageToUpload parameter)
        {
        }

        public async Task<ServiceResponse> UploadSupportPackageAsync(IFlashSupportPckgToUpload parameter)
        {
            return new ServiceResponse(ServiceResponseCode.SuiteConnectorRejectedSupportPackage);
        }
    }
}
