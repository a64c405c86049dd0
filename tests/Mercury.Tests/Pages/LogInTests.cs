/*
 * Drives the log-in page: a good log-in, a wrong password, "remember me" carrying the student into
 * a later start, and a device that refuses to store the student.
 */
using Bunit;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class LogInTests : PageTest
{
    /// <summary>
    /// Fills in the id and password, ticks the remember box when asked, then submits.
    /// </summary>
    IRenderedComponent<LogIn> LogInAs(string id, string password, bool remember = false)
    {
        var page = Render<LogIn>();
        page.Find("#id").Change(id);
        page.Find("#pwd").Change(password);
        if (remember) page.Find("#act").Change(true);
        page.Find("input[type=submit]").Click();
        return page;
    }

    [Fact]
    public void A_student_logs_in_to_the_dashboard()
    {
        var page = LogInAs("S1001", "tariro1");

        page.WaitForState(() => State.Student != null);
        Assert.Equal("Tariro Moyo", State.Name);
        Assert.EndsWith("/", Navigated);
    }

    [Fact]
    public void A_wrong_password_shows_the_message()
    {
        var page = LogInAs("S1001", "nope");

        page.WaitForAssertion(() => Assert.Contains("Log in failed. Check your credentials and try again.", page.Markup));
        Assert.Null(State.Student);
    }

    [Fact]
    public void Remember_me_takes_the_next_start_straight_to_the_dashboard()
    {
        var page = LogInAs("S1001", "tariro1", remember: true);
        page.WaitForState(() => JSInterop.Invocations.Any(x => x.Identifier == "localStorage.setItem"));
        // The stored text is the second argument of the single setItem call.
        var saved = (string)JSInterop.Invocations.Single(x => x.Identifier == "localStorage.setItem").Arguments[1]!;

        // A second test context stands for the next start, with its own services, State and JS
        // interop. Its own API is never started here, so its BaseUrl is pointed at this test's
        // running one.
        using var nextStart = new LogInTests();
        nextStart.State.BaseUrl = State.BaseUrl;
        // The next start finds the saved student under the StudentDto key.
        nextStart.JSInterop.Setup<string>("localStorage.getItem", "StudentDto").SetResult(saved);
        nextStart.Render<LogIn>();

        // No rendered component is kept to wait on, so State is polled for up to 10,000 ms.
        Assert.True(SpinWait.SpinUntil(() => nextStart.State.Student != null, 10_000));
        Assert.Equal("S1001", nextStart.State.Id);
        Assert.EndsWith("/", nextStart.Navigated);
    }

    [Fact]
    public void A_device_that_will_not_keep_the_student_shows_the_message_and_gives_the_form_back()
    {
        // Every setItem call fails the way a full storage would.
        JSInterop.SetupVoid("localStorage.setItem", _ => true).SetException(new Microsoft.JSInterop.JSException("QuotaExceededError: the quota has been exceeded."));

        var page = LogInAs("S1001", "tariro1", remember: true);

        page.WaitForAssertion(() => Assert.Contains("Log in failed: QuotaExceededError", page.Find("p.text-danger").TextContent));
        // The form stays usable after the failure.
        Assert.NotNull(page.Find("input[type=submit]"));
    }
}
