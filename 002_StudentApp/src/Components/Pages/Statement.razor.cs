/*
 * Renders the account statement at /accounts from the balance, name and student held in the
 * injected State, plus entries fetched by the student's account number. OnParametersSetAsync loads
 * the entries and then marks the page loaded, which decides whether a missing balance or entry
 * list shows the error alert. The Get PDF button fetches a Base64 PDF into data, and once data is
 * set an embedded viewer with a download button replaces the button. The busy flag drives a
 * spinner rendered outside every branch.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages;

[Route("/accounts")]
public partial class Statement : ComponentBase
{
    [Inject] private State State { get; set; }
    [Inject] private ClientAccount accountClient { get; set; }

    /// <summary>
    /// Set only while GetPdf runs; it feeds the Busy spinner at the end of the markup.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Starts false so the error alert stays hidden until the first entry fetch has finished,
    /// whether or not it returned anything.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Decoded PDF bytes; null until a Get PDF request returns valid Base64, and never cleared
    /// afterwards.
    /// </summary>
    private byte[] data;
    private string fileName;
    /// <summary>
    /// Stays null if the account number is missing or the service returns null on the first pass,
    /// which with loaded set leads to the error alert.
    /// </summary>
    private IEnumerable<StatementEntry> entries;

    /// <summary>
    /// The markup only renders when both a balance and a list of entries exist; otherwise, once the
    /// entries have been asked for, the error alert shows instead.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Statement")));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<h3>Statement</h3>\r\n<hr>");

        // A missing balance also falls through to the error branch once loaded is true, even if
        // entries were fetched.
        if (State.Balance.HasValue && entries != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-md-4");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-floating");
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "type", "text");
            builder.AddAttribute(13, "value", State.Name);
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(17, "<label>Account Name</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-md-4");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "form-floating");
            builder.OpenElement(23, "input");
            builder.AddAttribute(24, "type", "text");
            builder.AddAttribute(25, "value", State.Student?.AccountNumber);
            builder.AddAttribute(26, "class", "form-control");
            builder.AddAttribute(27, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(29, "<label>Account Number</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-md-4");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "form-floating");
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "type", "text");
            // Three-section custom format: 1234.5 gives "1,234.50", -1234.5 gives "(1,234.50)" and
            // zero gives "-"; because every integer digit is optional, 0.5 comes out as ".50".
            builder.AddAttribute(37, "value", State.Balance?.ToString("#,###.00;(#,###.00);-"));
            builder.AddAttribute(38, "class", "form-control");
            builder.AddAttribute(39, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(41, "<label>Balance</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The button shows until a PDF has been decoded; after that the embedded viewer takes
            // its place and the button does not return.
            if (data == null)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "text-center");
                builder.OpenElement(44, "button");
                builder.AddAttribute(45, "class", "btn btn-outline-secondary");
                builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetPdf));
                builder.AddMarkupContent(47, "<span class=\"oi oi-print\"></span> Get PDF");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "text-center");
                builder.OpenComponent<EmbedMedia>(50);
                builder.AddComponentParameter(51, "Data", data);
                builder.AddComponentParameter(52, "Name", fileName);
                builder.AddComponentParameter(53, "ShowDownloadButton", true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.AddMarkupContent(54, "<br>");
            builder.OpenElement(55, "table");
            builder.AddAttribute(56, "class", "table table-responsive small");
            builder.AddMarkupContent(57, "<thead class=\"bg-black text-white\"><tr><th>Date</th>\r\n                <th>Details</th>\r\n                <th>Reference</th>\r\n                <th>Account</th>\r\n                <th class=\"text-end\">Debit</th>\r\n                <th class=\"text-end\">Credit</th>\r\n                <th class=\"text-end\">Balance</th></tr></thead>");

            builder.OpenElement(58, "tbody");
            // One row per entry in the order the service returned them; the running balance is
            // read from each entry, not summed here.
            foreach (var entry in entries)
            {
                builder.OpenElement(59, "tr");

                builder.OpenElement(60, "td");
                builder.AddContent(61, entry.Date.ToString("dd/MM/yyyy"));
                builder.CloseElement();

                builder.OpenElement(63, "td");
                builder.AddContent(64, entry.Details);
                builder.CloseElement();

                builder.OpenElement(66, "td");
                builder.AddContent(67, entry.Reference);
                builder.CloseElement();

                // A string comparison against the student's account decides the direction: with
                // Debit "A1" for student "A1" and Amount 100, the Account column names the credit
                // account and 100.00 sits under Debit; otherwise the debit account is shown and
                // the amount goes under Credit. With no student, only entries whose Debit is null
                // take the first branch.
                if (entry.Debit == State.Student?.AccountNumber)
                {
                    builder.OpenElement(68, "td");
                    builder.AddContent(69, entry.Credit);
                    builder.CloseElement();
                    builder.OpenElement(71, "td");
                    builder.AddAttribute(72, "class", "text-end");
                    // Same grouping as the balance but with no negative or zero sections, so a
                    // zero amount renders as ".00".
                    builder.AddContent(73, entry.Amount.ToString("#,###.00"));
                    builder.CloseElement();
                    builder.AddMarkupContent(75, "<td>&nbsp;</td>");
                }
                else
                {
                    builder.OpenElement(76, "td");
                    builder.AddContent(77, entry.Debit);
                    builder.CloseElement();
                    builder.AddMarkupContent(79, "<td>&nbsp;</td>");
                    builder.OpenElement(80, "td");
                    builder.AddAttribute(81, "class", "text-end");
                    builder.AddContent(82, entry.Amount.ToString("#,###.00"));
                    builder.CloseElement();
                }

                builder.OpenElement(83, "td");
                builder.AddAttribute(84, "class", "text-end");
                // Uses the header balance's three-section format, so a zero running balance shows
                // "-" and a negative one is bracketed.
                builder.AddContent(85, entry.RunningBalance.ToString("#,###.00;(#,###.00);-"));
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(87, "<tfoot><tr><td colspan=\"7\"><details><summary><span class=\"oi oi-info\"></span> Warning</summary>\r\n                        <div class=\"alert alert-warning\"><p>\r\n                                The balance and statement entries may not correspond with the records as per the accounts\r\n                                at the school. If that's the case, the records reported by the school accounts override\r\n                                whatever you're seeing here.\r\n                            </p>\r\n                            <p>\r\n                                The reason for the discrepancy is a lag in the automatic uploading of the transactions\r\n                                captured at school.\r\n                            </p></div></details></td></tr></tfoot>");
            builder.CloseElement();
        }
        else if (loaded)
        {
            builder.AddMarkupContent(88, "<div class=\"alert alert-danger\"><h4><span class=\"oi oi-info\"></span> Error</h4>\r\n        <p>Sorry, but you cannot view your statement right now because an error occurred.</p></div>");
        }

        // Placed outside both branches so the PDF spinner can show whatever the page is
        // displaying; its visibility follows busy alone.
        builder.OpenComponent<Busy>(89);
        builder.AddComponentParameter(90, "Visible", busy);
        builder.AddComponentParameter(91, "Text", "Getting PDF...");
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Without an account number no request is made, yet loaded is still set below, so the page
        // shows the error alert.
        if (State.Student?.AccountNumber != null)
        {
            var response = await accountClient.GetStatementEntriesAsync(State.Student.AccountNumber);
            // A null reply keeps any entries from an earlier parameter pass instead of clearing
            // them.
            if (response != null)
            {
                entries = response;
            }
        }
        // Set only after the await completes, so while the request is pending neither the
        // statement nor the error alert renders.
        loaded = true;
    }

    /// <summary>
    /// An async void handler: the Blazor event callback cannot await it, so a failed or malformed
    /// reply is dealt with here.
    /// </summary>
    private async void GetPdf()
    {
        busy = true;

        // Built before the account check; with no student the null part concatenates as empty,
        // giving "-Statement.pdf".
        fileName = State.Student?.AccountNumber + "-Statement.pdf";

        // Render before awaiting so the Busy spinner appears while the PDF is fetched; the
        // callback cannot wait for this method, so the later StateHasChanged is what shows the
        // result.
        StateHasChanged();

        if (!string.IsNullOrEmpty(State.Student?.AccountNumber))
        {
            var base64 = await accountClient.GetStatementPdfAsync(State.Student.AccountNumber);

            // The service returns the PDF as a Base64 string; a failed request gives null and a
            // malformed reply is not Base64, and either leaves the Get PDF button to try again.
            try { data = Convert.FromBase64String(base64!); }
            catch (Exception ex) when (ex is ArgumentNullException or FormatException) { }

        }

        // Cleared whether or not decoding worked; the next render shows the viewer if data was
        // filled, or the button again.
        busy = false;

        StateHasChanged();

    }
}
