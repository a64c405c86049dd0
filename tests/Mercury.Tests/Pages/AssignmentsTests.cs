/*
 * Lists S1001's assignments as links to their answer pages, first all of them and then one class's
 * once the ClassId parameter is set.
 */
using Bunit;
using StudentApp.Components.Pages.StudentWork;

namespace Mercury.Tests.Pages;

public class AssignmentsTests : PageTest
{
    [Fact]
    public async Task All_assignments_then_one_classs_link_to_their_pages()
    {
        await SignInAsync("S1001");
        var page = Render<Assignments>();
        // Reads the links' targets in page order.
        string[] Links() => [.. page.FindAll(".thumb-item a").Select(x => x.GetAttribute("href")!)];

        page.WaitForAssertion(() => Assert.Equal(["/assignments/answer/4", "/assignments/answer/2", "/assignments/answer/1", "/assignments/answer/3"], Links()));
        // Assignment 3 is overdue and drawn in red.
        Assert.Contains("text-danger", page.Find("a[href='/assignments/answer/3'] .card-body").ClassName);

        page.Render(p => p.Add(x => x.ClassId, "4A-GEO"));
        page.WaitForAssertion(() => Assert.Equal(["/assignments/answer/4", "/assignments/answer/3"], Links()));
    }
}
