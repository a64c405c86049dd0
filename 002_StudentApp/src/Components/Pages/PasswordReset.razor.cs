/*
 * Runs a two-stage password reset. In the first stage the student enters a surname, a national
 * identification and an authentication type. Submitting looks up the student by national ID,
 * checks that the surname matches, and asks the server to send an authorisation code. `sent` then
 * becomes true. In the second stage the page shows a code field instead, and submitting sends the
 * looked-up student ID with the code to reset the password. `Reset` is the single submit handler
 * and branches on `sent`, and the fields `studentId`, `authType` and `sent` carry the data from
 * one stage to the next.
 */
using System.Linq.Expressions;
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using KadSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages
{
    [Layout(typeof(Layout.LogInLayout))]
    [Route("/password-reset")]
    public class PasswordReset : ComponentBase
    {
        [Inject] ClientStudent studentClient { get; set; }

        /// <summary>
        /// Form model for the first stage; only `Surname` and `NatId` are bound and read.
        /// </summary>
        StudentPost student = new StudentPost();
        /// <summary>
        /// Filled only by `Search`, and later sent both when requesting the code and when
        /// resetting.
        /// </summary>
        string studentId = string.Empty;
        StudentDto? searched;
        /// <summary>
        /// Set from the select by `AuthChanged`; until an option is chosen it holds the enum's
        /// default value.
        /// </summary>
        AuthType authType;
        string authCode;
        /// <summary>
        /// Switches both the rendered fields and the action that `Reset` takes, from requesting a
        /// code to using one.
        /// </summary>
        bool sent;
        string msg;
        /// <summary>
        /// Bootstrap alert modifier appended to the message box class; it is null until the first
        /// result, which leaves a plain "alert" class.
        /// </summary>
        string css;
        string tip;
        bool busy;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Password Reset")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container local-container row");
            builder.AddAttribute(6, "b-qm4asujymo");
            builder.OpenComponent<EditForm>(7);
            builder.AddComponentParameter(8, "Enhance", true);
            builder.AddComponentParameter(9, "FormName", "form");
            builder.AddComponentParameter(10, "Model", student);
            // `Reset` runs only when the edit context's validation of `student` passes.
            builder.AddComponentParameter(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Reset));
            builder.AddComponentParameter(12, "class", "col-md-6");
            builder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => content =>
            {
                content.AddMarkupContent(14, "<h3 class=\"text-center\" b-qm4asujymo>Password Reset Request</h3>\r\n        <hr b-qm4asujymo>\r\n        ");
                content.OpenElement(15, "p");
                content.AddAttribute(16, "class", "text-info");
                content.AddAttribute(17, "b-qm4asujymo");
                // Instructions from the last send attempt: confirmation text on success, or the
                // server's error text on failure.
                content.AddContent(18, tip);
                content.CloseElement();

                // Once a code has been sent, the identity fields and type selector are no longer
                // rendered, so the entered surname and ID cannot be changed in the second stage.
                if (sent)
                {
                    // Authorisation code entry
                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "class", "form-floating");
                    content.AddAttribute(21, "b-qm4asujymo");
                    content.OpenComponent<InputText>(22);
                    content.AddComponentParameter(23, "placeholder", "Authorisation Code");
                    content.AddComponentParameter(24, "class", "form-control");
                    content.AddComponentParameter(25, "required", true);
                    content.AddComponentParameter(26, "Value", authCode);
                    content.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => authCode = value));
                    content.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => authCode));
                    content.CloseComponent();
                    content.AddMarkupContent(29, "\r\n                ");
                    content.AddMarkupContent(30, "<label b-qm4asujymo>Authorisation Code</label>");
                    content.CloseElement();
                }
                else
                {
                    // Surname entry
                    content.OpenElement(31, "div");
                    content.AddAttribute(32, "class", "form-floating");
                    content.AddAttribute(33, "b-qm4asujymo");
                    content.OpenComponent<InputText>(34);
                    content.AddComponentParameter(35, "placeholder", "Enter your surname");
                    content.AddComponentParameter(36, "class", "form-control");
                    content.AddComponentParameter(37, "required", true);
                    content.AddComponentParameter(38, "Value", student.Surname);
                    content.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => student.Surname = value));
                    content.AddComponentParameter(40, "ValueExpression", (Expression<Func<string>>)(() => student.Surname));
                    content.CloseComponent();
                    content.AddMarkupContent(41, "\r\n                ");
                    content.AddMarkupContent(42, "<label b-qm4asujymo>Surname</label>");
                    content.CloseElement();

                    // National identification entry: it tells apart students who share a surname
                    content.OpenElement(74, "div");
                    content.AddAttribute(75, "class", "form-floating");
                    content.AddAttribute(76, "b-qm4asujymo");
                    content.OpenComponent<InputText>(77);
                    content.AddComponentParameter(78, "placeholder", "Enter your national identification");
                    content.AddComponentParameter(79, "class", "form-control");
                    content.AddComponentParameter(80, "required", true);
                    content.AddComponentParameter(81, "Value", student.NatId);
                    content.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => student.NatId = value));
                    content.AddComponentParameter(83, "ValueExpression", (Expression<Func<string>>)(() => student.NatId));
                    content.CloseComponent();
                    content.AddMarkupContent(84, "\r\n                ");
                    content.AddMarkupContent(85, "<label b-qm4asujymo>National Identification</label>");
                    content.CloseElement();

                    // Authentication type selection
                    content.OpenElement(43, "div");
                    content.AddAttribute(44, "class", "form-floating");
                    content.AddAttribute(45, "b-qm4asujymo");
                    content.OpenElement(46, "select");
                    // A plain onchange handler instead of two-way binding, because the selected
                    // text has to be parsed into `AuthType`.
                    content.AddAttribute(47, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, AuthChanged));
                    content.AddAttribute(48, "class", "form-select");
                    content.AddAttribute(49, "required");
                    content.AddAttribute(50, "b-qm4asujymo");
                    content.OpenElement(51, "option");
                    // The empty-valued placeholder option, which `AuthChanged` ignores, so
                    // `authType` keeps its previous value.
                    content.AddAttribute(52, "value");
                    content.AddAttribute(53, "b-qm4asujymo");
                    content.AddContent(54, "Select type of authentication");
                    content.CloseElement();
                    content.AddMarkupContent(55, "\r\n                    ");
                    content.OpenElement(56, "option");
                    // Email is the only type offered; its value is the enum name, so `Enum.Parse`
                    // in `AuthChanged` maps it back.
                    content.AddAttribute(57, "value", AuthType.Email.ToString());
                    content.AddAttribute(58, "b-qm4asujymo");
                    content.AddContent(59, AuthType.Email.ToString());
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(60, "\r\n                ");
                    content.AddMarkupContent(61, "<label b-qm4asujymo>Authentication</label>");
                    content.CloseElement();
                }

                content.OpenElement(62, "div");
                content.AddAttribute(63, "b-qm4asujymo");
                if (busy)
                {
                    content.OpenComponent<Busy>(64);
                    content.AddComponentParameter(65, "Inline", true);
                    content.AddComponentParameter(66, "Visible", busy);
                    content.CloseComponent();
                }
                else
                {
                    content.AddMarkupContent(67, "<input type=\"submit\" class=\"btn btn-primary\" value=\"Submit\" b-qm4asujymo>");
                }
                content.OpenElement(68, "div");
                // Produces for example "alert alert-danger text-center msg" after a failure.
                content.AddAttribute(69, "class", "alert " + css + " text-center msg");
                content.AddAttribute(70, "b-qm4asujymo");
                content.AddContent(71, msg);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(72, "\r\n\r\n        ");
                content.AddMarkupContent(73, "<p b-qm4asujymo>\r\n            Back to <a href=\"/login\" b-qm4asujymo>login</a>.\r\n        </p>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Looks up the student by national ID and, when found, records the result and its ID for
        /// the later surname check and server calls. An empty national ID skips the lookup, and a
        /// failed lookup leaves `searched` and `studentId` unchanged.
        /// </summary>
        private async Task Search()
        {
            StudentDto? found = null;
            if (!string.IsNullOrEmpty(student.NatId))
            {
                found = await studentClient.GetStudentByNatId(student.NatId);
            }
            if (found != null)
            {
                searched = found;
                studentId = found.Id;
            }
        }

        /// <summary>
        /// Clears the tip and parses the chosen option into `authType`; an empty value leaves the
        /// type as it was.
        /// </summary>
        private void AuthChanged(ChangeEventArgs e)
        {
            tip = string.Empty;

            if (e.Value is not null)
            {
                var authString = e?.Value?.ToString();
                if (authString is not null && !string.IsNullOrEmpty(authString))
                {
                    // `Enum.Parse` throws for a name that is not an `AuthType` member; the only
                    // values that reach it are the option values rendered above.
                    authType = (AuthType)Enum.Parse(typeof(AuthType), authString);
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Handles each submit. Before a code has been sent it requests one. After that it resets
        /// the password with the entered code, or reports that the code field is empty. It
        /// re-renders before and after, so the spinner replaces the submit button while it works.
        /// </summary>
        private async void Reset()
        {
            busy = true;
            msg = string.Empty;
            StateHasChanged();

            if (!sent)
            {
                await SendAuthCodeAsync();
            }
            else if (!string.IsNullOrEmpty(authCode))
            {
                // Uses the ID found during the first stage together with the code the student
                // typed.
                var result = await studentClient.ResetPasswordAsync(studentId, authCode);

                // A failed request gives no result.
                if (result?.IsSuccess == true)
                {
                    // On success the server's result `Model` is shown to the student as the new
                    // password, together with their student ID.
                    msg = $"Your student ID is {studentId} and your password has been set to {result.Model}.";
                    css = "alert-success";
                }
                else
                {
                    // A failed result shows the server's message, and a missing result falls back
                    // to the fixed text.
                    msg = result?.Message ?? "The password could not be reset. Please try again.";
                    css = "alert-danger";
                }
            }
            else
            {
                msg = "No authorisation code has been given. Please enter the authorisation that was sent to you.";
                css = "alert-danger";
            }
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Requests an authorisation code only for a student who passes the national-ID and surname
        /// check; on success it moves the page to the code-entry stage.
        /// </summary>
        private async Task SendAuthCodeAsync()
        {
            tip = string.Empty;
            msg = string.Empty;
            if (await PassedValidation())
            {
                var result = await studentClient.SendAuthCodeAsync(studentId, authType);
                if (result?.IsSuccess == true)
                {
                    // The wording follows `authType`: SMS gets the phone message and any other
                    // type gets the email message.
                    tip = authType == AuthType.SMS ? "An SMS has been sent to your phone number with the authentication code. " : "An email has been sent to your email address with the authentication code.";
                    tip += " Enter the authentication code below and click on 'Submit'.";
                    // From now on the form shows the code field and `Reset` resets instead of
                    // sending.
                    sent = true;
                }
                else
                {
                    tip = result?.Message ?? "The authorisation code could not be sent. Please try again.";
                }
            }
            else
            {
                // The same message covers both no student found for the national ID and a surname
                // that does not match.
                msg = "No student with the given surname and national identification was found.";
                css = "alert-danger";
            }
        }

        private async Task<bool> PassedValidation()
        {
            await Search();
            // Compares surnames ignoring case and surrounding spaces, so " Smith" entered against
            // a stored "smith" passes. If no student was found, the left side is null and the
            // check fails.
            return searched?.Surname?.Trim().ToLower() == student.Surname.Trim().ToLower();
        }
    }
}
