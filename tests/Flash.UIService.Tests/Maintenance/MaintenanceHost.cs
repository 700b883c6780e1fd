using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers;
using Flash.NorvoLio.Client.Permissions;
using log4net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// The backend's controllers on a test server behind bearer tokens whose "role" claims carry the user's
/// NorvoLio permissions, as the NorvoLio server issues them; the services given replace the ones behind them.
/// </summary>
internal sealed class MaintenanceHost : IDisposable
{
    private static readonly SymmetricSecurityKey Key = new(Encoding.UTF8.GetBytes("maintenance-tests-signing-key-0123456789"));
    private readonly IHost _host;

    public MaintenanceHost(Action<IServiceCollection> services)
    {
        _host = new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
            .ConfigureServices(s =>
            {
                s.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(MaintenanceHost))));
                s.AddControllers(o => o.AllowEmptyInputInBodyModelBinding = true).AddNewtonsoftJson()
                    .AddApplicationPart(typeof(PrimerRollerCalibrationController).Assembly);
                s.AddAuthentication("Bearer").AddJwtBearer(o => o.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = Key
                });
                s.AddAuthorization();
                services(s);
            })
            .Configure(app => app.UseRouting().UseAuthentication().UseAuthorization()
                .UseEndpoints(e => e.MapControllers()))).Start();
    }

    public HttpClient Client(params NorvoLioPermission[] permissions)
    {
        var token = new JwtSecurityToken(claims: permissions.Select(p => new Claim("role", p.ToString()))
                .Append(new Claim("user_name", "service")),
            expires: DateTime.UtcNow.AddMinutes(5), signingCredentials: new SigningCredentials(Key, SecurityAlgorithms.HmacSha256));
        var client = _host.GetTestClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", new JwtSecurityTokenHandler().WriteToken(token));
        return client;
    }

    public static async Task<JObject> Json(HttpResponseMessage response)
    {
        response.EnsureSuccessStatusCode();
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }

    public static StringContent Body(object value) =>
        new(Newtonsoft.Json.JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

    public void Dispose() => _host.Dispose();
}

/// <summary>
/// A service double: records each call (method name and arguments) and answers from the values set per
/// method name; out parameters take the values set under "Name.parameter".
/// </summary>
public class Recorder<T> : DispatchProxy where T : class
{
    public List<(string Method, object[] Args)> Calls { get; } = new();
    public Dictionary<string, object> Answers { get; } = new();

    public static (T Service, Recorder<T> Recorder) Create()
    {
        var service = Create<T, Recorder<T>>();
        return (service, (Recorder<T>)(object)service);
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        Calls.Add((method.Name, args));
        foreach (var p in method.GetParameters().Where(p => p.IsOut))
        {
            args[p.Position] = Answers.GetValueOrDefault($"{method.Name}.{p.Name}");
        }

        var isTask = method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>);
        var type = isTask ? method.ReturnType.GetGenericArguments()[0] : method.ReturnType;
        var answer = Answers.GetValueOrDefault(method.Name);
        if (answer == null && type.IsValueType && type != typeof(void))
        {
            answer = Activator.CreateInstance(type);
        }

        return isTask ? typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type).Invoke(null, new[] { answer }) : answer;
    }
}
