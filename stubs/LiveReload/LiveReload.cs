// Stand-in for Westwind.AspNetCore.LiveReload (not served here): watches the folder, tells connected pages
// to reload over a WebSocket, and adds the client script to text/html responses.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;

namespace Westwind.AspNetCore.LiveReload;

public enum FileInclusionModes
{
    /// <summary>
    /// This stub has only DontProcess, while the library's enum also offers ContinueProcessing and
    /// ForceRefresh.
    /// </summary>
    DontProcess
}

public class LiveReloadConfiguration
{
    public bool LiveReloadEnabled { get; set; }
    public string FolderToMonitor { get; set; } = "";
    public Func<string, FileInclusionModes>? FileInclusionFilter { get; set; }
}

public static class LiveReloadMiddlewareExtensions
{
    private const string SocketPath = "/__livereload";
    private const string Script = "<script>new WebSocket((location.protocol == 'https:' ? 'wss://' : 'ws://') + location.host + '" + SocketPath + "').onmessage = () => location.reload();</script>";
    private static readonly ConcurrentDictionary<WebSocket, bool> Sockets = new();

    public static IServiceCollection AddLiveReload(this IServiceCollection services, Action<LiveReloadConfiguration> configure)
    {
        var config = new LiveReloadConfiguration();
        configure(config);
        return services.AddSingleton(config);
    }

    public static IApplicationBuilder UseLiveReload(this IApplicationBuilder app)
    {
        var config = app.ApplicationServices.GetRequiredService<LiveReloadConfiguration>();
        if (!config.LiveReloadEnabled)
        {
            return app;
        }

        var watcher = new FileSystemWatcher(config.FolderToMonitor) { IncludeSubdirectories = true, EnableRaisingEvents = true };
        FileSystemEventHandler changed = (_, e) =>
        {
            // Here a change to any file triggers a reload unless the filter returns DontProcess,
            // whereas the library also limits reloads to its configured client file extensions.
            if (config.FileInclusionFilter?.Invoke(e.FullPath) != FileInclusionModes.DontProcess)
            {
                foreach (var socket in Sockets.Keys)
                {
                    _ = socket.SendAsync(Encoding.UTF8.GetBytes("reload"), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
        };
        watcher.Changed += changed;
        watcher.Created += changed;
        watcher.Renamed += (sender, e) => changed(sender, e);
        app.ApplicationServices.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.Register(watcher.Dispose);

        app.UseWebSockets();
        return app.Use(async (context, next) =>
        {
            if (context.Request.Path == SocketPath && context.WebSockets.IsWebSocketRequest)
            {
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                Sockets[socket] = true;
                while (socket.State == WebSocketState.Open)
                {
                    await socket.ReceiveAsync(new byte[64], CancellationToken.None);
                }

                Sockets.TryRemove(socket, out _);
                return;
            }

            var body = context.Response.Body;
            using var buffer = new MemoryStream();
            context.Response.Body = buffer;
            await next(context);
            context.Response.Body = body;
            if (context.Response.ContentType?.StartsWith("text/html") == true)
            {
                var html = Encoding.UTF8.GetString(buffer.ToArray());
                var end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                var bytes = Encoding.UTF8.GetBytes(end < 0 ? html + Script : html.Insert(end, Script));
                context.Response.ContentLength = bytes.Length;
                await body.WriteAsync(bytes);
                return;
            }

            buffer.Position = 0;
            await buffer.CopyToAsync(body);
        });
    }
}
