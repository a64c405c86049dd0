/*
 * Runs the student login page: it checks the entered ID and password, loads the student and their
 * form into the shared `State`, optionally saves the student locally, then navigates to the root
 * page. `LogInAsync` runs when the submit button is clicked. After the first render,
 * `OnAfterRenderAsync` looks for a student stored locally and, if it finds one, fills the same
 * state and navigates without asking for credentials. Both paths share `GetForm` and `Navigate`,
 * and the `busy` and `msg` fields decide what the lower part of the form shows.
 */
using System.Linq.Expressions;
using KadComponents.Components;
using KadSchooling;
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace StudentApp.Components.Pages
{
    [Layout(typeof(Layout.LogInLayout))]
    [Route("/login")]
    public class LogIn : ComponentBase
    {
        /// <summary>
        /// Bound to the "Remember me" checkbox; when true after a successful login, the student is
        /// saved on the device so a later first render can skip the form.
        /// </summary>
        bool remember;
        /// <summary>
        /// While true, the reset link, submit button and error text are replaced by the `Busy`
        /// indicator, so the form cannot be submitted again during a login.
        /// </summary>
        bool busy;
        /// <summary>
        /// Form model; only `Id` and `Password` are bound here and sent for authentication.
        /// </summary>
        Student student = new Student();
        string msg = string.Empty;

        /// <summary>
        /// Shared state that receives the logged-in `Student` and their `Form` before navigation.
        /// </summary>
        [Inject] State State { get; set; }
        [Inject] NavigationManager nav { get; set; }
        [Inject] ClientForm formClient { get; set; }
        [Inject] ClientStudent studentClient { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            // Scope attribute that ties each element to the component's isolated stylesheet; every
            // element in the markup carries it.
            builder.AddAttribute(2, "b-ydvqorlt80");
            builder.AddMarkupContent(3, "<h3 b-ydvqorlt80><span class=\"oi oi-account-login\" b-ydvqorlt80></span> Log In</h3>\r\n    ");
            builder.AddMarkupContent(4, "<a href=\"/\" b-ydvqorlt80><img src=\"images/logo.jpg\" alt=\"logo\" b-ydvqorlt80></a>\r\n    ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.AddAttribute(7, "b-ydvqorlt80");
            // The form has no submit handler of its own; login is driven by the submit input's
            // click callback below.
            builder.OpenComponent<EditForm>(8);
            builder.AddComponentParameter(9, "Enhance", true);
            builder.AddComponentParameter(10, "FormName", "form");
            builder.AddComponentParameter(11, "Model", student);
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => content =>
            {
                // Student ID
                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "form-floating");
                content.AddAttribute(15, "b-ydvqorlt80");
                content.OpenElement(16, "input");
                content.AddAttribute(17, "type", "text");
                content.AddAttribute(18, "class", "form-control");
                content.AddAttribute(19, "id", "id");
                content.AddAttribute(20, "required");
                content.AddAttribute(21, "value", BindConverter.FormatValue(student.Id));
                // The binder writes the typed text back to `student.Id` on the change event, which
                // fires when the field loses focus after an edit, not on each keystroke.
                content.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, value => student.Id = value, student.Id));
                // Tells the renderer that the preceding onchange handler updates `value`, so a
                // re-render does not overwrite what the user typed.
                content.SetUpdatesAttributeName("value");
                content.AddAttribute(23, "b-ydvqorlt80");
                content.CloseElement();
                content.AddMarkupContent(24, "\r\n                ");
                content.AddMarkupContent(25, "<label b-ydvqorlt80>Student ID</label>");
                content.CloseElement();
                content.AddMarkupContent(26, "\r\n            ");

                // Password
                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "form-floating");
                content.AddAttribute(29, "b-ydvqorlt80");
                content.OpenElement(30, "input");
                content.AddAttribute(31, "type", "password");
                content.AddAttribute(32, "class", "form-control");
                content.AddAttribute(33, "id", "pwd");
                content.AddAttribute(34, "required");
                content.AddAttribute(35, "value", BindConverter.FormatValue(student.Password));
                content.AddAttribute(36, "onchange", EventCallback.Factory.CreateBinder(this, value => student.Password = value, student.Password));
                content.SetUpdatesAttributeName("value");
                content.AddAttribute(37, "b-ydvqorlt80");
                content.CloseElement();
                content.AddMarkupContent(38, "\r\n                ");
                content.AddMarkupContent(39, "<label b-ydvqorlt80>Student Password</label>");
                content.CloseElement();
                content.AddMarkupContent(40, "\r\n\r\n            ");

                // Remember me
                content.OpenElement(41, "div");
                content.AddAttribute(42, "class", "form-check m-1");
                content.AddAttribute(43, "b-ydvqorlt80");
                content.AddMarkupContent(44, "<label for=\"act\" class=\"form-check-label\" b-ydvqorlt80>Remember me</label>\r\n                ");
                content.OpenComponent<InputCheckbox>(45);
                content.AddComponentParameter(46, "class", "form-check-input");
                content.AddComponentParameter(47, "id", "act");
                content.AddComponentParameter(48, "Value", remember);
                content.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => remember = value));
                // `InputCheckbox` needs this expression to identify the bound field in the edit
                // context; without it the component throws when it renders.
                content.AddComponentParameter(50, "ValueExpression", (Expression<Func<bool>>)(() => remember));
                content.CloseComponent();
                content.CloseElement();

                // While a login is in flight only the spinner is shown, which also hides any
                // earlier message.
                if (!busy)
                {
                    content.AddMarkupContent(51, "<p b-ydvqorlt80>Forgot your log in credentials? Reset <a href=\"/password-reset\" b-ydvqorlt80>here</a>.</p>\r\n                ");
                    content.OpenElement(52, "input");
                    content.AddAttribute(53, "type", "submit");
                    content.AddAttribute(54, "class", "btn btn-primary");
                    // The click handler runs the login; the page is re-rendered through the
                    // explicit `StateHasChanged` calls inside `LogInAsync`.
                    content.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LogInAsync));
                    content.AddAttribute(56, "value", "Submit");
                    content.AddAttribute(57, "b-ydvqorlt80");
                    content.CloseElement();
                    content.AddMarkupContent(58, "\r\n                ");
                    content.OpenElement(59, "p");
                    content.AddAttribute(60, "class", "text-danger");
                    content.AddAttribute(61, "b-ydvqorlt80");
                    // Holds the failure text set by `LogInAsync`, and is empty otherwise.
                    content.AddContent(62, msg);
                    content.CloseElement();
                }
                else
                {
                    content.OpenComponent<Busy>(63);
                    content.AddComponentParameter(64, "Inline", true);
                    content.AddComponentParameter(65, "Text", "Please Wait...");
                    content.AddComponentParameter(66, "Visible", busy);
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Authenticates first, and only on success fetches the full student record, then loads
        /// their form, publishes both to `State`, optionally saves locally and navigates. Every
        /// failure path, including exceptions, ends with a message in `msg`.
        /// </summary>
        private async void LogInAsync()
        {
            msg = string.Empty;
            busy = true;
            // Re-renders before the first await so the spinner appears while the server calls run.
            StateHasChanged();

            try
            {
                // Authenticate the student login credentials
                if (await studentClient.AuthenticateAsync(student.Id, student.Password))
                {
                    // Get the student and their form
                    var user = await studentClient.GetStudentAsync(student.Id);
                    // The student record can still be missing after authentication succeeds, and
                    // that case is reported as a generic failure.
                    if (user is not null)
                    {
                        // The form is loaded before the student is stored, so `State.Form` is in
                        // place by the time `State.Student` is set.
                        await GetForm (user);                    
                        // Save the student's information as the global state.
                        State.Student = user;
                        // Save the student's information locally if 'remember' is ticked.
                        if (remember) { await studentClient.LogInAsync(); }
                        // Cleared before navigating so the page state is settled if this component
                        // renders again.
                        busy = false;
                        Navigate();
                    }
                    else
                    {
                        // Without the student the dashboard would send the user straight back here.
                        msg = "Log in failed. Please try again.";
                    }
                }
                else
                {
                    // Reached when authentication returns false, for example a wrong password for
                    // an existing ID.
                    msg = "Log in failed. Check your credentials and try again.";
                }
            }
            catch (Exception ex)
            {
                // For example the device's storage refusing to keep the student for 'remember'.
                msg = $"Log in failed: {ex.Message}";
            }
            // Runs after every outcome, so the submit button comes back and `msg` is shown.
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Loads the student's form by `FormId`; when the client returns null, `State.Form` keeps
        /// whatever value it already had.
        /// </summary>
        private async Task GetForm (Student user)
        {
            var form = await formClient.GetFormAsync(user.FormId);
            if(form is not null)
                State.Form = (Form)form;
            
        }

        /// <summary>
        /// Only on the first render does it check for a locally saved student; later renders do
        /// nothing here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var user = await studentClient.GetLocalAsync();
                // With no saved student the login form simply stays on screen.
                if(user is not null)
                {
                    await GetForm(user);
                    // Save the student's information as the global state.
                    State.Student = user;
                    Navigate();
                }
            }
        }

        /// <summary>
        /// Client-side navigation to the root page: no full reload, and the login page stays in the
        /// browser history because the entry is not replaced.
        /// </summary>
        private void Navigate() => nav.NavigateTo("/", false, false);
    }
}
