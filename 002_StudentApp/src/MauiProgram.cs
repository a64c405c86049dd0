/*
 * Builds the MAUI app: it registers the App class, an Open Sans font, the Blazor web view and the
 * services the pages inject, then returns the built app.
 */
using KadSchooling.Dtos;
using MercuryClient.Data;
using MercuryClient.Repos;

namespace StudentApp;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				// Registers the font file under the alias OpenSansRegular.
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		builder.Services.AddMauiBlazorWebView();
        // One HttpClient per scope, created without a base address.
        builder.Services.AddScoped(sp => new HttpClient());

        // Transient means each injection gets a new client instance, so pages never share a client
        // object.
        builder.Services
            .AddTransient<Client>()
            .AddTransient<ClientStudent>()
            .AddTransient<ClientApplication>()
            .AddTransient<ClientAccount>()
            .AddTransient<ClientClass>()
            .AddTransient<ClientMark>()
            .AddTransient<ClientConsultation>()
            .AddTransient<ClientAnswer>()
            .AddTransient<ClientAssignment>()
            .AddTransient<ClientMeeting>()
            .AddTransient<ClientReport>()
            .AddTransient<ClientExam>()
            .AddTransient<ClientNews>()
            .AddTransient<ClientProfile>()
            .AddTransient<LocalDb<StudentDto>>()
            .AddTransient<ClientForm>();


        // Scoped means one instance per BlazorWebView. The stage pages share State through
        // it, which is how form progress carries across stages.
        builder.Services.AddScoped<State>();

        return builder.Build();
	}
}
