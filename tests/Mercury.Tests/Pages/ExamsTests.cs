/*
 * Shows S1001's exams: choosing one loads its report card and a PDF of it. An exam that suppresses
 * results shows the fee balance instead, and a student with no account still gets the card.
 */
using Bunit;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class ExamsTests : PageTest
{
    [Fact]
    public async Task A_chosen_exam_shows_the_report_card_and_its_pdf()
    {
        await SignInAsync("S1001");
        var page = Render<Exams>();
        page.WaitForAssertion(() => Assert.Contains("Term 1 Mid-Term Tests", page.Find("#exam").TextContent));

        // Choosing from the list loads the card without an ExamId parameter.
        page.Find("#exam").Change("1");

        page.WaitForAssertion(() => Assert.Contains("Tariro works steadily and helps others.", page.Markup));
        Assert.Contains("Strong in algebra.", page.Markup);
        Assert.Contains("71%", page.Markup);
        Assert.Contains("Helped organise the science fair.", page.Markup);
        page.FindAll("button").Single(x => x.TextContent.Contains("Get PDF")).Click();
        // The PDF bytes reach the Embed component, and "%PDF" is how every PDF file starts.
        page.WaitForAssertion(() => Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(page.FindComponent<Embed>().Instance.Data!)));
    }

    [Fact]
    public async Task An_exam_that_suppresses_results_shows_the_balance_instead()
    {
        await SignInAsync("S1001");
        var page = Render<Exams>(p => p.Add(x => x.ExamId, 2));

        page.WaitForAssertion(() => Assert.Contains("Results Suppressed", page.Markup));
        Assert.Contains("150.00", page.Markup);
        // The card's comments stay hidden while results are suppressed.
        Assert.DoesNotContain("Keep it up.", page.Markup);
    }

    [Fact]
    public async Task A_student_with_no_account_sees_the_report_card()
    {
        await SignInAsync("S1004");
        // S1004 has no account, so exam 2's suppression does not apply.
        var page = Render<Exams>(p => p.Add(x => x.ExamId, 2));

        page.WaitForAssertion(() => Assert.Contains("A model student.", page.Markup));
    }
}
