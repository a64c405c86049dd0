/*
 * Lists the active students of a class's form as S1001 sees them, in the order asserted, under a
 * heading that names the form and the subject.
 */
using Bunit;
using StudentApp.Components.Pages.StudentClasses;

namespace Mercury.Tests.Pages;

public class ClassStudentsTests : PageTest
{
    [Fact]
    public async Task A_class_lists_the_active_students_of_its_form()
    {
        await SignInAsync("S1001");
        var page = Render<ClassStudents>(p => p.Add(x => x.ID, "4A-MATH"));

        page.WaitForAssertion(() => Assert.Equal(["Kudakwashe Ncube", "Nyasha Sibanda", "Tariro Moyo"], page.FindAll(".card-body").Select(x => x.TextContent)));
        Assert.Equal("4A Mathematics Students", page.Find("h3").TextContent);
    }
}
