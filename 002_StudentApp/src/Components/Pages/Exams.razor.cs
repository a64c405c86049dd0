/*
 * Exam results page at /exams or /exams/{id}: it shows a dropdown of the current student's exams,
 * latest closing date first, above a StudentReport for the chosen exam. Each time parameters are
 * set, the exam list is fetched again for State.Id, and a positive route id preselects the exam
 * the report shows. Picking an option stores its id in the private examId field. The event
 * callback then re-renders the page, which passes the new id and the student id to StudentReport.
 * The page title and the Authenticate wrapper are built in BuildRenderTree, and the form and
 * report are supplied as the wrapper's child content.
 */
using KadComponents.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MercuryClient.Repos;
using KadSchooling.Models;
using KadSchooling.Dtos;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages
{
    [Route("/exams")]
    [Route("/exams/{examid:long}")]
    public class Exams:ComponentBase
    {
        [Parameter]
        public long ExamId {  get; set; }
        /// <summary>
        /// Working exam id handed to StudentReport; it starts at zero, is seeded from the route and
        /// is overwritten by each selection.
        /// </summary>
        private long examId;
        [Inject] private State State { get; set; } = null!;
        [Inject] private ClientExam examClient {  get; set; } =null!;
        private IEnumerable<Exam>? exams;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Exam Results")));
            builder.CloseComponent();
            builder.OpenComponent<Authenticate>(2);
            // RenderContent is passed as a delegate, so it runs only when Authenticate renders its
            // child content, not here.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Exam Results</h3><hr>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-6");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "form-floating m-1");
            builder.OpenElement(7, "select");
            builder.AddAttribute(8, "class", "form-select");
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
            builder.AddAttribute(10, "id", "exam");
            builder.OpenElement(11, "option");
            // Placeholder option with an empty value; choosing it leaves examId unchanged because
            // GetExam ignores empty values.
            builder.AddAttribute(12, "value", string.Empty);
            builder.AddContent(13, "Select an exam");
            builder.CloseElement();
            if (exams != null)
            {
                foreach (var item in exams)
                {
                    builder.OpenElement(14, "option");
                    builder.AddAttribute(15, "value", item.Id);
                    builder.AddContent(16, item.Description);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(17, "<label for=\"exam\">Exam</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<StudentReport>(18);
            builder.AddComponentParameter(19, "ExamId", examId);
            builder.AddComponentParameter(20, "StudentId", State.Id);
            builder.CloseComponent();
        }

        private void GetExam(ChangeEventArgs e)
        {
            var val = e?.Value?.ToString();
            if(!string.IsNullOrEmpty(val))
            {
                // Option values are the Id of each listed exam; for example, choosing the option
                // with value "42" sets examId to 42, and the re-render passes 42 to StudentReport.
                examId = long.Parse(val);
            }
        }
        protected override async Task OnParametersSetAsync()
        {
            // A route id of zero (the value when the /exams route is used) leaves any earlier
            // selection in place.
            if(ExamId > 0)
            {
                examId = ExamId;
            }
            exams = await examClient.GetExamsAsync(State.Id);
            if(exams != null)
            {
                // Sorting is deferred; the ordered sequence is only evaluated when the options are
                // rendered.
                exams  = exams.OrderByDescending(x=>x.ClosingDate);
            }
        }
    }
}
