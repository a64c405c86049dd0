// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (the BlazorWebView control of .NET MAUI), which is not served here.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>A view that renders Razor components; on this machine <see cref="BlazorWebViewHost"/> shows it in a browser.</summary>
public class BlazorWebView : View
{
    /// <summary>Path of the host page, relative to the app; its folder is the root of the static content.</summary>
    public string? HostPage { get; set; }

    public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();
}

/// <summary>A component rendered into the element of the host page that <see cref="Selector"/> picks.</summary>
public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}
