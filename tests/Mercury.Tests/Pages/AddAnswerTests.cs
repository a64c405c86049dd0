/*
 * Drives the answer page for student S1001. The tests cover uploading an answer file, deleting it
 * through a confirmation, switching to another assignment, and how an overdue one is shown.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using StudentApp.Components.Pages.StudentWork;

namespace Mercury.Tests.Pages;

public class AddAnswerTests : PageTest
{
    [Fact]
    public async Task An_answer_is_uploaded_shown_and_deleted_after_the_confirmation()
    {
        await SignInAsync("S1001");
        var page = Render<AddAnswer>(p => p.Add(x => x.ID, 4));
        // Waits for the assignment to load before the form is used.
        page.WaitForAssertion(() => Assert.Contains("Research project: our local river", page.Markup));

        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("x = 2 or x = 3", "answer.txt"));
        page.Find("form").Submit();
        // The file name shown in bold proves the upload reached the API and came back.
        page.WaitForAssertion(() => Assert.Equal("answer.txt", page.Find("strong").TextContent));

        page.Find("button.btn-danger").Click();
        // Delete only opens a pop-up; its primary button confirms the deletion.
        page.WaitForElement(".pop button.btn-primary").Click();
        // The upload input coming back means the answer is gone.
        page.WaitForAssertion(() => Assert.NotNull(page.Find("#file")));
        Assert.DoesNotContain("answer.txt", page.Markup);
    }

    [Fact]
    public async Task Another_assignment_with_no_answer_shows_the_upload_form()
    {
        await SignInAsync("S1001");
        var page = Render<AddAnswer>(p => p.Add(x => x.ID, 3));
        page.WaitForAssertion(() => Assert.Equal("climate-graphs.txt", page.Find("strong").TextContent));

        // Changing the ID parameter on the same component must clear assignment 3's answer, not
        // leave it on screen.
        page.Render(p => p.Add(x => x.ID, 4));

        page.WaitForElement("#file");
        Assert.DoesNotContain("climate-graphs.txt", page.Markup);
    }

    [Fact]
    public async Task The_overdue_assignment_is_red_and_shows_the_answer_given()
    {
        await SignInAsync("S1001");
        var page = Render<AddAnswer>(p => p.Add(x => x.ID, 3));

        page.WaitForAssertion(() => Assert.Equal("climate-graphs.txt", page.Find("strong").TextContent));
        Assert.Contains("text-danger", page.Find(".thumb-item .card-body").ClassName);
        Assert.Contains("Overdue", page.Markup);
    }
}
