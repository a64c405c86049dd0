/*
 * Exercises the signed-in student's profile page: a shared helper signs in as S1001, waits for the
 * loaded details, fills in a new phone, email and the two password fields, and submits. Two tests
 * then check the outcome, either the success message with the changes read back through
 * ClientStudent or the phone validation message. A third test uploads a file one byte over the
 * limit and expects the size error rather than a read.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using MercuryClient.Repos;
using Microsoft.Extensions.DependencyInjection;
using StudentApp.Components.Pages;

namespace Mercury.Tests.Pages;

public class MyProfileTests : PageTest
{
    /// <summary>
    /// Returns straight after submitting without waiting for a result, so each caller waits for the
    /// message its own case expects.
    /// </summary>
    async Task<IRenderedComponent<MyProfile>> SaveAsync(string phone)
    {
        await SignInAsync("S1001");
        var page = Render<MyProfile>();
        // The fields are only changed once the student's form name has rendered, so the inputs
        // exist and the load is finished first.
        page.WaitForAssertion(() => Assert.Contains("Form 4A", page.Markup));
        page.Find("#phone").Change(phone);
        page.Find("#email").Change("tariro.new@example.com");
        page.Find("#pwd").Change("newpass1");
        page.Find("#cpwd").Change("tariro1");
        page.Find("form").Submit();
        return page;
    }

    [Fact]
    public async Task The_profile_shows_the_details_and_saves_a_new_phone_email_and_password()
    {
        var page = await SaveAsync("+263779998877");

        Assert.Contains("ACC-1001", page.Markup);
        Assert.Contains("63-1001001-A-12", page.Markup);
        page.WaitForAssertion(() => Assert.Contains("Successfully edited the account.", page.Markup));
        var students = Services.GetRequiredService<ClientStudent>();
        Assert.True(await students.AuthenticateAsync("S1001", "newpass1"));
        var saved = await students.GetStudentAsync("S1001");
        Assert.Equal(("+263779998877", "tariro.new@example.com"), (saved!.Phone, saved.Email));
    }

    [Fact]
    public async Task An_invalid_phone_shows_the_message()
    {
        var page = await SaveAsync("0771 999");

        page.WaitForAssertion(() => Assert.Contains("The phone provided is invalid. The phone should start with country code", page.Markup));
    }

    [Fact]
    public async Task A_picture_over_10_MB_is_not_read()
    {
        await SignInAsync("S1001");
        var page = Render<MyProfile>();
        page.WaitForAssertion(() => Assert.Contains("Form 4A", page.Markup));

        // 10 * 1024 * 1024 + 1 = 10485761 bytes, exactly one byte over the 10485760 named in the
        // expected message.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[10 * 1024 * 1024 + 1], "big.jpg"));

        page.WaitForAssertion(() => Assert.Contains("exceeds the maximum of 10485760 bytes", page.Find("p.text-danger").TextContent));
    }
}
