// Part of the stand-in for Microsoft.AspNetCore.Components.WebView.Maui (see BlazorWebView.cs):
// the WebViewManager behind BlazorWebView.StartAsync, whose web view is a browser. An HttpListener
// on 127.0.0.1 answers GET requests through TryGetResponseContent (host page, static web assets),
// and serves the _framework files of the served Microsoft.AspNetCore.Components.WebView package
// (embedded at build), blazor.webview.js with a prologue that gives the page window.external over
// a WebSocket at /_webview: what the page sends goes to MessageReceived, SendMessage goes to the
// page attached last. When the host page's script tag says autostart="false", as a MAUI host page
// does, the epilogue starts Blazor once the page is loaded.
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

internal sealed class SocketWebViewManager : WebViewManager
{
    private const string SocketPath = "/_webview";

    private const string Prologue = """
        (() => {
            const socket = new WebSocket(location.origin.replace(/^http/, 'ws') + '/_webview');
            const waiting = [];
            let receive = () => { };
            socket.onopen = () => waiting.splice(0).forEach(m => socket.send(m));
            socket.onmessage = e => receive(e.data);
            window.external = {
                sendMessage: m => socket.readyState === WebSocket.OPEN ? socket.send(m) : waiting.push(m),
                receiveMessage: f => receive = f
            };
        })();

        """;

    private const string Epilogue = """

        if (document.currentScript && document.currentScript.getAttribute('autostart') === 'false') {
            window.addEventListener('load', () => Blazor.start());
        }
        """;

    // The package's _framework files (blazor.webview.js, blazor.modules.json), embedded at build.
    private static readonly Dictionary<string, byte[]> Framework = typeof(SocketWebViewManager).Assembly
        .GetManifestResourceNames()
        .Where(name => name.StartsWith("_framework/"))
        .ToDictionary(name => "/" + name, name =>
        {
            using var reader = new StreamReader(typeof(SocketWebViewManager).Assembly.GetManifestResourceStream(name)!);
            var text = reader.ReadToEnd();
            return Encoding.UTF8.GetBytes(name.EndsWith("blazor.webview.js") ? Prologue + text + Epilogue : text);
        });

    private readonly HttpListener _listener = new();
    private readonly Uri _baseUri;
    private Channel<string>? _outbox;

    public SocketWebViewManager(IServiceProvider services, Uri baseUri, IFileProvider files, string hostPage)
        : base(services, Dispatcher.CreateDefault(), baseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        _baseUri = baseUri;
        _listener.Prefixes.Add(baseUri.AbsoluteUri);
        _listener.Start();
        _ = AcceptAsync();
    }

    public static Uri Address(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        return new Uri($"http://127.0.0.1:{port}/");
    }

    /// <summary>The address that a browser is to open (StartAsync hands it to the head).</summary>
    public Uri? StartUri { get; private set; }

    // Only the host navigates through here, before any browser has the page: it sets the address to open.
    protected override void NavigateCore(Uri absoluteUri) => StartUri = absoluteUri;

    protected override void SendMessage(string message) => _outbox?.Writer.TryWrite(message);

    private async Task AcceptAsync()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            _ = Task.Run(() => AnswerAsync(context));
        }
    }

    private async Task AnswerAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var url = context.Request.Url!;
            if (url.AbsolutePath == SocketPath && context.Request.IsWebSocketRequest)
            {
                await BridgeAsync((await context.AcceptWebSocketAsync(null)).WebSocket);
                return;
            }
            if (Framework.TryGetValue(url.AbsolutePath, out var file))
            {
                response.ContentType = url.AbsolutePath.EndsWith(".js") ? "text/javascript" : "application/json";
                await response.OutputStream.WriteAsync(file);
            }
            // Only a page load falls back on the host page (a client-side route); a missing file stays missing.
            else if (TryGetResponseContent(url.AbsoluteUri, context.Request.AcceptTypes?.Contains("text/html") == true,
                out var status, out var text, out var content, out var headers))
            {
                response.StatusCode = status;
                response.StatusDescription = text;
                foreach (var (name, value) in headers)
                {
                    if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        response.ContentType = value;
                    else if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        response.Headers[name] = value;
                }
                await using (content)
                {
                    await content.CopyToAsync(response.OutputStream);
                }
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine($"BlazorWebView: {context.Request.Url}: {e.Message}");
            response.Abort();
        }
    }

    // One page at a time, as in a web view: a page that connects takes over from the one before,
    // which is heard no more.
    private async Task BridgeAsync(WebSocket socket)
    {
        var outbox = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
        Interlocked.Exchange(ref _outbox, outbox)?.Writer.TryComplete();
        var sending = SendAllAsync(socket, outbox.Reader);
        var buffer = new byte[16 * 1024];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                var part = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (part.MessageType == WebSocketMessageType.Close)
                    break;
                message.Write(buffer, 0, part.Count);
                if (!part.EndOfMessage)
                    continue;
                var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                message.SetLength(0);
                if (_outbox == outbox)
                    _ = Dispatcher.InvokeAsync(() => MessageReceived(_baseUri, text));
            }
        }
        catch (WebSocketException)
        {
            // the page went away without closing
        }
        Interlocked.CompareExchange(ref _outbox, null, outbox);
        outbox.Writer.TryComplete();
        await sending;
        socket.Dispose();
    }

    private static async Task SendAllAsync(WebSocket socket, ChannelReader<string> messages)
    {
        try
        {
            await foreach (var message in messages.ReadAllAsync())
                await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException)
        {
            // the page went away; what it has not received is lost with it
        }
    }
}
