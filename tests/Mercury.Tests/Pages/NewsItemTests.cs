/*
 * Renders the news item with ID 1 and checks its heading, author line, HTML body and images as the
 * page shows them.
 */
using Bunit;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class NewsItemTests : PageTest
{
    [Fact]
    public void A_news_item_shows_its_author_text_and_images()
    {
        var page = Render<NewsItem>(p => p.Add(x => x.ID, 1));

        page.WaitForAssertion(() => Assert.Contains("Sports Day", page.Find("h4").TextContent));
        Assert.Contains("By Mr Farai Chikore", page.Markup);
        Assert.Contains("<p>Photos from the day are below.</p>", page.Markup);
        // The alt texts are compared as an ordered sequence, so the images must appear as
        // track.png and then field.png.
        Assert.Equal(["track.png", "field.png"], page.FindAll("img").Select(x => x.GetAttribute("alt")));
    }
}
