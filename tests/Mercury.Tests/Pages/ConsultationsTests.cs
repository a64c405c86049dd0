/*
 * Shows S1001's consultations in one class, each question with its answer and the teacher's name.
 * A question the seeded school holds outside this list must not appear.
 */
using Bunit;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class ConsultationsTests : PageTest
{
    [Fact]
    public async Task The_students_consultations_in_a_class_are_listed_with_their_answers()
    {
        await SignInAsync("S1001");
        var page = Render<Consultations>(p => p.Add(x => x.ClassId, "4A-MATH"));

        page.WaitForAssertion(() => Assert.Contains("How do I complete the square?", page.Markup));
        Assert.Contains("Halve the coefficient of x", page.Markup);
        Assert.Contains("Mr Farai Chikore", page.Markup);
        Assert.DoesNotContain("May the book review be typed?", page.Markup);
    }
}
