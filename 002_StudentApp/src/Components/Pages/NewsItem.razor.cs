/*
 * A Blazor page at "/news/{id}" that shows one news bulletin: its headline, main media, author and
 * post date, HTML body, and an optional image gallery. OnParametersSetAsync fetches the Newsletter
 * and a NewsDto for the same ID, works out the gallery column width, and clears loading.
 * BuildRenderTree shows a busy indicator while loading, the NoData component when item is null,
 * and otherwise the bulletin layout. The body column narrows from 8 to 6 when a gallery sits
 * beside it.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages
{
    [Route("/news/{id:long}")]
    public class NewsItem : ComponentBase
    {
        [Inject] private ClientNews newsClient { get; set; } = default!;
        /// <summary>
        /// Filled from the route, whose constraint accepts only long values.
        /// </summary>
        [Parameter] public long ID { get; set; }
        private Newsletter item = new();
        /// <summary>
        /// Bootstrap column span for each gallery image, computed from the image count in
        /// OnParametersSetAsync.
        /// </summary>
        private int columnWidth;
        /// <summary>
        /// Starts true so the first render shows Busy; it is never set back to true, so on a later
        /// ID change the previous bulletin stays visible until the new fetch completes.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Used only for the author's name; when it is null the line reads "By " with nothing after
        /// it.
        /// </summary>
        private NewsDto? dto;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "News Bulletin")));
            builder.CloseComponent();

            // Returns early, so nothing below renders until loading is cleared.
            if (loading)
            {
                builder.OpenComponent<Busy>(2);
                builder.AddComponentParameter(3, "Inline", true);
                builder.AddComponentParameter(4, "Visible", loading);
                builder.CloseComponent();
                return;
            }

            // item is null when the client returned nothing or when the fetch threw.
            if (item == null)
            {
                builder.OpenComponent<NoData>(5);
                builder.AddComponentParameter(6, "DetailData", "news");
                builder.CloseComponent();
                return;
            }

            // Decides both the body column width and whether the gallery is drawn.
            bool hasImages = item.Images != null && item.Images.Count() > 0;

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "container");
            builder.OpenElement(9, "h4");
            builder.AddContent(10, item.Headline);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row d-flex align-self-center justify-content-center bg-light p-2");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-8");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card");
            builder.OpenComponent<Embed>(17);
            builder.AddComponentParameter(18, "Data", item.Data);
            builder.AddComponentParameter(19, "Name", item.Name);
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-11");
            builder.OpenElement(24, "p");
            builder.AddAttribute(25, "class", "fw-bold m-0");
            builder.AddContent(26, "By ");
            builder.AddContent(27, dto?.Teacher?.Name);
            builder.CloseElement();
            builder.OpenElement(28, "p");
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "text-secondary");
            // Rendered as a two-digit day, an abbreviated month name and a four-digit year.
            builder.AddContent(31, item.PostDate.ToString("dd MMM yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row d-flex align-self-center justify-content-center p-2");
            builder.OpenElement(34, "div");
            // Six columns leave room for the six-column gallery; without images the body takes
            // eight.
            builder.AddAttribute(35, "class", "col-md-" + (hasImages ? 6 : 8));
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "card");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "card-body");
            if (!string.IsNullOrEmpty(item.Text))
            {
                builder.OpenElement(40, "div");
                // The cast makes the body text render as raw HTML instead of encoded text.
                builder.AddContent(41, (MarkupString)item.Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (hasImages)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "col-md-6 bg-secondary");
                builder.AddMarkupContent(44, "<h3 class=\"fw-bold\">Gallery</h3>");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "row");
                foreach (var image in item.Images!)
                {
                    builder.OpenElement(47, "div");
                    // Every image gets the same width: one image spans 12, two get 6 each, and
                    // three or more wrap two per row.
                    builder.AddAttribute(48, "class", "col-md-" + columnWidth);
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "card");
                    builder.OpenElement(51, "div");
                    builder.AddAttribute(52, "class", "card-body");
                    builder.OpenComponent<EmbedMedia>(53);
                    builder.AddComponentParameter(54, "CssClass", "card-img-top");
                    builder.AddComponentParameter(55, "Name", image.Name);
                    builder.AddComponentParameter(56, "Data", image.Data);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // Two sequential requests for the same ID; a null item leads to the NoData view.
                item = await newsClient.GetNewsAsync(ID);
                dto = await newsClient.GetNewsDtoAsync(ID);
                if (item?.Images != null && item?.Images.Count() > 0)
                {

                    int? cnt = item?.Images.Count();
                    if (cnt < 3)
                    {
                        // Only 1 or 2 reach here, so cnt is non-zero: 12 / 1 = 12 and 12 / 2 = 6.
                        columnWidth = 12 / cnt.Value;
                    }
                    else
                    {
                        columnWidth = 6;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Shows the no-data view, not an empty bulletin.
                item = null;
            }
            // Cleared on both success and failure, so the render after this method completes
            // leaves the busy state.
            loading = false;
        }
    }
}
