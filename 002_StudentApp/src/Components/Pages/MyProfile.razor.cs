/*
 * A Blazor page at "/profile" that shows the signed-in student's record inside the Authenticate
 * component and lets them change their picture, national ID, phone, email and password.
 * OnParametersSetAsync loads the student by State.Id, converts it into the StudentPost held in
 * profile, and fetches the class it belongs to. GetFile puts a chosen picture into profile
 * straight away. Edit checks the current password on the server, validates email and phone, copies
 * the new password into profile, posts it, and on success writes the result back into the shared
 * State. Both handlers report through msg and cssClass, which render under the Save button.
 */
using KadComponents.Components;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace StudentApp.Components.Pages
{
    [Route("/profile")]
    public class MyProfile : ComponentBase
    {
        /// <summary>
        /// The editable copy bound to the EditForm and read by every detail row; it is replaced
        /// whole once the student loads, and stays an empty StudentPost if the lookup returns null.
        /// </summary>
        private StudentPost profile = new StudentPost();
        /// <summary>
        /// Bootstrap class for the feedback paragraph; set together with msg by GetFile and Edit.
        /// </summary>
        private string cssClass = string.Empty;
        private string msg = string.Empty;
        /// <summary>
        /// The two passwords live outside profile; newPwd reaches profile.Password only after a
        /// valid submit.
        /// </summary>
        private string currentPwd = string.Empty;
        private string newPwd = string.Empty;
        private Student student = new Student();
        private IBrowserFile? file;
        /// <summary>
        /// Supplies the "Class:" row; until it loads, or if loading fails, the row's value cell is
        /// empty.
        /// </summary>
        private KadSchooling.ResultDtos.FormResult? form;

        [Inject] private KadSchooling.Dtos.State State { get; set; } = default!;
        [Inject] private ClientForm formClient { get; set; } = default!;
        [Inject] private ClientStudent studentClient { get; set; } = default!;

        /// <summary>
        /// Everything is drawn as Authenticate's ChildContent, so the profile markup comes from
        /// BuildProfile.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildProfile);
            builder.CloseComponent();
        }

        private void BuildProfile(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per call site, which Blazor's diffing depends
            // on; any new frame here needs its own unused number.
            builder.AddMarkupContent(0, "<h3>Profile</h3>\r\n<hr>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row d-flex align-self-center justify-content-center");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-3");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card");
            // Because it reads profile.Data and ProfilePic, a picture chosen in GetFile shows here
            // on the next render, before Save is pressed.
            builder.OpenComponent<EmbedMedia>(9);
            builder.AddComponentParameter(10, "CssClass", "card-img-top img-fluid");
            builder.AddComponentParameter(11, "Data", profile.Data);
            builder.AddComponentParameter(12, "Name", profile.ProfilePic);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-9 card");
            // Each row helper wraps its frames in a region, so only the sequence passed in must be
            // unique in this method.
            AddDetailRow(builder, 15, "ID:", profile.Id);
            AddDetailRow(builder, 16, "Account No.:", profile.AccountNumber);
            AddDetailRow(builder, 17, "First Name:", profile.FirstName);
            AddDetailRow(builder, 18, "Surname:", profile.Surname);
            AddDetailRow(builder, 19, "Sex:", profile.Sex.ToString());
            // Dob is nullable and gives an empty cell when missing; Doj below is always formatted.
            AddDetailRow(builder, 20, "DOB:", profile.Dob?.ToString("dd/MM/yyyy"));
            AddDetailRow(builder, 21, "National Identification:", profile.NatId);
            // With a null Phone the href is just "tel:" and the link text is empty; the email row
            // behaves the same.
            AddLinkRow(builder, 22, "Phone:", "tel:" + profile.Phone, profile.Phone);
            AddLinkRow(builder, 23, "Email:", "mailto:" + profile.Email, profile.Email);
            AddDetailRow(builder, 24, "DOJ:", profile.Doj.ToString("dd/MM/yyyy"));
            AddDetailRow(builder, 25, "Class:", form?.Name);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row");
            builder.AddMarkupContent(28, "<div class=\"col-6 text-end\">Status:</div>");
            // The two branches use different sequence numbers, 29 and 30, so switching status
            // replaces the cell.
            if (profile.IsActive)
            {
                builder.AddMarkupContent(29, "<div class=\"col-6 text-success fw-bold\">Active</div>");
            }
            else
            {
                builder.AddMarkupContent(30, "<div class=\"col-6 text-danger fw-bold\">Deactivated</div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "card-body");
            builder.OpenComponent<EditForm>(33);
            builder.AddComponentParameter(34, "Enhance", true);
            builder.AddComponentParameter(35, "FormName", "form");
            builder.AddComponentParameter(36, "Model", profile);
            // Edit runs only after the EditForm's validation of profile passes; its EditContext
            // argument is not used.
            builder.AddComponentParameter(37, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Edit));
            // The lambda ignores the EditContext and hands back BuildEditFields as the form body.
            builder.AddComponentParameter(38, "ChildContent", (RenderFragment<EditContext>)(context => BuildEditFields));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildEditFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row g-1");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-floating col-md-6");
            // Picking a file only fills profile through GetFile; nothing is uploaded until the
            // form is saved.
            builder.OpenComponent<InputFile>(4);
            builder.AddComponentParameter(5, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, GetFile));
            builder.AddComponentParameter(6, "class", "form-control");
            builder.AddComponentParameter(7, "id", "pic");
            builder.CloseComponent();
            builder.AddMarkupContent(8, "<label for=\"pic\">Change Profile Pic</label>");
            builder.CloseElement();

            AddInputField(builder, 9, "form-floating col-md-6", "text", "natId", "National Identification", false,
                profile.NatId, value => profile.NatId = value, "natId", "National Identification");
            AddInputField(builder, 10, "form-floating col-md-6", "tel", "phone", "Phone", false,
                profile.Phone, value => profile.Phone = value, "phone", "Phone");
            AddInputField(builder, 11, "form-floating col-md-6", "email", "email", "Email", false,
                profile.Email, value => profile.Email = value, "email", "Email");
            // Both password inputs carry the required attribute, so the browser will not submit
            // the form while either is empty.
            AddInputField(builder, 12, "form-floating col-md-5", "password", "pwd", "Password", true,
                newPwd, value => newPwd = value, "pwd", "Password");
            AddInputField(builder, 13, "form-floating col-md-5", "password", "cpwd", "Current Password", true,
                currentPwd, value => currentPwd = value, "cpwd", "Current Password");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md-2 text-end");
            builder.AddMarkupContent(16, "<input type=\"submit\" value=\"Save\" class=\"btn btn-primary\">");
            builder.OpenElement(17, "p");
            builder.AddAttribute(18, "class", cssClass);
            builder.AddContent(19, msg);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private static void AddDetailRow(RenderTreeBuilder builder, int sequence, string label, object? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-6 text-end");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-6 fw-bold");
            builder.AddContent(7, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void AddLinkRow(RenderTreeBuilder builder, int sequence, string label, string href, string? text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-6 text-end");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-6 fw-bold");
            builder.OpenElement(7, "a");
            builder.AddAttribute(8, "href", href);
            builder.AddContent(9, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a floating-label input with hand-written two-way binding: the value is formatted
        /// by BindConverter, and the onchange binder passes the new string to setValue.
        /// SetUpdatesAttributeName("value") tells the renderer that onchange changes "value", so
        /// the element is not overwritten by stale frames.
        /// </summary>
        private void AddInputField(RenderTreeBuilder builder, int sequence, string column, string type, string id,
            string placeholder, bool required, string? value, Action<string?> setValue, string labelFor, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", column);
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", type);
            builder.AddAttribute(4, "id", id);
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "placeholder", placeholder);
            if (required)
            {
                // A bare attribute with no value; when required is false, sequence 7 is simply
                // absent, which is allowed inside the region.
                builder.AddAttribute(7, "required");
            }
            builder.AddAttribute(8, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            // labelFor must match id for the label to attach to the input; every call site passes
            // the same string for both.
            builder.AddMarkupContent(10, $"<label for=\"{labelFor}\">{label}</label>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs on every parameter set. The explicit cast turns the loaded Student into the
        /// StudentPost being edited. Exceptions are only logged, leaving the page showing whatever
        /// profile it already held.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                student = await studentClient.GetStudentAsync(State.Id);
                if (student != null)
                {
                    profile = (StudentPost)student;
                    // The class lookup happens only when a student was found.
                    form = await formClient.GetFormAsync(profile.FormId);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Async void, so every failure has to be caught here. OpenReadStream refuses files larger
        /// than Validation.MaxFileSize, and the buffer is sized from file.Size so ReadExactlyAsync
        /// fills it completely. The stored picture name is the student ID, a hyphen, then the file
        /// name: ID 42 and "me.png" give "42-me.png".
        /// </summary>
        public async void GetFile(InputFileChangeEventArgs e)
        {
            try
            {
                file = e.File;
                using var stream = file.OpenReadStream(Validation.MaxFileSize);
                byte[] bytes = new byte[file.Size];
                await stream.ReadExactlyAsync(bytes);

                // Only a zero-byte file leaves the buffer empty; in that case profile keeps its
                // previous picture.
                if (bytes.Any())
                {
                    profile.Data = bytes;
                    profile.ProfilePic = $"{profile.Id}-{file.Name}";
                }
            }
            catch (Exception ex)
            {
                // For example a file over Validation.MaxFileSize.
                msg = ex.Message;
                cssClass = "text-danger";
            }

            // The event callback re-renders when the synchronous part returns, before the awaited
            // read finishes, so an explicit render is needed to show the new picture or the error.
            StateHasChanged();
        }
        /// <summary>
        /// Async void, invoked from OnValidSubmit; its outcome is shown only through msg and
        /// cssClass and the final StateHasChanged.
        /// </summary>
        private async void Edit()
        {
            // The server checks the current password; the page is not given the stored one.
            if (await studentClient.AuthenticateAsync(State.Id, currentPwd))
            {
                try
                {
                    bool isValid = true;
                    // Email and phone are optional: empty values pass. Both checks always run, so
                    // if both fail the phone message replaces the email one, and cssClass keeps
                    // its previous value.
                    if (!string.IsNullOrEmpty(profile.Email) && !Validation.IsEmail(profile.Email))
                    {
                        msg = "The email provided is invalid.";
                        isValid = false;
                    }

                    if (!string.IsNullOrEmpty(profile.Phone) && !Validation.IsPhone(profile.Phone))
                    {
                        msg = "The phone provided is invalid. The phone should start with country code e.g. +263 for Zimbabwean or +27 for South African phone numbers";
                        isValid = false;
                    }

                    if (isValid)
                    {
                        // The new password is sent inside profile along with the other edited
                        // fields.
                        profile.Password = newPwd;
                        var result = await studentClient.EditAsync(profile);
                        if (result.IsSuccess)
                        {
                            // Writes the edited profile back into the injected State so that other
                            // components reading State.Student see the change.
                            State.Student = (Student)profile;
                            msg = "Successfully edited the account.";
                            cssClass = "text-success";
                        }
                        else
                        {
                            msg = "The account failed to edit.";
                            cssClass = "text-info";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception is reported with the same message as a rejected edit.
                    Console.WriteLine(ex.Message);
                    msg = "The account failed to edit.";
                    cssClass = "text-info";
                }
            }
            else
            {
                // A wrong current password skips validation and the edit entirely.
                msg = "The current password provided is incorrect.";
                cssClass = "text-danger";
            }
            // Needed for the same reason as in GetFile: the result is set after awaits that the
            // event callback does not wait for.
            StateHasChanged();
        }
    }
}
