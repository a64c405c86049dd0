/*
 * Android entry activity, marked as the launcher with the splash theme; it handles the listed
 * configuration changes itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace StudentApp
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {

    }
}
