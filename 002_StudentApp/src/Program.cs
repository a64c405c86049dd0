// The start on this machine: what the Android head does (MauiProgram.CreateMauiApp()), then the web view
// stand-in serves the MainPage's BlazorWebView on 127.0.0.1 and prints the address.
using Microsoft.AspNetCore.Components.WebView.Maui;
using StudentApp;

var app = MauiProgram.CreateMauiApp();
var page = (ContentPage)((Application)app.Services.GetRequiredService<IApplication>()).MainPage!;
var port = int.TryParse(Environment.GetEnvironmentVariable("STUDENTAPP_PORT"), out var p) ? p : 0;
await BlazorWebViewHost.RunAsync((BlazorWebView)page.Content, app.Services, port);
