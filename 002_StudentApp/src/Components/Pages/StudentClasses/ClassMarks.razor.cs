/*
 * Shows the signed-in student's marks for one class, reached through the class id in the route.
 * OnParametersSetAsync loads the data in a fixed order: the student's form, the marks, the
 * student, and the class. It then posts the marks, oldest first, to the mark client and gets back
 * a Statistic. It fills the fields that BuildRenderTree reads, and it clears busy last. While busy
 * is set the page shows a Busy indicator. After loading it shows PerformanceAnalysis and a Graph
 * beside a table of marks listed newest first, or NoData when no marks came back.
 */
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using KadSchooling.Dtos;
using KadComponents.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace StudentApp.Components.Pages.StudentClasses
{
    [Route("/work/student-marks/{class}")]
    public class ClassMarks : ComponentBase
    {
        [Inject]
        private ClientForm formClient { get; set; } = default!;
        [Inject]
        private State State { get; set; } = default!;
        [Inject]
        private ClientStudent studentClient { get; set; } = default!;
        [Inject]
        private ClientClass classClient { get; set; } = default!;
        [Inject]
        private ClientMark markClient { get; set; } = default!;
        /// <summary>
        /// Bound from the {class} route segment and used as the class id for both the marks request
        /// and the class request.
        /// </summary>
        [Parameter]
        public string Class { get; set; } = default!;
        /// <summary>
        /// Placeholder until OnParametersSetAsync replaces it with the fetched class; the heading
        /// reads its Subject null-safely.
        /// </summary>
        private ClassResult klass = new();

        /// <summary>
        /// Starts true, so the first render shows the Busy indicator and never an empty table or a
        /// NoData message.
        /// </summary>
        private bool busy = true;
        private Statistic statistic = new();
        /// <summary>
        /// Percentages in date order, oldest first, handed to Graph; stays empty if no marks are
        /// returned.
        /// </summary>
        private List<int> points = [];
        /// <summary>
        /// Null until loaded; after loading it holds a materialised list sorted newest first, which
        /// the table enumerates.
        /// </summary>
        private IEnumerable<MarkResult>? marks;
        /// <summary>
        /// Supplies Level for the pass test; keeps a default Form if the form request returns null.
        /// </summary>
        private Form form = new();

        /// <summary>
        /// Everything except nothing sits inside Authenticate's ChildContent, and the body picks
        /// exactly one of three branches: busy, marks present, or NoData.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<PageTitle>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Class Marks")));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n    ");
                content.OpenElement(6, "h3");
                content.AddContent(7, State.Name);
                content.AddContent(8, "'s ");
                // Both null-conditional steps let the heading render before the class is loaded,
                // leaving the subject blank.
                content.AddContent(9, klass?.Subject?.Name);
                content.AddContent(10, " Marks");
                content.CloseElement();
                content.AddMarkupContent(11, "\r\n    <hr>\r\n    ");
                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "row");
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "col-md-12");
                if (busy)
                {
                    content.OpenComponent<Busy>(16);
                    content.AddComponentParameter(17, "Inline", true);
                    content.AddComponentParameter(18, "Text", "Getting marks...");
                    content.AddComponentParameter(19, "Visible", busy);
                    content.CloseComponent();
                }
                else if (marks != null && marks.Any())
                {
                    content.OpenElement(20, "div");
                    content.AddAttribute(21, "class", "row");
                    content.OpenElement(22, "div");
                    content.AddAttribute(23, "class", "col-md-6");
                    content.OpenComponent<PerformanceAnalysis>(24);
                    content.AddComponentParameter(25, "Statistic", statistic);
                    content.CloseComponent();
                    content.CloseElement();
                    content.AddMarkupContent(26, "\r\n                    ");
                    content.OpenElement(27, "div");
                    content.AddAttribute(28, "class", "col-md-6");
                    content.OpenComponent<Graph>(29);
                    content.AddComponentParameter(30, "Values", points);
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(31, "\r\n                <hr>\r\n                ");
                    content.AddMarkupContent(32, "<h4>Record of Marks</h4>\r\n                ");
                    content.OpenElement(33, "table");
                    content.AddAttribute(34, "class", "table small table-responsive-md table-striped table-hover");
                    content.AddMarkupContent(35, "<thead class=\"bg-black text-white\"><tr><th>Date</th>\r\n                            <th>Topic</th>\r\n                            <th>Type</th>\r\n                            <th class=\"text-center\">Possible Mark</th>\r\n                            <th class=\"text-center\">Actual Mark</th>\r\n                            <th class=\"text-center\">Percentage<br>(%)</th>\r\n                            <th>Comment</th></tr></thead>\r\n                    ");
                    content.OpenElement(36, "tbody");
                    // Every row reuses the same sequence numbers and has no key, so Blazor's diff
                    // matches rows by their position in the list.
                    foreach (MarkResult x in marks)
                    {
                        // Colour comes from Mark.IsPass on the row's Percentage and the form's
                        // Level, and it is applied even to rows that show blank score cells.
                        string rowClass = Mark.IsPass(x.Percentage, form.Level) ? "text-success" : "text-danger";
                        content.OpenElement(37, "tr");
                        content.AddAttribute(38, "class", rowClass);
                        content.OpenElement(39, "td");
                        content.AddContent(40, x.Work.Date.ToString("dd/MM/yyyy"));
                        content.CloseElement();
                        content.AddMarkupContent(41, "\r\n                                ");
                        content.OpenElement(42, "td");
                        content.AddContent(43, x.Work.Description);
                        content.CloseElement();
                        content.AddMarkupContent(44, "\r\n                                ");
                        content.OpenElement(45, "td");
                        content.AddContent(46, x.Work.Type.ToString());
                        content.CloseElement();
                        content.AddMarkupContent(47, "\r\n                                ");
                        content.OpenElement(48, "td");
                        content.AddAttribute(49, "class", "text-center");
                        content.AddContent(50, x.Work.PossibleMark);
                        content.CloseElement();
                        // A Score of 0 takes the blank branch, so that row shows no score,
                        // percentage or comment, whatever Percentage holds.
                        if (x.Score != 0)
                        {
                            content.OpenElement(51, "td");
                            content.AddAttribute(52, "class", "text-center");
                            content.AddContent(53, x.Score);
                            content.CloseElement();
                            content.AddMarkupContent(54, "\r\n                                    ");
                            content.OpenElement(55, "td");
                            content.AddAttribute(56, "class", "text-center");
                            content.AddContent(57, x.Percentage);
                            content.CloseElement();
                            content.AddMarkupContent(58, "\r\n                                    ");
                            content.OpenElement(59, "td");
                            content.AddContent(60, x.Comment);
                            content.CloseElement();
                        }
                        else
                        {
                            // Three blank cells, as in the marked branch, so an unmarked row has as
                            // many cells as the header.
                            content.AddMarkupContent(61, "<td>&nbsp;</td>\r\n                                    ");
                            content.AddMarkupContent(62, "<td>&nbsp;</td><td>&nbsp;</td>");
                        }
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    // Reached once loading has finished and marks is null or has no items.
                    content.OpenComponent<NoData>(63);
                    content.AddComponentParameter(64, "DetailData", "work");
                    content.CloseComponent();
                }
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Reads the form id from the student data already held in State, before State.Form is
            // refreshed further down.
            FormResult? result = await formClient.GetFormAsync(State.Student.FormId);
            if (result != null)
            {
                form = (Form)result;

            }
            // Fetched for this class and the current student id; a null result leads to NoData and
            // leaves points unchanged.
            marks = await markClient.GetMarksAsync(Class, State.Id);
            Student? student = await studentClient.GetStudentAsync(State.Id);
            if (student != null)
            {
                // Writes into the shared State, so other components that read State.Form see the
                // freshly fetched value.
                State.Form = student.Form;
            }
            if (marks != null)
            {
                // ToList fixes the newest-first order once, so the table's Any check and foreach
                // do not re-run the sort.
                marks = marks.OrderByDescending(x => x.Work.Date).ToList();
            }
            klass = await classClient.GetClassAsync(Class);
            // A separate oldest-first copy. For three marks of 40%, 70% and 55% taken from oldest
            // to newest, this list and points run 40, 70, 55, while the table shows 55, 70, 40.
            List<MarkResult>? ordered = marks?.OrderBy(x => x.Work.Date).ToList();

            List<int>? percentages = marks?.OrderBy(x => x.Work.Date).Select(x => x.Percentage).ToList();
            if (percentages != null)
            {
                points = percentages;
            }

            // A null marks list becomes an empty sequence, so the statistic is still requested,
            // just with no marks.
            IEnumerable<MarkPost> markPosts = ordered?.Select(x => (MarkPost)x) ?? [];

            // A failed request gives no statistic, and an empty one is shown.
            statistic = await markClient.GetStatistic(new StatisticPost()
            {
                Marks = markPosts,
                StudentId = State.Id
            }) ?? new();
            // Set after the request returns, so the statistic always carries the newest-first list
            // shown in the table, including when the empty fallback is used.
            statistic.MarkDtos = marks;
            // Cleared only after every awaited request has completed, which switches the render
            // from the Busy indicator to the results.
            busy = false;
        }
    }
}
