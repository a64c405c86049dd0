using System.Text.RegularExpressions;
using Bunit;
using MercuryClient.Repos;
using Microsoft.Extensions.DependencyInjection;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class PasswordResetTests : PageTest
{
    IRenderedComponent<PasswordReset> AskForCode(string surname)
    {
        var page = Render<PasswordReset>();
        page.Find("input[placeholder='Enter your surname']").Change(surname);
        page.Find("select").Change("Email");
        page.Find("form").Submit();
        return page;
    }

    [Fact]
    public async Task The_code_from_the_sign_in_service_resets_the_password_to_the_student_id()
    {
        // The API stand-in, running in this process, writes the code it sends to the console.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            var page = AskForCode("Moyo");
            var code = page.WaitForElement("input[placeholder='Authorisation Code']");
            Assert.Contains("An email has been sent to your email address", page.Find("p.text-info").TextContent);
            code.Change(Regex.Match(output.ToString(), @"code for S1001 by Email: (\d+)").Groups[1].Value);
            page.Find("form").Submit();

            page.WaitForAssertion(() => Assert.Equal("Your student ID is S1001 and your password has been set to s1001.", page.Find(".alert-success").TextContent));
            Assert.True(await Services.GetRequiredService<ClientStudent>().AuthenticateAsync("S1001", "s1001"));
        }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void An_unknown_surname_shows_the_message()
    {
        var page = AskForCode("Nobody");

        page.WaitForAssertion(() => Assert.Equal("No student with the given surname was found.", page.Find(".alert-danger").TextContent));
    }
}
