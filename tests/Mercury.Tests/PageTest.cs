using System.Reflection;
using Bunit;
using KadSchooling.Dtos;
using KadSchooling.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SchoolApi;
using StudentApp;

namespace Mercury.Tests;

/// <summary>
/// Renders the app's pages with the services that MauiProgram.CreateMauiApp() registers, bUnit's JS interop in the
/// place of the web view's (local storage misses unless a test sets it), against the API stand-in started for
/// each test on 127.0.0.1 with the seeded school.
/// </summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    protected readonly WebApplication Api = ApiServer.Build("http://127.0.0.1:0", Settings.ApiKey);
    protected State State => Services.GetRequiredService<State>();

    // Test classes run in parallel, and the app builder fills MAUI's static handler mappers, which take no concurrent writes.
    static readonly object Building = new();

    static PageTest() => DefaultWaitTimeout = TimeSpan.FromSeconds(10);

    protected PageTest()
    {
        Microsoft.Maui.Hosting.MauiApp app;
        lock (Building) app = MauiProgram.CreateMauiApp();
        // bUnit's own JS runtime and navigation stay; the app's registrations come after the rest of bUnit's, so they win.
        var factory = typeof(ServiceProvider).GetProperty("CallSiteFactory", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(app.Services)!;
        foreach (var service in (ServiceDescriptor[])factory.GetType().GetField("_descriptors", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(factory)!)
        {
            if (!(service.ServiceType.Namespace!.StartsWith("Microsoft.AspNetCore.Components") || service.ServiceType.Namespace.StartsWith("Microsoft.JSInterop")))
                Services.Add(service);
        }
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    public async Task InitializeAsync()
    {
        await Api.StartAsync();
        State.BaseUrl = Api.Urls.First();
    }

    async Task IAsyncLifetime.DisposeAsync() => await Api.DisposeAsync();

    /// <summary>Signs a seeded student in as the log-in page does.</summary>
    protected async Task SignInAsync(string id)
    {
        var students = Services.GetRequiredService<MercuryClient.Repos.ClientStudent>();
        State.Student = await students.GetStudentAsync(id);
    }

    protected string Navigated => Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri;
}
