using System.Diagnostics;
using System.Text;

namespace Storefront.Local.Tests;

public sealed class Run : IDisposable
{
    /// <summary>
    /// Walks up from the test binaries to the first folder that holds stubs/StorefrontApi.
    /// </summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    public static readonly string Storefront = Path.Combine(Root, "src", "bin", "Debug", "net10.0", "storefront");
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public Run(string file, string arguments, int vendorPort = 5599)
    {
        var info = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
        // The stubs folder goes first on PATH, so commands found there win over the system's;
        // StartTests expects an xdg-open line in the output.
        info.Environment["PATH"] = Path.Combine(Root, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
        info.Environment["STOREFRONT_VENDOR_URL"] = $"http://127.0.0.1:{vendorPort}";
        _process = new Process { StartInfo = info };
        // Output events arrive on other threads, so the shared buffer is locked for both writes
        // and reads.
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public static Run StandIn(int port, string contentRoot) =>
        new Run("dotnet", $"{Root}/stubs/StorefrontApi/bin/Debug/net10.0/StorefrontApi.dll --urls http://127.0.0.1:{port} --contentRoot {contentRoot}").WaitFor("Now listening");

    public static string CopyTheme()
    {
        var theme = Directory.CreateTempSubdirectory("theme").FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "tests", "theme"), "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(theme, Path.GetRelativePath(Path.Combine(Root, "tests", "theme"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }

        return theme;
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    public Run WaitFor(string text)
    {
        SpinWait.SpinUntil(() => Output.Contains(text) || _process.HasExited, 60000);
        // Waits up to 60 seconds, or stops early if the process exits; either way, missing text
        // throws with the whole output as the message.
        return Output.Contains(text) ? this : throw new Exception(Output);
    }

    public string Exit()
    {
        Assert.True(_process.WaitForExit(60000), Output);
        // The parameterless WaitForExit also waits for the redirected streams to finish, so the
        // last lines are in Output.
        _process.WaitForExit();
        return Output;
    }

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill(true);
    }

    /// <summary>
    /// TrimEnd drops a trailing slash, without which GetDirectoryName would give back the same
    /// folder.
    /// </summary>
    private static string FindRoot(string directory) =>
        Directory.Exists(Path.Combine(directory, "stubs", "StorefrontApi")) ? directory : FindRoot(Path.GetDirectoryName(directory.TrimEnd('/'))!);
}

public class Server : IDisposable
{
    public readonly string StandInRoot;
    public readonly Run StandIn;
    /// <summary>
    /// Field initializers run before the constructor body, so each server has its own theme copy
    /// before the storefront starts on it.
    /// </summary>
    public readonly string Theme = Run.CopyTheme();
    public readonly Run Storefront;
    public readonly HttpClient Client;

    public Server() : this(5511, 5599, Path.Combine(Run.Root, "stubs", "StorefrontApi")) { }

    protected Server(int port, int vendorPort, string standInRoot)
    {
        StandInRoot = standInRoot;
        StandIn = Run.StandIn(vendorPort, standInRoot);
        Storefront = new Run(Run.Storefront, $"--token tcs_abc_0123456789abcdef0123456789abcdef -d {Theme} -p {port}", vendorPort).WaitFor("[INFO] Press Ctrl+C");
        // Redirects are not followed, so tests see 301/302 and Location. Cookies are not kept, so
        // each Send states its own. Any certificate is accepted from the local HTTPS server.
        Client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator, AllowAutoRedirect = false, UseCookies = false })
        {
            BaseAddress = new Uri($"https://localhost:{port}")
        };
        // Polls robots.txt for up to 30 seconds until a request completes, whatever its status.
        SpinWait.SpinUntil(() => Client.GetAsync("/robots.txt").ContinueWith(t => t.IsCompletedSuccessfully).Result, 30000);
    }

    public async Task<(HttpResponseMessage Response, string Body)> Send(string path, string cookies = "", string? json = null)
    {
        var request = new HttpRequestMessage(json == null ? HttpMethod.Get : HttpMethod.Post, path);
        // Every request carries the loja-teste store name first, and any extra cookies follow the
        // semicolon.
        request.Headers.Add("Cookie", "storefront-local-store-name=loja-teste;" + cookies);
        if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        var response = await Client.SendAsync(request);
        return (response, await response.Content.ReadAsStringAsync());
    }

    public void Dispose()
    {
        Storefront.Dispose();
        StandIn.Dispose();
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<Server>;
