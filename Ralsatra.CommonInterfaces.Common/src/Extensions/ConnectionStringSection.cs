namespace Ralsatra.CommonInterfaces.Common.Extensions
{
    public enum ConnectionStringSection
    {
        DefaultConnection,
        PasswordFile
    }
}
