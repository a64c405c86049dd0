/*
 * A Razor component written as a hand-built render tree. It sets the page title, then wraps the
 * body in Authenticate so the content goes through that component. OnParametersSetAsync loads the
 * student's consultations for the route's ClassId, so a new ClassId reloads them. Each render
 * shows one card per consultation, or NoData when the list is null or empty.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages
{
    /// <summary>
    /// The signed-in student's consultations in one class, each with its answer; the dashboard
    /// links here from a consultation answer.
    /// </summary>
    [Route("/consultations/{ClassId}")]
    public class Consultations : ComponentBase
    {
        [Parameter]
        public string ClassId { get; set; } = "";
        [Inject]
        State State { get; set; } = null!;
        [Inject]
        ClientConsultation consultationClient { get; set; } = null!;
        /// <summary>
        /// Stays null until a load returns a result; while it is null or empty the page shows
        /// NoData.
        /// </summary>
        IEnumerable<ConsultationResult>? entries;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // A nested fragment gets its own sequence numbers, so the title content starts again
            // at 0.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Consultations")));
            builder.CloseComponent();
            builder.OpenComponent<Authenticate>(2);
            // Passed as a RenderFragment, so Authenticate controls whether and when this content
            // is built.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Consultations</h3><hr>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            if (entries != null && entries.Any())
            {
                foreach (var item in entries)
                {
                    // The region gives each item its own sequence space. This lets every iteration
                    // reuse sequence 3, and RenderConsultation's numbers 0–13 do not collide with
                    // the outer ones.
                    builder.OpenRegion(3);
                    RenderConsultation(builder, item);
                    builder.CloseRegion();
                }
            }
            else
            {
                builder.OpenComponent<NoData>(4);
                builder.AddComponentParameter(5, "DetailData", "consultations");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private static void RenderConsultation(RenderTreeBuilder builder, ConsultationResult item)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6 g-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header fw-bold text-info");
            builder.AddContent(6, item.Question);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-body");
            builder.OpenElement(9, "p");
            // An unanswered consultation gets placeholder text instead of an empty paragraph.
            builder.AddContent(10, item.Answer ?? "Not answered yet");
            builder.CloseElement();
            builder.OpenElement(11, "small");
            builder.AddAttribute(12, "class", "text-secondary");
            // Both parts are optional; when both are null the line is a single space. The time
            // shows as day/month/year with a 24-hour clock.
            builder.AddContent(13, $"{item.Teacher?.Name} {item.AnswerTime?.ToString("dd/MM/yyyy HH:mm")}");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Loads nothing when nobody is signed in, so entries keeps its previous value.
            if (!string.IsNullOrEmpty(State.Id))
            {
                // The sort is deferred and runs again each time entries is enumerated. Null
                // AnswerTime values sort lowest, so unanswered consultations come last.
                entries = (await consultationClient.GetConsultationsAsync(State.Id, ClassId))?.OrderByDescending(x => x.AnswerTime);
            }
        }
    }
}
