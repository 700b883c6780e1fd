namespace Flash.Common.ServiceResponse
{
    public interface IServiceResponse
    {
        ServiceResponseCode Code { get; }
    }
}
