/*
 * Contract for asking asynchronously whether the audit trail is available.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Api.AuditTrail
{
    public interface IAuditTrailConnectionVerifier
    {
        Task<bool> IsAvailableAsync();
    }
}
