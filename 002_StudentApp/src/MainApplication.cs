/*
 * Android application class that builds the MAUI app through MauiProgram when the platform starts
 * it.
 */
using Android.App;
using Android.Runtime;

namespace StudentApp;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
