/*
 * Checks the statement page for S1001: it waits for the entry rows, then asks for the PDF and
 * looks at the bytes handed to EmbedMedia. A second test breaks BaseUrl before the PDF request and
 * checks that the Busy indicator is hidden and the button is back.
 */
using Bunit;
using KadComponents.Components;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class StatementTests : PageTest
{
    [Fact]
    public async Task The_statement_lists_the_entries_and_gets_its_pdf()
    {
        await SignInAsync("S1001");
        State.Balance = 150; // as the dashboard leaves it
        var page = Render<Statement>();

        // Waiting for exactly four body rows makes sure the entries have loaded before anything
        // else is checked or clicked.
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll("tbody tr").Count));
        Assert.Contains("Sports levy", page.Markup);
        Assert.Contains("175.00", page.Markup);
        page.Find("button").Click();
        // Data is decoded as ASCII and must begin with "%PDF", the PDF file header.
        page.WaitForAssertion(() => Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(page.FindComponent<EmbedMedia>().Instance.Data!)));
    }

    [Fact]
    public async Task A_failed_pdf_request_gives_the_button_back()
    {
        await SignInAsync("S1001");
        State.Balance = 150;
        var page = Render<Statement>();
        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll("tbody tr").Count));

        State.BaseUrl = "http://127.0.0.1:1"; // nothing listens there
        page.Find("button").Click();

        // The Busy component going invisible shows that the page left its loading state after the
        // request failed.
        page.WaitForAssertion(() => Assert.False(page.FindComponent<Busy>().Instance.Visible));
        Assert.Contains("Get PDF", page.Find("button").TextContent);
    }
}
