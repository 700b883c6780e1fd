/*
 * Boots the backend as an ASP.NET Core web host. It guards against duplicate running instances,
 * fixes the culture and working directory, and loads the JSON settings from the Config folder next
 * to the executable. It then registers the feature services, JWT bearer authentication, sessions
 * and CORS, and builds the app. ConfigureApp and PerformStartupTasksAsync are both awaited before
 * the request pipeline is assembled and RunAsync starts listening, so no request is served until
 * database migration and startup initialization have finished. The support methods supply a
 * crash-time logger, the JSON body written for 401/403 responses, and the token issuer used only
 * in authentication diagnostics.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Driver;
using Flash.Features.Business.HumanMachineInterfaces.Registrations;
using Flash.Features.LowLevel.Logging.Core.Csw;
using Flash.Features.LowLevel.Logging.Registrations;
using Flash.Module.ThermoCycler;
using Flash.NorvoLio.Client;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.UIService.Configuration;
using Flash.UIService.Helpers;
using Flash.UIService.Middlewares;
using Flash.UIService.Services;
using log4net;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Flash.Storages.Entities.Configuration;
using Flash.Storages.Entities.Services.Interfaces;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;

using Flash.Features.LowLevel.TimeSynchronization.Abstractions;

using Flash.Storages.Registrations;
using Flash.Feature.LowLevel.FileWatcher.Registrations;
using Flash.Features.Business.ResourcesAvailability.Registrations;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Common.Services.Registrations;
using Flash.Features.LowLevel.InstrumentBuilder.Registrations;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Feature.LowLevel.SuiteSynchronization.Registrations;
using Flash.Feature.LowLevel.InstrumentRegistration.Registrations;
using Flash.Features.Business.SuiteConnectionConfigurator.Registrations;
using Flash.Features.Business.NetworkConfigurator.Registrations;
using Flash.Features.LowLevel.IdentitySeeders.Abstractions;
using Flash.Features.LowLevel.IdentitySeeders.Registrations;
using Flash.Features.LowLevel.HardcodedUsers.Registrations;
using Flash.Features.LowLevel.SuiteConnectionTesting.Registrations;
using Flash.Connectors.SuiteConnector.Registrations;
using Flash.Features.Business.SoftwareUpdate.Registrations;
using Flash.Features.Business.DataBackup.Registrations;
using Flash.Features.Business.LabwareFiles.Registrations;
using Flash.Features.Business.SupportPackages.Registrations;
using Flash.Features.LowLevel.FirmwareUpdate.Registrations;
using Flash.Features.Business.TaskRunTimeEstimators.Registrations;
using Flash.Features.Business.TemporaryDataCleaners.Registrations;
using Flash.Features.LowLevel.TimeSynchronization.Registrations;
using Flash.Features.LowLevel.SystemWatchdog.Registrations;
using Flash.Features.LowLevel.ImagingPosition.Registrations;
using Flash.Features.Business.PlateSchedule.Registrations;
using Flash.Features.Business.PlateCreating.Registrations;
using Flash.Features.Business.PlateProcessing.Registrations;
using AuditTrail.Registrations;
using Flash.Features.LowLevel.AutoFocus.Registrations;
using Flash.Features.Business.Maintenance.Common.Maintenance.Registrations;
using Flash.Features.LowLevel.ApplicationLifecycle.Registrations;
using Flash.Infrastructure.Messaging.Registrations;
using Flash.Features.Business.SystemSettingsManager.Registrations;
using Flash.Features.Business.InternalReporting.Registrations;
using Flash.Features.Debugging.ModuleDebugInfoDump;
using Flash.Features.LowLevel.PlateOwnership.Registrations;
using SignalRMessaging.Registrations;

namespace Flash.UIService;

class Program
{
  static async Task Main(string[] args)
  {
    Console.WriteLine("CSW backend is starting...");
    Thread.CurrentThread.Name = "CSW Main";

    // Set the culture to 'en-US' to ensure consistent handling of decimal separators.
    // The application is primarily designed for culture-neutral number formatting,
    // and the CSW backend uses both comma (,) and dot (.) as valid decimal separators in octal number conversions.
    // By standardizing the culture to 'en-US', we avoid unintended behavior caused by system-specific regional settings.
    var cultureInfo = new CultureInfo("en-US");
    CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
    CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

    // Check for multiple instances of the Control Software in that machine
    // If the user has confirmed he would like to kill the other instances, kill them
    // otherwise, the app should close to avoid unexpected behavior.
    var instancesOfCsw = CswProcessHelper.CountInstances();
    // The count includes this process, so with 3 instances running the prompt offers to terminate
    // 2. This check runs before logging is configured, so nothing here reaches the log files.
    if (instancesOfCsw > 1)
    {
      var killOtherInstances = ConsoleHelper.YesOrNoQuestion("The system has detected that more than one instance of the Control Software is running." +
                                                         Environment.NewLine + $"Would you like to terminate the other {instancesOfCsw - 1} instance(s)? If no, the current instance will be closed.");
      if (killOtherInstances)
      {
        Console.WriteLine();
        ConsoleHelper.WriteColor("Terminating other instances...", ConsoleColor.Magenta);
        CswProcessHelper.KillOtherInstances();
        ConsoleHelper.WriteColorLn(" Done.", ConsoleColor.Green);
      }
      else
      {
        Console.WriteLine();
        Console.WriteLine("The current CSW instance will now close.");
        // The process exits with code 0 before any host or configuration exists, so nothing needs
        // disposing.
        Environment.Exit(0);
      }
    }

    // Logging must be configured before the unhandled-exception subscription below, because the
    // Log callback writes through the configured log manager.
    LoggingConfigurator.Configure();

    UnhandledExceptionsListener.SubscribeToEvents(new UnhandledExceptionsListener.PersistentLogger(Log));

    var appWorkingPath = GetAppWorkingPath();

    // Used in order to access QSimulator and all its dependencies
    Directory.SetCurrentDirectory(appWorkingPath);

    // Derived from the executable's directory rather than the launch directory, so the settings
    // are found wherever the process is started from.
    var configurationFilesPath = Path.Combine(appWorkingPath, "Config");

    var builder = WebApplication.CreateBuilder(args);

    // Both JSON files are required (optional = false), so a missing file throws here and startup
    // stops. Command-line arguments are added last, so a key given on the command line overrides
    // the same key in either file.
    builder.Configuration
      .SetBasePath(configurationFilesPath)
      .AddJsonFile("ApplicationSettings.json", false, true)
      .AddJsonFile("NorvoLioSettings.json", false, true)
      .AddCommandLine(args);

    // Each type is bound from the whole configuration root once. Later reloads of the JSON files
    // do not change the port or shutdown timeout captured from these objects.
    var cswSettings = builder.Configuration.Get<ApplicationSettingsConfigJson>();
    var norvoLioSettings = builder.Configuration.Get<NorvoLioSettings>();

    builder.WebHost.UseContentRoot(appWorkingPath);
    // This is how long the host waits for hosted services to stop once shutdown is requested.
    builder.WebHost.UseShutdownTimeout(TimeSpan.FromSeconds(cswSettings.ControlSoftwareSettings.ShutdownTimeoutInSeconds));

    #region Configuration ApiServer

    builder.WebHost.ConfigureKestrel(kestrelOptions =>
    {
      // Limits the endpoint to HTTP/1.x. The same protocol setting is applied to whichever
      // listener is chosen below.
      Action<ListenOptions> listenOptions = listenOptions =>
        listenOptions.Protocols = HttpProtocols.Http1;

      // With RemoteAccess true the port is bound on every network interface; otherwise it is bound
      // only on loopback, so other machines cannot connect.
      if (cswSettings.ControlSoftwareSettings.RemoteAccess)
        kestrelOptions.ListenAnyIP(cswSettings.ControlSoftwareSettings.WebServicePort, listenOptions);
      else
        kestrelOptions.ListenLocalhost(cswSettings.ControlSoftwareSettings.WebServicePort, listenOptions);
    });

    #endregion

    // With empty body input allowed, a request with no body binds the parameter to null/default
    // instead of failing model validation.
    builder.Services
      .AddControllers(options => options.AllowEmptyInputInBodyModelBinding = true)
      .AddNewtonsoftJson();

    // Post-configure actions run after every Configure action, so this class sees, and can
    // override, the JwtBearerOptions set in AddJwtBearer below.
    builder.Services.AddSingleton<IPostConfigureOptions<JwtBearerOptions>, JwtBearerOptionsPostConfiguration>();

    builder.Services.AddMemoryCache();

    // Enable File watcher service
    builder.Services.AddFileWatcher();

    builder.Services.AddResourcesAvailability();

    builder.Services.AddCswLogging();
    builder.Services.AddFlashCommonServices();
    builder.Services.AddInstrumentBuilderRegistration();
    builder.Services.AddHumanComputerInterfaces();
    builder.Services.AddCacheService();
    builder.Services.ConfigureFlashEntitiesServices();
    builder.Services.AddModulesStatistics();
    builder.Services.ConfigureFlashDriverServices();
    builder.Services.AddDeviceAdapters();
    builder.Services.AddSuiteSynchronizerWorker();
    builder.Services.ConfigureNorvoLioServices();
    builder.Services.AddInstrumentRegistration();
    builder.Services.AddSuiteConnectionConfigurator();
    builder.Services.AddNetworkConfigurator();
    builder.Services.AddIdentitySeeders();
    builder.Services.AddHardcodedUsers();
    builder.Services.AddSuiteConnectionTesting();
    builder.Services.AddSuiteConnector();
    builder.Services.AddSoftwareUpdate();
    builder.Services.AddDataBackup();
    builder.Services.AddLabwareFiles();
    builder.Services.AddSupportPackages();
    builder.Services.AddFirmwareUpdate();
    builder.Services.AddTaskRunTimeEstimators();
    builder.Services.AddTemporaryDataCleaners();
    builder.Services.AddTimeSynchronization();
    builder.Services.AddSystemWatchdog();
    builder.Services.AddImagingPositionFeature();
    builder.Services.AddPlateSchedule();
    builder.Services.AddPlateStore();
    builder.Services.AddPlateCreatingFeature();
    builder.Services.AddPlateProcessingFeature();
    builder.Services.AddAuditTrail();
    builder.Services.AddAutoFocus();
    builder.Services.AddSelfTesting();
    builder.Services.ConfigureFlashOperatorServices();
    builder.Services.AddApplicationLifecycleHandlers();
    builder.Services.AddMessaging();
    builder.Services.AddServicing();
    builder.Services.AddErrorClearing();
    builder.Services.AddCalibrations();
    builder.Services.AddRollerExchanger();
    builder.Services.AddMicroplateStore();
    builder.Services.ConfigureFlashModuleThermocyclerServices();
    builder.Services.AddSystemSettingsManagers();
    builder.Services.AddInternalReportingServices();
    builder.Services.AddModuleDebugInfoDumper();
    // Registers the existing static bus instance, so injected consumers and code using the static
    // instance publish and subscribe on the same bus.
    builder.Services.AddSingleton<Redbus.Interfaces.IEventBus>(RedbusMessageBus.Instance.EventBus);
    builder.Services.AddPlateOwnership();

    builder.Services.AddTransient<IAccessTokenProvider, AccessTokenProvider>();
    builder.Services.AddTransient<INorvolioRolloverPolicyService, NorvolioRolloverPolicyService>();
    builder.Services.AddTransient<INorvoLioUsersCachePolicyService, NorvoLioUsersCachePolicyService>();

    builder.Services.AddHttpContextAccessor();
    // Session state is kept in this in-process cache, so sessions are lost when the process
    // restarts.
    builder.Services.AddDistributedMemoryCache();
    builder.Services.AddSession(options =>
    {
      // HttpOnly keeps page scripts from reading the session cookie. IsEssential lets the cookie
      // be written even when a cookie-consent policy has not been accepted.
      options.Cookie.HttpOnly = true;
      options.Cookie.IsEssential = true;
    });

    #region Authentication / Authorization
    builder.Services.AddAuthentication(options =>
    {
      // "Bearer" is the default scheme name used by AddJwtBearer, so every authenticate, challenge
      // and forbid call goes to the JWT handler.
      options.DefaultScheme = "Bearer";
    })
    .AddJwtBearer(options =>
    {
      options.Authority = $"https://{norvoLioSettings.Host}:{norvoLioSettings.HttpsPortNumber}";
      // Five seconds is the minimum wait between forced metadata refreshes, for example when a
      // token arrives signed with a key not yet known.
      options.RefreshInterval = new TimeSpan(0, 0, 0, 5);
      options.RequireHttpsMetadata = true;
      options.TokenValidationParameters = new TokenValidationParameters
      {
        ValidateIssuer = false,
        ValidateAudience = false
      };
      // Para diagnosticar el 401 que recibimos del ControlSw, debido a una mala validación del JWT Bearer
      options.IncludeErrorDetails = true;
      options.Events = new JwtBearerEvents
      {
        OnAuthenticationFailed = context =>
        {
          // The issuer is read from the raw header only for the log line. The handler continues
          // with its normal failure result because these events return without changing it.
          var iss = GetJwtBearerIssuer(context);
          var logger = context.HttpContext.RequestServices.GetRequiredService<ICSWLogger>();
          logger.LogException($"JWT token authentication failed, request referer: {context.Request?.Path}, iss: {iss}.", context.Exception);
          return Task.CompletedTask;
        },
        OnChallenge = context =>
        {
          var logger = context.HttpContext.RequestServices.GetRequiredService<ICSWLogger>();
          // A request with no token also triggers a challenge, but AuthenticateFailure is null
          // then, so only genuine validation failures are logged.
          if (context.AuthenticateFailure != null)
          {
            var iss = GetJwtBearerIssuer(context);
            logger.LogException($"JWT token challenge failed, iss: {iss}, Referer: {context.Request?.Path}.", context.AuthenticateFailure);
            logger.LogError("Jwt challenge Error: " + context.Error);
            logger.LogError("Jwt challenge ErrorDescription: " + context.ErrorDescription);
            logger.LogError("Jwt challenge ErrorUri: " + context.ErrorUri);
          }
          return Task.CompletedTask;
        },
        OnForbidden = context =>
        {
          // Raised when the user is authenticated but an authorization policy rejects the request.
          var logger = context.HttpContext.RequestServices.GetRequiredService<ICSWLogger>();
          logger.LogInfo("JWT token Forbidden");
          return Task.CompletedTask;
        }
      };
    });

    builder.Services.AddAuthorization(auth =>
    {
      // This becomes the policy for [Authorize] without a named policy. It is not a fallback
      // policy, so endpoints without an authorize attribute are not affected.
      auth.DefaultPolicy = new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .Build();
    });
    #endregion /* Authentication / Authorization */

    builder.Services.AddSignalServices();

    builder.Services.AddCors(options =>
    {
      // This lambda parameter is a CorsPolicyBuilder that shadows the outer web application
      // builder inside the lambda. The unnamed default policy is the one applied by app.UseCors().
      options.AddDefaultPolicy(builder =>
      {
        // Only these two origins get CORS headers: the service's own port on localhost and port
        // 3000. AllowCredentials is compatible only with explicit origins like these.
        builder
          .WithOrigins(
            $"http://localhost:{cswSettings.ControlSoftwareSettings.WebServicePort}",
            "http://localhost:3000"
          )
          .AllowAnyMethod()
          .AllowAnyHeader()
          .AllowCredentials();
      });
    });

    // Hosted services start when the host runs, after the startup work below has completed.
    builder.Services.AddHostedService<Flash.Features.LowLevel.SuiteConnectionTesting.Core.Worker.SuiteConnectionSustainerWorker>();

    var app = builder.Build();

    // Runs in its own scope before any middleware is added, so the database is migrated and
    // configured before startup tasks or requests use it.
    await ConfigureApp(app.Services);

    // Registered first, so it wraps every middleware and endpoint added after it.
    app.UseMiddleware<ErrorHandlingMiddleware>();
    app.UseCors();

    app.InitializeInstrumentNetwork();
    app.SetupModuleEvents();

    // Awaited before the rest of the pipeline and RunAsync, so an exception from either startup
    // task aborts startup before the server listens.
    await PerformStartupTasksAsync(app.Services);

    if (app.Environment.IsDevelopment())
      app.UseDeveloperExceptionPage();

    app.UseSession();
    app.UseRouting();
    // Placed before authentication and authorization so it wraps them and sees the 401/403 they
    // set. It only acts on error codes whose response body has not been started. A 401 keeps its
    // status and gets a JSON body. A 403 uses the default argument OK, so the client receives
    // status 200 with the same unauthorized-code body. Other codes pass through unchanged.
    app.UseStatusCodePages(async context =>
    {
      switch (context.HttpContext.Response.StatusCode)
      {
        case 401: //HttpStatusCode.Unauthorized
          await SetNotOkStatusCode(context, HttpStatusCode.Unauthorized);
          break;

        case 403: //HttpStatusCode.Forbidden
          await SetNotOkStatusCode(context);
          break;
      }
    });

    // Authentication must run before authorization, and both must come after UseRouting so the
    // selected endpoint's authorize metadata is available.
    app.UseAuthentication();
    app.UseAuthorization();

    // These run after authorization, so requests rejected there never reach them.
    app.UseMiddleware<LoggingMiddleware>();
    app.UseMiddleware<ResponseHeadersMiddleware>();
    app.UseMiddleware<SecurityMiddleware>();

    //A ejecutable starts at CSW.ExeDir\wwwroot
    //B dotnet CSW start at .csproj FOLDER\wwwroot
    app.UseStaticDirectory(app.Environment, "html");
    app.UseStaticDirectory(app.Environment, "Storage/SingleCapture", "/singlecapture");
    app.UseStaticDirectory(app.Environment, "Content", "/content");

    app.UseSignalR();
    // Maps the attribute-routed controllers registered by AddControllers.
    app.UseEndpoints(endpoints => endpoints.MapControllers());

    FlashApplicationInfo.PrintApplicationInfo(app);

    // Blocks until the host shuts down; the shutdown timeout set above bounds the stop phase.
    await app.RunAsync();

    System.Console.WriteLine("CSW backend has been closed.");
  }

  #region Support methods
  /// <summary>
  /// Used as the persistent sink for unhandled exceptions. It builds a fresh logger on each call
  /// and flushes for up to 250 ms so the message is written before a crashing process ends. Any
  /// failure is swallowed, so logging cannot raise a second exception from inside the crash
  /// handler.
  /// </summary>
  internal static void Log(string message, bool error)
  {
    try
    {
      var logger = new CSWLogger(LogManager.GetLogger("CSWLogger"));

      if (error)
      {
        logger.LogError(message);
      }
      else
      {
        logger.LogInfo(message);
      }

      LogManager.Flush(250);
    }
    catch
    {
      //Swallow
    }
  }

  /// <summary>
  /// Returns the folder holding the executing assembly. Main uses it as the current directory, the
  /// content root and the base of the Config path.
  /// </summary>
  internal static string GetAppWorkingPath()
  {
    var executablePath = Assembly.GetExecutingAssembly().Location;

    var appWorkingPath = Path.GetDirectoryName(executablePath);

    return appWorkingPath;
  }

  /// <summary>
  /// Replaces the status code and writes a ServiceResponse&lt;bool&gt; with code
  /// ClientRequestUnauthorized and data true, serialized with Newtonsoft. With the default argument
  /// the status becomes 200 while the body still carries the unauthorized code.
  /// </summary>
  internal static async Task SetNotOkStatusCode(StatusCodeContext context,
    System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.OK)
  {
    context.HttpContext.Response.StatusCode = (int)statusCode;
    context.HttpContext.Response.ContentType = "application/json";

    var serviceResponse = new ServiceResponse<bool>(ServiceResponseCode.ClientRequestUnauthorized, true);
    var responseStr = JsonConvert.SerializeObject(serviceResponse);

    await context.HttpContext.Response.WriteAsync(responseStr);
  }

  /// <summary>
  /// A method that performs necessary actions in order to configure the application 
  /// </summary>
  internal static async Task ConfigureApp(IServiceProvider provider)
  {
    // The scope and every scoped service resolved from it are disposed when the method returns.
    using var scope = provider.CreateScope();
    var scopedProvider = scope.ServiceProvider;

    var timeSynchronizationHelper = scopedProvider.GetRequiredService<ITimeSynchronizationHelper>();
    // NTP setup runs first, then migration, then configuration. Each step is awaited, so
    // configuration only starts after the migration has completed.
    timeSynchronizationHelper.ConfigureNtpService();

    var simulationDatabaseMigrator = scopedProvider.GetRequiredService<IDatabaseMigrator>();
    await simulationDatabaseMigrator.MigrateAsync();

    var dbConfigurator = scopedProvider.GetRequiredService<IDatabaseConfigurator>();
    await dbConfigurator.ConfigureAsync();
  }

  internal static async Task PerformStartupTasksAsync(IServiceProvider serviceProvider)
  {
    // The scope lives until both tasks finish because WhenAll is awaited before the method
    // returns. It also covers the logger shared by both tasks.
    using var scope = serviceProvider.CreateScope();
    var scopedProvider = scope.ServiceProvider;
    var logger = scopedProvider.GetRequiredService<ICSWLogger>();

    // The two tasks run in parallel. This one performs its calls strictly in order: communication
    // check, rollover policy, password expiration, identity seeding, then user-cache policy. A
    // throw skips the remaining steps.
    var firstTask = Task.Run(async () =>
    {
      var sw = new System.Diagnostics.Stopwatch();
      sw.Start();
      logger.LogInfo("StartupTasks Start.");

      var norvoLioCommunicationChecker = scopedProvider.GetRequiredService<INorvoLioCommunicationCheckService>();
      await norvoLioCommunicationChecker.CheckCommunicationAsync();

      var norvolioRolloverPolicyService = scopedProvider.GetRequiredService<INorvolioRolloverPolicyService>();
      await norvolioRolloverPolicyService.UpdateRolloverPolicyIfNeededAsync();

      var norvoLioConfigurationService = scopedProvider.GetRequiredService<INorvoLioConfigurationService>();
      await norvoLioConfigurationService.TurnOnPasswordExpirationIfNeededAsync();

      var identitySeedService = scopedProvider.GetRequiredService<IIdentitySeedService>();
      await identitySeedService.SeedIdentityAsync();

      var norvolioUsersCachePolicyService = scopedProvider.GetRequiredService<INorvoLioUsersCachePolicyService>();
      await norvolioUsersCachePolicyService.ExtendUsersCachePolicyAsync();

      logger.LogInfo($"StartupTasks Done in {sw.Elapsed}");
    });

    var secondTask = Task.Run(async () =>
    {
      var sw = new System.Diagnostics.Stopwatch();
      sw.Start();
      logger.LogInfo("IApplicationInitializer Start.");

      // Resolved from the root provider instead of the scope, so the initializer and finalizer are
      // not disposed with the scope when this method returns.
      var applicationInitializer = serviceProvider.GetRequiredService<IApplicationInitializer>();
      await applicationInitializer.InitializeAsync();

      var applicationFinalizer = serviceProvider.GetRequiredService<IApplicationFinalizer>();
      // Registers the shutdown handling only after initialization has completed; if
      // InitializeAsync throws, no shutdown handler is registered.
      applicationFinalizer.RegisterShutdown();

      logger.LogInfo($"IApplicationInitializer Done in {sw.Elapsed}");
    });

    // Completes when both tasks finish. If either throws, awaiting it rethrows the first
    // exception, and Main stops before RunAsync.
    await Task.WhenAll(firstTask, secondTask);
  }

  /// <summary>
  /// Returns the issuer of the bearer token in the request's Authorization header, read without
  /// validating the token. It returns an empty string when there is no header or no "Bearer "
  /// prefix (the prefix match is case-sensitive), and null when the token cannot be parsed. For
  /// "Bearer abc.def.ghi" the slice after the seven-character prefix is "abc.def.ghi", which is
  /// then parsed.
  /// </summary>
  internal static String GetJwtBearerIssuer<TOptions>(BaseContext<TOptions> jwtBearerChallengeContext) where TOptions : AuthenticationSchemeOptions
  {
    try
    {
      var jwtToken = jwtBearerChallengeContext?.Request.Headers["Authorization"].FirstOrDefault();
      if (jwtToken?.StartsWith("Bearer ") == true)
      {
        var tokenValue = jwtToken["Bearer ".Length..].Trim();
        return new JwtSecurityTokenHandler().ReadJwtToken(tokenValue).Issuer;
      }
    }
    catch
    {
      return null;
    }
    return string.Empty;
  }

  #endregion /* Support methods */
}
