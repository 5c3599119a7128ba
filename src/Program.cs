/*
 * Runs a local development server for a storefront theme folder from the command line. Main parses
 * the options, optionally saves them, falls back to a saved token, and checks the token format and
 * the folder layout before calling Start. Any of these failures prints the help screen built by
 * DisplayHelp. Start registers scoped services that read templates, queries and settings from the
 * local folder. It then wires middleware, a checkout branch, a color image endpoint and live
 * reload, and serves only if the version check passes. Both DisplayHelp and Start block on that
 * HTTP version check.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using CommandLine;
using CommandLine.Text;
using Storefront.Render.Core.Interfaces;
using Storefront.Render.Core.Interfaces.Services;
using Storefront.Render.Core.Services;
using Storefront.Render.Infrastructure.TemplateEngine;
using Storefront.Shared;
using Storefront.Site.Core.Entities.Settings;
using Storefront.Site.Core.Interfaces.Clients;
using Storefront.Site.Core.Interfaces.Entities;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;
using Storefront.Site.Core.Middlewares;
using Storefront.Site.Core.RequestHandlers;
using Storefront.Site.Core.Services;
using Storefront.Site.Infrastructure.Clients;
using Storefront.Site.Infrastructure.Repositories;
using Storefront.Site.Local.Middlewares;
using Storefront.Site.Local.Models;
using Storefront.Site.Local.Repositories;
using Westwind.AspNetCore.LiveReload;

class Program
{
    static void Main(string[] args)
    {
        // Help and version output are turned off in the parser, so every parse failure falls
        // through to WithNotParsed, where DisplayHelp prints the single customized help screen.
        var parser = new Parser(with => { with.HelpWriter = null; with.AutoHelp = false; with.AutoVersion = false; });
        var parserResult = parser.ParseArguments<StartOptions>(args);
        parserResult.WithParsed(options =>
        {
            // Saving happens before any validation, so the options are written even if the token
            // or folder checks below fail; a save error is reported but does not stop startup.
            if (options.Save)
            {
                var saveResult = StartOptions.SaveConfiguration(options);
                if (saveResult.IsSuccess)
                {
                    Console.WriteLine("[INFO] Configuration saved.");
                }
                else
                {
                    Console.WriteLine("[ERROR] Failed to save configuration. Cause: " + saveResult.ErrorMessage);
                }
            }

            // A token given on the command line wins; the saved configuration is read only when
            // none was passed, and a failed read simply leaves the token null.
            if (options.Token == null)
            {
                var configResult = StartOptions.GetConfiguration();
                if (configResult.IsSuccess)
                {
                    var config = configResult.Content;
                    options.Token ??= config.Token;
                }

                if (options.Token == null)
                {
                    var customMessages = new List<string> { "ERROR(S):", "   Token not found." };
                    DisplayHelp<StartOptions>(parserResult, customMessages);
                    return;
                }
            }

            // Case-insensitive match: the literal tcs_ prefix, a segment of 1 to 5 letters or
            // digits, an underscore, then exactly 32 letters or digits; a 6-character middle
            // segment or 31 trailing characters fails.
            var regex = new Regex("^tcs_[0-9a-z]{1,5}_[0-9a-z]{32}$", RegexOptions.IgnoreCase);
            var match = regex.Match(options.Token);
            if (!match.Success)
            {
                var customMessages = new List<string> { "ERROR(S):", "   Token is in invalid format, please revise:", "   Expected pattern: tcs_ + 1-5 letters/numbers + _ + 32 digits", "   Example:  tcs_xxxxx_ffffffffffffffffffffffffffffffff", "   Provided: " + options.Token };
                DisplayHelp<StartOptions>(parserResult, customMessages);
                return;
            }

            // Relative paths are resolved against the working directory, and GetFullPath then
            // collapses segments such as '..'; for example, ../site run from /home/u/app becomes
            // /home/u/site.
            if (!Path.IsPathFullyQualified(options.DirectoryPath))
            {
                options.DirectoryPath = Path.Combine(Environment.CurrentDirectory, options.DirectoryPath);
            }

            var directoryPath = Path.GetFullPath(options.DirectoryPath);
            if (!IsValidWakeDirectory(directoryPath))
            {
                var customMessages = new List<string> { "ERROR(S):", "   The specified directory is missing core directories.", "   Try cloning from https://git.vendor.example/", "   Directory path used: " + directoryPath };
                DisplayHelp<StartOptions>(parserResult, customMessages);
                return;
            }

            // Start blocks in app.Run for as long as the server runs.
            Start(options.Token, directoryPath, options.Port);
            
        })
        .WithNotParsed(_ => DisplayHelp<StartOptions>(parserResult, new List<string>()));
    }

    /// <summary>
    /// Prints the help screen with the custom lines placed before the option list. It blocks on the
    /// version check, so showing help makes a network call, and a version mismatch or a failed
    /// status appends the outdated warning.
    /// </summary>
    static void DisplayHelp<T>(ParserResult<T> result, List<string> customMessages)
    {
        var version = GetCurrentVersion();
        var isVersionGood = CheckIfVersionIsAboveLatest(version.ToString()).Result;
        if (!isVersionGood)
        {
            customMessages.Add("WARNING(S):");
            customMessages.Add("   You're running an outdated version, please download the latest version at: https://docs.vendor.example/docs/local");
        }
        var helpText = CommandLine.Text.HelpText.AutoBuild(result, h =>
        {
            h.AutoVersion = false;
            h.AutoHelp = false;
            h.AdditionalNewLineAfterOption = false;
            h.Heading = "bravono.storefront  " + version?.ToString();
            // DefaultParsingErrorsHandler adds the parser's own errors, so argument errors appear
            // next to the custom messages.
            return HelpText.DefaultParsingErrorsHandler(result, h);
        }, e => e, false, 80);

        helpText.Copyright = string.Empty;
        // The prepended newline separates the heading from the custom lines; with an empty list
        // only that blank line is added.
        helpText.AddPreOptionsLines(customMessages.Prepend("\n"));

        Console.WriteLine(helpText);
    }

    /// <summary>
    /// Configures and runs the web host for one local folder and an optional port, and returns
    /// without serving when the version check fails.
    /// </summary>
    static void Start(string token, string path, int? port)
    {

        var builder = WebApplication.CreateBuilder();

        // With every logging provider removed, the console shows only the [INFO] and [ERROR] lines
        // written below.
        builder.Logging.ClearProviders();

        // Configure services
        builder.Services.AddControllers();
        builder.Services.AddHttpContextAccessor();
        builder.Services.AddScoped<IGraphQlClient, GraphQlClient>();
        builder.Services.AddScoped<IFilesRepository, LocalFilesRepository>();
        // Registered both behind IFilesRepository and as its own type, so it resolves either way;
        // each registration yields its own instance per scope.
        builder.Services.AddScoped<LocalFilesRepository>();
        builder.Services.AddScoped<IQueryResultRepository, QueryResultRepository>();
        builder.Services.AddScoped<IRenderRepository, LocalRenderRepository>();
        builder.Services.AddScoped<ISettingsRepository, SettingsRepository>();
        builder.Services.AddScoped<IUriRepository, UriRepository>();
        builder.Services.AddScoped<ICustomerAuthRepository, CustomerAuthGraphRepository>();
        builder.Services.AddScoped<CheckoutRequestHandler>();
        builder.Services.AddScoped<CheckoutPageService>();
        builder.Services.AddScoped<CustomerAuthService>();
        builder.Services.AddScoped<IRouteService, RouteService>();
        builder.Services.AddScoped<IPageService, PageService>();
        builder.Services.AddScoped<IColorService, ColorService>();
        builder.Services.AddScoped<IPartnerService, PartnerService>();
        builder.Services.AddScoped<ITemplateRepository, LocalTemplateRepository>();
        builder.Services.AddScoped<ITemplateRenderer, TemplateRenderer>();
        builder.Services.AddScoped<IScopedMemoryCache, ScopedMemoryCache>();
        builder.Services.AddScoped<ITemplateService, TemplateService>();
        
        // Named client for the storefront GraphQL API; every request from it carries the access
        // token and the storefront-local header set to true.
        builder.Services.AddHttpClient("StorefrontAPI", c =>
        {
            c.BaseAddress = new Uri(VendorUrl.Of("https://storefront-api.vendor.example/graphql"));
            c.DefaultRequestHeaders.Add("TCS-Access-Token", token);
            c.DefaultRequestHeaders.Add("storefront-local", "true");
        });
        // The store is built once per request scope, so pages.json under Configs is read and
        // deserialized again on each request; a missing or malformed file makes resolving IStore
        // throw.
        builder.Services.AddScoped<IStore>(provider => new Store()
        {
            StoreName = "Local",
            Theme = "local",
            IsLocal = true,
            LocalPath = path,
            PageSettings = System.Text.Json.JsonSerializer.Deserialize<List<PageSetting>>(File.ReadAllText(Path.Combine(path, "Configs", "pages.json"))),
            AdminSettings = new AdminSettings()
        });
        builder.Services.AddLiveReload(config =>
        {
            config.LiveReloadEnabled = true;
            config.FolderToMonitor = path;
            config.FileInclusionFilter = (s) => Westwind.AspNetCore.LiveReload.FileInclusionModes.DontProcess;
        });

        var app = builder.Build();
        app.UseRouting();

        // These two middlewares are added before the checkout branch below, so they also run for
        // checkout requests.
        app.UseMiddleware<StoreIdentifierMiddleware>();
        app.UseMiddleware<CheckoutValidationMiddleware>();
        
        // Requests for which Condition returns true go into a terminal branch and never reach the
        // color endpoint, authorization, live reload or controllers added later. Both lambdas
        // resolve the handler from the same request scope, so they share one instance.
        app.MapWhen(context =>
        {
            var requestHandler = context.RequestServices.GetRequiredService<CheckoutRequestHandler>();
            return requestHandler.Condition(context);
        }, appBuilder =>
        {
            appBuilder.Run(context =>
            {
                var requestHandler = context.RequestServices.GetRequiredService<CheckoutRequestHandler>();
                return requestHandler.Handle(context);
            });
        });
        
        // Writes the bytes that IColorService builds from the query string as a PNG response.
        app.MapGet("/colorhandler", async (HttpContext httpContext, IColorService colorService) =>
        {
            var image = await colorService.GetImage(httpContext.Request.Query);
            httpContext.Response.ContentType = "image/png";
            await httpContext.Response.Body.WriteAsync(image);
        });
        
        app.UseAuthorization();
        app.UseLiveReload();
        app.MapControllers();

        var version = GetCurrentVersion();
        // The check runs again before serving: if major and minor differ from the published
        // version, or it cannot be fetched, the docs page opens and the server never starts.
        var isVersionGood = CheckIfVersionIsAboveLatest(version.ToString()).Result;
        
        if (!isVersionGood)
        {
            Console.WriteLine("[ERROR] You're running an outdated version, please download the latest version at: https://docs.vendor.example/docs/local");
            OpenUrl("https://docs.vendor.example/docs/local");
            return;
        }
        
        // Without a port the server listens on 5501; the browser is opened just before app.Run,
        // which then blocks until the process is stopped.
        var url = port.HasValue ? $"https://localhost:{port}" : $"https://localhost:5501";

        Console.WriteLine($"[INFO] Starting server at: {url}");
        Console.WriteLine($"[INFO] Watching files at: {path}");
        Console.WriteLine($"[INFO] Press Ctrl+C to exit.");

        OpenUrl(url);
        app.Run(url);
    }

    /// <summary>
    /// Opens the URL in the default browser through the shell on Windows, xdg-open on Linux and
    /// open on macOS; on any other platform it does nothing.
    /// </summary>
    internal static void OpenUrl(string url)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = url });
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            Process.Start("xdg-open", url);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            Process.Start("open", url);
        }
    }

    /// <summary>
    /// Accepts a folder only if it exists and has immediate subfolders named Components, Pages,
    /// Configs and Queries. The comparison is ordinal, so a folder named pages does not count as
    /// Pages, and extra folders are ignored.
    /// </summary>
    static bool IsValidWakeDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            return false;
        }

        string[] folders = Directory.GetDirectories(path);
        folders = folders.Select(directory => Path.GetFileName(directory)).ToArray();

        return folders.Contains("Components") &&
               folders.Contains("Pages") &&
               folders.Contains("Configs") &&
               folders.Contains("Queries");
    }
    
    static Version? GetCurrentVersion() {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        return assembly.GetName().Version;
    }

    /// <summary>
    /// Downloads the published latest version text and compares it with the given version. A
    /// non-success status yields false, so a failing source counts as outdated; an exception from
    /// the request, such as no network, reaches the caller.
    /// </summary>
    static async Task<bool> CheckIfVersionIsAboveLatest(string version)
    {
        using (var httpClient = new HttpClient())
        {
            var response = await httpClient.GetAsync(VendorUrl.Of("https://static.vendor.example/storefront-local/latest/version.txt"));
            if (response.IsSuccessStatusCode)
            {
                var latestVersion = await response.Content.ReadAsStringAsync();
                return CompareVersion(version, latestVersion.Trim());
            }
            return false;
        }
    }

    static bool CompareVersion(string currentVersion, string latestVersion)
    {
        var c = currentVersion.Split('.');
        var l = latestVersion.Split('.');
        
        return c[0] == l[0] && c[1] == l[1];
    }
}
