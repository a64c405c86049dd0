/*
 * Content page whose layout comes from its XAML, loaded by InitializeComponent.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;


namespace StudentApp;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }

    
}
