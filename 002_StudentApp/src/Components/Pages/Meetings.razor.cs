/*
 * Meetings page at /meetings or /meetings/{ClassId} that lists today's meetings as Bootstrap
 * cards. OnParametersSetAsync loads the meetings of the given class, or of the current user's
 * State.Id when no class is given. It keeps only meetings starting on the local current date and
 * sorts them with the latest start first. RenderContent builds one card per meeting inside the
 * Authenticate child content, or a NoData component when the list is null or empty. RenderMeeting
 * lays out each card from the meeting's fields plus a status banner. RenderDetail emits one line
 * with an icon, a label and a bold value, each inside its own render region so the fixed sequence
 * numbers stay unique.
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
    [Route("/meetings")]
    [Route("/meetings/{ClassId}")]
    public class Meetings:ComponentBase
    {
        [Parameter]
        public string? ClassId { get; set; }
        [Inject]
        State State { get; set; } = null!;
        [Inject]
        ClientMeeting meetingClient { get; set; } = null!;
        /// <summary>
        /// Null until a load runs; after filtering it holds a lazy LINQ query rather than a
        /// materialized list.
        /// </summary>
        IEnumerable<MeetingResult>? entries;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Meetings")));
            builder.CloseComponent();
            builder.OpenComponent<Authenticate>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Meetings</h3><hr>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            // Any() and the foreach each enumerate the query, so the filter and sort run twice per
            // render.
            if (entries != null && entries.Any())
            {
                foreach (var item in entries)
                {
                    // A region per item gives RenderMeeting its own sequence numbering starting at
                    // 0, so repeated cards can reuse the same numbers without clashing.
                    builder.OpenRegion(5);
                    RenderMeeting(builder, item);
                    builder.CloseRegion();
                }
            }
            else
            {
                // Shown both when no load has happened and when today's filter leaves nothing.
                builder.OpenComponent<NoData>(6);
                builder.AddComponentParameter(7, "DetailData", "meetings");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void RenderMeeting(RenderTreeBuilder builder, MeetingResult item)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6 g-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header text-center");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "card-title fw-bold text-info");
            builder.AddContent(8, item.Topic);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-body");
            // Each RenderDetail call gets a distinct outer sequence number (11, 12, 21 to 24),
            // which becomes the id of its region.
            RenderDetail(builder, 11, "oi-people", "Class", item.Class);
            RenderDetail(builder, 12, "oi-question-mark", "Type", item.Type.ToString());
            builder.OpenElement(13, "p");
            builder.AddAttribute(14, "class", "m-0");
            builder.AddMarkupContent(15, "<span class=\"oi oi-external-link\"></span> Link: ");
            builder.OpenElement(16, "b");
            builder.OpenElement(17, "a");
            // The link is used both as the href and as the visible text, and it opens in a new tab
            // or window.
            builder.AddAttribute(18, "href", item.Link);
            builder.AddAttribute(19, "target", "_blank");
            builder.AddContent(20, item.Link);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            RenderDetail(builder, 21, "oi-key", "Pass Code", item.SecretCode);
            // Times use a day/month/year, 24-hour pattern, so a start at two in the afternoon
            // shows its time as 14:00.
            RenderDetail(builder, 22, "oi-calendar text-success", "Starts", item.StartTime.ToString("dd/MM/yyyy HH:mm"));
            RenderDetail(builder, 23, "oi-calendar text-danger", "Ends", item.EndTime.ToString("dd/MM/yyyy HH:mm"));
            // Duration is printed as given with a Minutes suffix; for example, 45 becomes "45
            // Minutes".
            RenderDetail(builder, 24, "oi-timer", "Duration", $"{item.Duration} Minutes");
            builder.AddMarkupContent(25, "<hr>");
            // Only one banner is shown: IsCurrent is checked before IsDue, so a meeting flagged as
            // both shows In Progress, and a meeting flagged as neither is labelled Expired.
            if (item.IsCurrent)
            {
                builder.AddMarkupContent(26, "<div class=\"alert alert-success\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">In Progress...</span></div>");
            }
            else if (item.IsDue)
            {
                builder.AddMarkupContent(27, "<div class=\"alert alert-info\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">Due</span></div>");
            }
            else
            {
                builder.AddMarkupContent(28, "<div class=\"alert alert-danger text-center\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">Expired</span></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Value is typed as object so strings and other types can go through AddContent as text,
        /// while icon and label are inserted into raw markup.
        /// </summary>
        private static void RenderDetail(RenderTreeBuilder builder, int sequence, string icon, string label, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "class", "m-0");
            builder.AddMarkupContent(2, $"<span class=\"oi {icon}\"></span> {label}: ");
            builder.OpenElement(3, "b");
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnParametersSetAsync()
        {
            // ClassId takes priority over the user id. When both are empty, no fetch happens and
            // entries keeps its earlier value, which is then filtered again.
            if (!string.IsNullOrEmpty(ClassId))
            {
                entries = await meetingClient.GetClassMeetingsAsync(ClassId);
            }
            else if(!string.IsNullOrEmpty(State.Id))
            {
                entries = await meetingClient.GetAllAsync(State.Id);
            }
            // The Where is deferred, so DateTime.Now is read each time entries is enumerated; a
            // page left open past midnight filters against the new day on its next render.
            entries = entries?.Where(x => x.StartTime.Date == DateTime.Now.Date);
            if (entries != null)
            {
                // Latest start first, so among today's meetings one starting at 16:00 is listed
                // before one starting at 09:00.
                entries = entries.OrderByDescending(x => x.StartTime);
            }
        }
    }
}
