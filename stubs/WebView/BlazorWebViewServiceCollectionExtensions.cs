// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (the BlazorWebView control of .NET MAUI), which is not served here.
using Microsoft.Maui.Dispatching;

namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>
    /// Registers the services of the web view. Off a device MAUI has no dispatcher, and a bindable value
    /// that changes throws without one, so this also gives MAUI one that runs work at once.
    /// </summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        DispatcherProvider.SetCurrent(new InlineDispatcher());
        return services.AddBlazorWebView();
    }

    sealed class InlineDispatcher : IDispatcherProvider, IDispatcher
    {
        public IDispatcher? GetForCurrentThread() => this;

        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}
