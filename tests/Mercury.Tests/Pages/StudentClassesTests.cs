/*
 * Opens the classes page for S1001, checks the class cards, then opens a teacher's profile from a
 * card button and closes it again with the close button.
 */
using Bunit;
using StudentApp.Components.Pages.StudentClasses;

namespace Mercury.Tests.Pages;

public class StudentClassesTests : PageTest
{
    [Fact]
    public async Task The_classes_open_and_close_a_teachers_profile()
    {
        await SignInAsync("S1001");
        var page = Render<StudentClasses>();
        // The card titles are compared in order, so the classes must appear alphabetically.
        page.WaitForAssertion(() => Assert.Equal(["English Language", "Geography", "Mathematics"], page.FindAll(".card-title").Select(x => x.TextContent)));

        // Single also checks that exactly one card button carries this teacher's name.
        page.FindAll(".card-body button").Single(x => x.TextContent == "Mr Farai Chikore").Click();
        page.WaitForAssertion(() => Assert.Equal(["BSc (Hons) Mathematics", "Athletics coach"], page.FindAll(".profile-holder strong").Select(x => x.TextContent)));
        Assert.Equal("Mr Farai Chikore", page.Find(".pop h3").TextContent);

        page.Find(".pop .btn-close").Click();
        // The profile is gone once no .pop element is left in the markup.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".pop")));
    }
}
