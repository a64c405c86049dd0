// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (the BlazorWebView control of .NET MAUI), which is not served here.
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Shows a <see cref="BlazorWebView"/> on this machine: a browser on 127.0.0.1 plays the phone's web view, and
/// the messages between the page and the components go over a WebSocket.
/// </summary>
public static class BlazorWebViewHost
{
    // Put before the host page's first script: blazor.webview.js talks through window.external.
    // The host page loads blazor.webview.js with autostart="false", so this starts it.
    const string Bridge = """
        <script>
        (() => {
            const socket = new WebSocket(location.origin.replace('http', 'ws') + '/_webview');
            const pending = [], receivers = [];
            socket.onopen = () => pending.splice(0).forEach(m => socket.send(m));
            socket.onmessage = e => receivers.forEach(r => r(e.data));
            window.external.sendMessage = m => socket.readyState === WebSocket.OPEN ? socket.send(m) : pending.push(m);
            window.external.receiveMessage = r => receivers.push(r);
            document.addEventListener('DOMContentLoaded', () => Blazor.start());
        })();
        </script>
        """;

    /// <summary>
    /// Serves <paramref name="view"/> on http://127.0.0.1:<paramref name="port"/>/ (0 takes a free port), prints
    /// the address and returns when the server stops. Each page load gets its own service scope.
    /// </summary>
    public static async Task RunAsync(BlazorWebView view, IServiceProvider services, int port)
    {
        // The host page's folder is the root of the static content; in a build the app's static web assets
        // (its wwwroot and blazor.webview.js) are served from where the build's manifest says.
        var contentRoot = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(view.HostPage)!);
        IFileProvider files = Directory.Exists(contentRoot) ? new PhysicalFileProvider(contentRoot) : new NullFileProvider();
        var hostPageName = Path.GetFileName(view.HostPage)!;
        Uri baseUri = null!;
        Manager content = null!;

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        app.UseWebSockets();

        app.Map("/_webview", async context =>
        {
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            using var closed = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, app.Lifetime.ApplicationStopping);
            var outbox = Channel.CreateUnbounded<string>();
            await using var manager = new Manager(services, baseUri, files, hostPageName, outbox.Writer);
            foreach (var root in view.RootComponents)
                await manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, ParameterView.Empty);
            var sending = Task.Run(async () =>
            {
                try
                {
                    await foreach (var message in outbox.Reader.ReadAllAsync(closed.Token))
                        await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, closed.Token);
                }
                catch (Exception e) when (e is OperationCanceledException or WebSocketException) { }
            });
            var buffer = new byte[16 * 1024];
            var received = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await socket.ReceiveAsync(buffer, closed.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    received.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    manager.Receive(baseUri, Encoding.UTF8.GetString(received.ToArray()));
                    received.SetLength(0);
                }
            }
            // The page went away, or the server stops.
            catch (Exception e) when (e is OperationCanceledException or WebSocketException) { }
            closed.Cancel();
            await sending;
        });

        app.Map("{**path}", async context =>
        {
            // As on a device: a path without a file extension is a page, and falls back on the host page.
            var url = baseUri.GetLeftPart(UriPartial.Authority) + context.Request.GetEncodedPathAndQuery();
            if (!content.TryGet(url, !Path.HasExtension(context.Request.Path.Value), out var status, out var body, out var headers))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.StatusCode = status;
            foreach (var (name, value) in headers)
                context.Response.Headers[name] = value;
            if (context.Response.ContentType?.StartsWith("text/html") != true)
            {
                await body.CopyToAsync(context.Response.Body);
                return;
            }
            var html = await new StreamReader(body).ReadToEndAsync();
            var script = html.IndexOf("<script", StringComparison.OrdinalIgnoreCase);
            await context.Response.WriteAsync(script < 0 ? html : html.Insert(script, Bridge));
        });

        await app.StartAsync();
        baseUri = new Uri(app.Urls.First() + "/");
        content = new Manager(services, baseUri, files, hostPageName, null);
        Console.WriteLine($"Now open {baseUri}");
        await app.WaitForShutdownAsync();
    }

    sealed class Manager(IServiceProvider services, Uri baseUri, IFileProvider files, string hostPage, ChannelWriter<string>? outbox)
        : WebViewManager(services, Dispatcher.CreateDefault(), baseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        // The browser shows the page itself.
        protected override void NavigateCore(Uri absoluteUri) { }

        protected override void SendMessage(string message) => outbox!.TryWrite(message);

        public void Receive(Uri source, string message) => MessageReceived(source, message);

        public bool TryGet(string url, bool page, out int status, out Stream body, out IDictionary<string, string> headers) =>
            TryGetResponseContent(url, page, out status, out _, out body, out headers);
    }
}
