/*
 * Drives the two-step password reset page: surname and national identification request a code by
 * email, and the code then resets the password. Because the codes appear only on the console, most
 * tests run inside WithConsoleAsync, which captures Console.Out and pulls the code out with a
 * regular expression. The tests cover a successful reset that is checked by signing in, two
 * students with the same surname, an unknown surname, and a reset call that fails once the code
 * has been requested.
 */
using System.Text.RegularExpressions;
using Bunit;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.Extensions.DependencyInjection;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class PasswordResetTests : PageTest
{
    /// <summary>
    /// Fills in the first step with Email as the delivery method, submits, and returns at once;
    /// callers wait for either the code box or an alert.
    /// </summary>
    IRenderedComponent<PasswordReset> AskForCode(string surname, string natId)
    {
        var page = Render<PasswordReset>();
        page.Find("input[placeholder='Enter your surname']").Change(surname);
        page.Find("input[placeholder='Enter your national identification']").Change(natId);
        page.Find("select").Change("Email");
        page.Find("form").Submit();
        return page;
    }

    // The API stand-in, running in this process, writes the codes it sends to the console.
    async Task WithConsoleAsync(Func<StringWriter, Task> test)
    {
        // Console.SetOut is process-wide, so the old writer is kept and put back in finally, even
        // when the test throws.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { await test(output); }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public Task The_code_from_the_sign_in_service_resets_the_password_to_a_new_one_that_is_shown() => WithConsoleAsync(async output =>
    {
        var page = AskForCode("Moyo", "63-1001001-A-12");
        var code = page.WaitForElement("input[placeholder='Authorisation Code']");
        Assert.Contains("An email has been sent to your email address", page.Find("p.text-info").TextContent);
        // The digits after "code for S1001 by Email: " in the captured output are typed into the
        // code box; if there is no match, Groups[1].Value is empty.
        code.Change(Regex.Match(output.ToString(), @"code for S1001 by Email: (\d+)").Groups[1].Value);
        page.Find("form").Submit();

        var message = page.WaitForElement(".alert-success").TextContent;
        // The pattern is anchored at both ends and captures a password of at least eight word
        // characters; any other wording gives an empty string, and the sign-in below then fails.
        var password = Regex.Match(message, @"^Your student ID is S1001 and your password has been set to (\w{8,})\.$").Groups[1].Value;
        Assert.NotEqual("s1001", password);
        Assert.True(await Services.GetRequiredService<ClientStudent>().AuthenticateAsync("S1001", password));
    });

    [Fact]
    public Task Students_who_share_a_surname_are_told_apart_by_their_national_identification() => WithConsoleAsync(async output =>
    {
        // Adds a second Moyo with a different national identification, so the surname alone cannot
        // pick the student.
        await Services.GetRequiredService<Client>().PostAsync("students", new { Id = "S1005", Surname = "Moyo", NatId = "63-1005005-E-12", Email = "chipo.moyo@example.com", IsActive = true });

        AskForCode("Moyo", "63-1005005-E-12").WaitForElement("input[placeholder='Authorisation Code']");

        Assert.Matches(@"code for S1005 by Email: \d+", output.ToString());
        Assert.DoesNotContain("code for S1001", output.ToString());
    });

    [Fact]
    public void An_unknown_surname_shows_the_message()
    {
        var page = AskForCode("Nobody", "63-1001001-A-12");

        page.WaitForAssertion(() => Assert.Equal("No student with the given surname and national identification was found.", page.Find(".alert-danger").TextContent));
    }

    [Fact]
    public void A_failed_reset_request_shows_a_message_and_gives_the_form_back()
    {
        var page = AskForCode("Moyo", "63-1001001-A-12");
        page.WaitForElement("input[placeholder='Authorisation Code']").Change("123456");
        // BaseUrl is only changed after the code step has succeeded, so it is the reset request
        // itself that fails.
        State.BaseUrl = "http://127.0.0.1:1"; // nothing listens there
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Equal("The password could not be reset. Please try again.", page.Find(".alert-danger").TextContent));
        // The submit button still being present shows that the form came back after the failure.
        Assert.NotNull(page.Find("input[type=submit]"));
    }
}
