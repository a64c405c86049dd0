/*
 * Lists S1001's meetings of today, across all classes or, with ClassId set, for one class. Seeded
 * meetings outside that set must not appear.
 */
using Bunit;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class MeetingsTests : PageTest
{
    [Fact]
    public async Task The_students_meetings_of_today_are_listed()
    {
        await SignInAsync("S1001");
        var page = Render<Meetings>();

        page.WaitForAssertion(() => Assert.Contains("Field trip briefing", page.Markup));
        Assert.Contains("Essay feedback", page.Markup);
        Assert.DoesNotContain("Exam preparation", page.Markup);
        Assert.DoesNotContain("Map reading", page.Markup);
    }

    [Fact]
    public async Task A_class_shows_only_its_meetings_of_today()
    {
        await SignInAsync("S1001");
        var page = Render<Meetings>(p => p.Add(x => x.ClassId, "4A-ENG"));

        page.WaitForAssertion(() => Assert.Contains("Essay feedback", page.Markup));
        Assert.Contains("ENG7", page.Markup);
        // The other class's meeting is left out of this class's list.
        Assert.DoesNotContain("Field trip briefing", page.Markup);
    }
}
