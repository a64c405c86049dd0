/*
 * Lists assignment cards, each linking to its answer page at /assignments/answer/{id}. The list
 * comes from the class in the ClassId route value or, without one, from the parameterless fetch.
 * OnParametersSetAsync runs Update on each parameter set, and Update fetches, filters and sorts
 * into assignments and then clears loading. BuildRenderTree shows a busy indicator while loading,
 * the cards when the list is non-null, and NoData when the fetch returned null.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using MercuryClient.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages.StudentWork;

[Route("/assignments")]
[Route("/assignments/{ClassId}")]
public class Assignments : ComponentBase
{
    [Inject]
    ClientAssignment assignmentClient { get; set; } = null!;
    [Parameter]
    public string? ClassId { get; set; }

    IEnumerable<AssignmentDto>? assignments;
    /// <summary>
    /// True only until the first Update completes; it is not set back on later parameter changes,
    /// so the previous list stays on screen while another class is fetched.
    /// </summary>
    bool loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, "Assignments");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");
        builder.OpenComponent<Authenticate>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(page =>
        {
            page.AddMarkupContent(6, "<h3>Assignments</h3>\r\n    ");
            page.OpenElement(7, "div");
            page.AddAttribute(8, "class", "row");
            if (loading)
            {
                page.OpenComponent<Busy>(9);
                page.AddComponentParameter(10, "Inline", true);
                page.AddComponentParameter(11, "Text", "Getting Assignments. Please wait...");
                page.AddComponentParameter(12, "Visible", loading);
                page.CloseComponent();
            }
            else if (assignments != null)
            {
                foreach (var x in assignments)
                {
                    // Overdue assignments get red text, the same colouring the answer page uses.
                    var css = x.Overdue ? "text-danger" : "text-black";
                    // The same sequence numbers repeat for every item, and with no key set the
                    // diff matches cards by their position in the list.
                    page.OpenElement(13, "div");
                    page.AddAttribute(14, "class", "col-md-2 col-6");
                    page.OpenElement(15, "div");
                    page.AddAttribute(16, "class", "card text-center thumb-item");
                    page.OpenElement(17, "a");
                    page.AddAttribute(18, "href", "/assignments/answer/" + x.Id.ToString());
                    page.OpenElement(19, "div");
                    page.AddAttribute(20, "class", "card-body " + css);
                    page.OpenComponent<Thumb>(21);
                    page.AddComponentParameter(22, "FileType", x.Type);
                    page.CloseComponent();
                    page.AddMarkupContent(23, "\r\n                                    ");
                    page.OpenElement(24, "div");
                    page.AddAttribute(25, "class", "fw-bold text-center");
                    page.AddContent(26, x.Name);
                    page.CloseElement();
                    page.AddMarkupContent(27, "\r\n                                    ");
                    page.OpenElement(28, "div");
                    page.AddMarkupContent(29, "\r\n                                        Added: ");
                    page.OpenElement(30, "span");
                    page.AddAttribute(31, "class", "fw-bold");
                    page.AddContent(32, x.DateAdded.ToString("dd/MM/yyyy HH:mm"));
                    page.CloseElement();
                    page.CloseElement();
                    page.AddMarkupContent(33, "\r\n                                    ");
                    page.OpenElement(34, "div");
                    page.AddMarkupContent(35, "\r\n                                        Due: ");
                    page.OpenElement(36, "span");
                    page.AddAttribute(37, "class", "fw-bold");
                    page.AddContent(38, x.DueDate.ToString("dd/MM/yyyy HH:mm"));
                    page.CloseElement();
                    page.CloseElement();
                    page.AddMarkupContent(39, "\r\n                                    ");
                    page.OpenElement(40, "div");
                    page.AddMarkupContent(41, "\r\n                                        Time Remaining: ");
                    page.OpenElement(42, "span");
                    page.AddAttribute(43, "class", "fw-bold");
                    page.AddContent(44, x.TimeRemaining);
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                }
            }
            else
            {
                page.OpenComponent<NoData>(45);
                page.AddComponentParameter(46, "DetailData", "files");
                page.CloseComponent();
            }
            page.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await Update();
    }
    private async Task Update()
	{
		// An empty ClassId is treated like a missing one and goes through the parameterless
		// overload.
		if (!string.IsNullOrEmpty(ClassId))
		{
			assignments = await assignmentClient.GetAssignmentsAsync(ClassId);
		}
		else
		{
			assignments = await assignmentClient.GetAssignmentsAsync();
		}
		// Keeps items due in the future, which gives a negative day count, or at most 90 whole
		// days past. TimeSpan.Days truncates, so a due date 90 days 23 hours ago gives 90 and
		// stays, while one 91 days ago is dropped. The latest due date comes first. The query is
		// deferred and runs each time the render enumerates it, and a null fetch stays null.
		assignments = assignments?.Where(x => (DateTime.UtcNow - x.DueDate).Days <= 90)
            .OrderByDescending(x => x.DueDate);
        loading = false;
		StateHasChanged();
    }
}
