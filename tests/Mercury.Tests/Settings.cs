using System.Runtime.CompilerServices;

namespace Mercury.Tests;

/// <summary>The settings the app reads, set once for every test; page tests point State.BaseUrl at their own API stand-in.</summary>
static class Settings
{
    public const string ApiKey = "test-key";
    public const string BaseUrl = "http://school.test";

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("MERCURY_BASE_URL", BaseUrl);
        Environment.SetEnvironmentVariable("MERCURY_API_KEY", ApiKey);
        Environment.SetEnvironmentVariable("MERCURY_SECRET", "test-secret");
    }
}
