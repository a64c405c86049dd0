/*
 * Drives the dashboard. The tests cover what it shows a signed-in student, how its two refresh
 * actions pick up new data posted straight to the API, and logging out. They also cover how it
 * finishes when the school can't be reached, and the warnings for a missing phone or email.
 */
using Bunit;
using MercuryClient.Data;
using Microsoft.Extensions.DependencyInjection;
using Index = StudentApp.Components.Pages.Index;

namespace Mercury.Tests.Pages;

public class IndexTests : PageTest
{
    [Fact]
    public async Task The_dashboard_shows_the_students_news_work_answers_links_and_balance_refreshes_and_logs_out()
    {
        await SignInAsync("S1001");
        var page = Render<Index>();
        // The actions are styled divs, found by their trimmed text.
        void Click(string action) => page.FindAll("div[style]").Single(x => x.TextContent.Trim() == action).Click();

        // The outstanding balance is shown in red, and 150.00 is the seeded figure.
        page.WaitForAssertion(() => Assert.Equal("150.00", page.Find("a[href='/accounts'] span.text-danger").TextContent));
        Assert.Equal(["Latest News", "2 Due Assignments", "2 Consultation Answers", "Classes", "Exams", "Accounts"], page.FindAll("summary").Select(x => x.TextContent));
        Assert.Equal(4, page.FindAll("a[href^='/news/']").Count);
        Assert.Equal(["/consultations/4A-ENG", "/consultations/4A-MATH"], page.FindAll("a[href^='/consultations/']").Select(x => x.GetAttribute("href")));
        Assert.Equal(3, page.FindAll("a[href^='/work/student-marks/']").Count);
        Assert.Equal(["/exams/3", "/exams/2", "/exams/1"], page.FindAll("a[href^='/exams/']").Select(x => x.GetAttribute("href")));

        var api = Services.GetRequiredService<Client>();
        await api.PostAsync("consultations", new { StudentId = "S1001", ClassId = "4A-GEO", TeacherId = "T02", Answer = "Any river.", AnswerTime = DateTime.Now.ToString("s") });
        // A debit of 10 raises the balance to 160.00.
        await api.PostAsync("accounts", new { Date = DateTime.Now.ToString("s"), Debit = "ACC-1001", Credit = "FEES", Amount = 10 });
        Click("Refresh Dashboard");
        // Refresh Dashboard picks up the new consultation answer, so 2 becomes 3.
        page.WaitForAssertion(() => Assert.Contains("3 Consultation Answers", page.FindAll("summary").Select(x => x.TextContent)));
        Click("Refresh Links");
        // The balance change is checked only after Refresh Links.
        page.WaitForAssertion(() => Assert.Equal("160.00", page.Find("a[href='/accounts'] span.text-danger").TextContent));

        Click("Log Out");
        page.WaitForAssertion(() => Assert.EndsWith("/login", Navigated));
        // Logging out clears the signed-in student from State.
        Assert.Null(State.Student);
    }

    [Fact]
    public async Task With_the_school_out_of_reach_the_dashboard_still_finishes_loading()
    {
        await SignInAsync("S1001");
        State.BaseUrl = "http://127.0.0.1:1"; // nothing listens there

        var page = Render<Index>();

        // When the balance can't be fetched, a warning-coloured "?" takes its place.
        page.WaitForAssertion(() => Assert.Equal("?", page.Find("a[href='/accounts'] span.text-warning").TextContent));
    }

    [Fact]
    public async Task A_student_without_a_valid_phone_and_email_is_asked_to_add_them()
    {
        await SignInAsync("S1002");
        var page = Render<Index>();

        // Two warnings, phone first and email second.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".alert-warning").Count));
        Assert.StartsWith("You need to provide a valid phone number", page.FindAll(".alert-warning")[0].TextContent);
        Assert.StartsWith("You need to provide a valid email address", page.FindAll(".alert-warning")[1].TextContent);
    }
}
