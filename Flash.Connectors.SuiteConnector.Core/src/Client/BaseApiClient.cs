using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Flash.Connectors.SuiteConnector.Core.Client;

/// <summary>
/// Base API client that created based on flash shared http protocols.
/// </summary>
internal abstract class BaseApiClient
{
    /// <summary>
    /// Http client instance of the flash shared http protocol that contains user login info.
    /// </summary>
    protected internal HttpClient CommonHttpClient;

    /// <summary>
    /// Api client name.
    /// <remarks>
    /// Nezáleží na umístění těchto klientů, ve všech se jako base address nastaví zkonzumovaná cesta k FLASH serveru.
    /// Tady ale musíme u každého klienta odkazovat na sharedClient pod jeho registrovaným jménem, pokud ho chceme nakonfigurovat s danou URL cestou.
    /// </remarks>
    /// </summary>
    protected abstract string ClientName { get; }

    internal BaseApiClient(IHttpClientFactory httpClientFactory)
    {
        CommonHttpClient = httpClientFactory.CreateClient(ClientName);
    }

    /// <summary>
    /// Selected headers common to all requests.
    /// </summary>
    public virtual string SelectedCommonHeaders { get; }

    /// <inheritdoc cref="HttpClient.BaseAddress"/>
    public virtual System.Uri? BaseAddress
    {
        get => CommonHttpClient.BaseAddress;
        set => CommonHttpClient.BaseAddress = value;
    }

    /// <inheritdoc cref="HttpClient.SendAsync(HttpRequestMessage, CancellationToken)"/>
    public virtual async Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, CancellationToken cancellationToken = default)
    {
        return await CommonHttpClient.SendAsync(message, cancellationToken);
    }
}
