using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Mercury.Tests;

/// <summary>The settings the app reads, set once for every test: the API stand-in of the page tests listens at BaseUrl.</summary>
static class Settings
{
    public const string ApiKey = "test-key";
    public static string BaseUrl { get; private set; } = "";

    [ModuleInitializer]
    internal static void Init()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        BaseUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        Environment.SetEnvironmentVariable("MERCURY_BASE_URL", BaseUrl);
        Environment.SetEnvironmentVariable("MERCURY_API_KEY", ApiKey);
        Environment.SetEnvironmentVariable("MERCURY_SECRET", "test-secret");
    }
}
