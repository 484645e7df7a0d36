// Test helpers for the Shared tests: a loopback HTTP listener and fakes for the client's services.
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Tests.Shared;

/// <summary>
/// A minimal HTTP server that answers every request with the same Status and Reply and records each
/// request.
/// </summary>
public sealed class Loopback : IDisposable
{
    readonly HttpListener listener = new();
    public string Url { get; }
    /// <summary>
    /// Status and Reply are read fresh for each request, so tests set them before making a call.
    /// </summary>
    public int Status = 200;
    public string Reply = "{}";
    public List<(string Method, string Url, string Body, string Key)> Requests { get; } = new();

    public Loopback()
    {
        // Binding to port 0 lets the OS pick a free port. The probe is then stopped so
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            // After Close, GetContextAsync throws, which ends the loop.
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            // The request is recorded before the response is written, so it is already in the list
            // when the client's await completes.
            using (var reader = new StreamReader(ctx.Request.InputStream))
                lock (Requests) Requests.Add((ctx.Request.HttpMethod, ctx.Request.RawUrl, reader.ReadToEnd(), ctx.Request.Headers["X-Key"]));
            var bytes = Encoding.UTF8.GetBytes(Reply);
            ctx.Response.StatusCode = Status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }
    }

    /// <summary>
    /// Closing stops the listener, and that ends Serve.
    /// </summary>
    public void Dispose() => listener.Close();
}

/// <summary>
/// All three checks return the same online flag.
/// </summary>
public class FakeInternet(bool online) : IInternetConnectionHelper
{
    public bool InternetAccess() => online;
    public bool InternetAccess(IDialogService dialogService, bool showError = true) => online;
    public bool OnWifi() => online;
}

public class FakeRestClientGeneric : IMyRestClientGeneric
{
    /// <summary>
    /// Silent login always reports success.
    /// </summary>
    public Task<bool> SilentLogin(bool navigateToLoginOnError = false) => Task.FromResult(true);
}
