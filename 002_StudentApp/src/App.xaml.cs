/*
 * Starts the MAUI app with MainPage as its root page.
 */
namespace StudentApp;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();

        MainPage = new MainPage();
    }
}
