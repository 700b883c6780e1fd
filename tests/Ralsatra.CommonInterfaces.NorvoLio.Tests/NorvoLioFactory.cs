using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.NorvoLio.App;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Certificates;
using Xunit;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    /// <summary>
    /// One NorvoLio server (test server, https://localhost) on a fresh SQLite file and fresh certificates.
    /// </summary>
    public class NorvoLioFactory : WebApplicationFactory<Startup>
    {
        public const string AppClient = "efabc0df-0b12-4258-9e6e-f68056b8a56b";
        public const string TestClient = "476ED5BB-C08D-4A57-A374-90482C0287C3";
        public const string TestClientSecret = "TestClient2021";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "norvolio-tests-" + Guid.NewGuid().ToString("N"));

        public NorvoLioFactory()
        {
            var hosting = new HostingSettings
            {
                ServerCertificate = new CertificateLocation { Path = Path.Combine(_folder, "server.pfx"), Password = "" },
                RootCACertificate = new CertificateLocation { Path = Path.Combine(_folder, "ca.crt") }
            };
            new CertificatesService(Options.Create(hosting), NullLogger<CertificatesService>.Instance).Regenerate();

            Set("ConnectionStrings__DefaultConnection", $"Data Source={Path.Combine(_folder, "NorvoLio.db")}");
            Set("HostingSettings__ServerCertificate__Path", hosting.ServerCertificate.Path);
            Set("HostingSettings__RootCACertificate__Path", hosting.RootCACertificate.Path);
            Set("IdentityServerConfiguration__Authority", "https://localhost");
            Set("IdentityServerConfiguration__Issuers__0", "https://localhost");
            Set("IdentityServerConfiguration__Issuers__1", "https://localhost");
            Set("ASPNETCORE_ENVIRONMENT", "Development");
            ClientOptions.BaseAddress = new Uri("https://localhost");
        }

        private static void Set(string name, string value) => Environment.SetEnvironmentVariable(name, value);

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseEnvironment("Development");
            builder.ConfigureTestServices(services =>
            {
                services.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme, o =>
                    o.BackchannelHttpHandler = new LazyHandler(() => Server.CreateHandler()));
                // The tokens' own discovery check goes through the test server too.
                services.AddHttpClient("IdentityServer4").ConfigurePrimaryHttpMessageHandler(() => new LazyHandler(() => Server.CreateHandler()));
            });
        }

        public async Task<JObject> Token(string form)
        {
            var response = await CreateClient().PostAsync("connect/token",
                new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public Task<JObject> UserToken(string user, string password, string client = AppClient, string secret = null) =>
            Token($"grant_type=password&client_id={client}&client_secret={secret ?? ClientSecretHelper.GetUniqueSecret()}&username={user}&password={password}&scope=profile roles offline_access");

        public Task<JObject> ClientToken(string scope = "identity_setup support_package") =>
            Token($"grant_type=client_credentials&client_id={TestClient}&client_secret={TestClientSecret}&scope={scope}");

        public async Task<HttpClient> Client(JObject token)
        {
            var client = CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            return await Task.FromResult(client);
        }

        public Task<HttpClient> AdminClient() => UserToken("TestUserAdmin", "TestUser").ContinueWith(t => Client(t.Result)).Unwrap();

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private class LazyHandler : DelegatingHandler
        {
            private readonly Func<HttpMessageHandler> _create;

            public LazyHandler(Func<HttpMessageHandler> create) => _create = create;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                InnerHandler ??= _create();
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    [CollectionDefinition(Name)]
    public class ServerCollection : ICollectionFixture<NorvoLioFactory>
    {
        public const string Name = "NorvoLio server";
    }
}
