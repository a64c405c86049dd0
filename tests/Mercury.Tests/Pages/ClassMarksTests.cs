/*
 * Shows one class's marks for S1001: a summary table, the marked work and a graph. When the API
 * can't be reached it shows a no-work message instead.
 */
using Bunit;
using StudentApp.Components.Pages.StudentClasses;

namespace Mercury.Tests.Pages;

public class ClassMarksTests : PageTest
{
    [Fact]
    public async Task A_class_shows_its_marks_analysis_and_graph()
    {
        await SignInAsync("S1001");
        var page = Render<ClassMarks>(p => p.Add(x => x.Class, "4A-MATH"));

        // The summary row reads 2, then 78.5, the mean of 85 and 72, then those two marks.
        page.WaitForAssertion(() => Assert.Equal(["2", "78.5", "85", "72"], page.FindAll("table:not(.table-striped) td").Select(x => x.TextContent)));
        Assert.Equal("Tariro Moyo's Mathematics Marks", page.Find("h3").TextContent);
        Assert.Equal(["Graphs homework", "Quadratic equations test", "Algebra exercise"], page.FindAll(".table-striped td:nth-child(2)").Select(x => x.TextContent));
        // Three points ten units apart on x, one for each listed piece of work.
        Assert.Equal("0,15 10,28 20,100", page.Find("polyline").GetAttribute("points"));
    }

    [Fact]
    public async Task With_the_school_out_of_reach_the_page_says_there_is_no_work()
    {
        await SignInAsync("S1001");
        // A failed load is shown the same way as a class with no work.
        State.BaseUrl = "http://127.0.0.1:1"; // nothing listens there

        var page = Render<ClassMarks>(p => p.Add(x => x.Class, "4A-MATH"));

        page.WaitForAssertion(() => Assert.Equal("There are no work to show.", page.Find(".alert-secondary").TextContent));
    }
}
