using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using StudentApp.Components.Pages.Applications;

namespace Mercury.Tests.Pages;

public class ApplicationTests : PageTest
{
    /// <summary>
    /// Sets each input found by its id, firing its change event.
    /// </summary>
    static void Fill(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, params (string id, string value)[] fields)
    {
        foreach (var (id, value) in fields) page.Find("#" + id).Change(value);
    }

    [Fact]
    public async Task An_application_goes_through_the_three_stages_and_is_posted()
    {
        var stage1 = Render<Stage1>();
        Fill(stage1, ("firstName", "Chipo"), ("surname", "Banda"), ("dob", "2012-04-05"), ("natId", "63-2002002-E-12"),
            ("address", "12 Jacaranda Rd, Harare"), ("phone", "+263771000999"), ("email", "chipo@example.com"));
        // The only select on the first stage.
        stage1.Find("select").Change("Female");
        stage1.Find(".next button").Click();
        Assert.EndsWith("/apply/2", Navigated);

        var stage2 = Render<Stage2>();
        Fill(stage2, ("form", "1"), ("school", "Msasa Primary"));
        stage2.FindAll("select")[0].Change("1");
        // Next year, computed from today instead of fixed.
        stage2.FindAll("select")[1].Change((DateTime.Today.Year + 1).ToString());
        stage2.FindComponents<InputFile>()[0].UploadFiles(InputFileContent.CreateFromText("Grade 7: 6 units", "results.txt"));
        // The upload is read asynchronously into State.Application, so Next is clicked only once
        // the results are there.
        stage2.WaitForState(() => State.Application.Results != null);
        stage2.Find(".next button").Click();
        Assert.EndsWith("/apply/3", Navigated);

        var stage3 = Render<Stage3>();
        Fill(stage3, ("pfirstName", "Tendai"), ("psurname", "Banda"), ("paddress", "12 Jacaranda Rd, Harare"),
            ("occupation", "Nurse"), ("pnatId", "63-3003003-F-12"));
        stage3.Find("form").Submit();

        stage3.WaitForAssertion(() => Assert.Contains("Successfully posted the application.", stage3.Markup));
        // Read straight from the API with its key, so the check does not depend on the app.
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("ApiKey", Settings.ApiKey);
        var stored = await http.GetStringAsync(State.BaseUrl + "/api/enrollment");
        // Values from stages 2 and 3 both arrive, so the stages fill one application held in
        // State.
        Assert.Contains("\"presentSchool\":\"Msasa Primary\"", stored);
        Assert.Contains("\"occupation\":\"Nurse\"", stored);
    }

    [Fact]
    public void Results_over_10_MB_are_not_read()
    {
        var stage2 = Render<Stage2>();

        // 10 × 1024 × 1024 + 1 = 10,485,761 bytes, one byte over the 10 MB limit.
        stage2.FindComponents<InputFile>()[0].UploadFiles(InputFileContent.CreateFromBinary(new byte[10 * 1024 * 1024 + 1], "results.pdf"));

        stage2.WaitForAssertion(() => Assert.Contains("The file is too large: files of up to 10 MB can be uploaded.", stage2.Markup));
        // Nothing is kept from a refused file.
        Assert.Null(State.Application.Results);
    }

    [Fact]
    public void A_phone_without_a_country_code_shows_the_message()
    {
        var stage1 = Render<Stage1>();
        stage1.Find("#phone").Change("123");
        stage1.Find(".next button").Click();

        Assert.Contains("The phone number provided is invalid.", stage1.Markup);
        // The stage stays put, with no navigation to stage 2.
        Assert.DoesNotContain("/apply/2", Navigated);
    }
}
