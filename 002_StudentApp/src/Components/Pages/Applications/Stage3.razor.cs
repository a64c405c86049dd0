/*
 * Renders the last stage of an enrollment application, collecting parent or guardian details and
 * posting the whole application through the injected client. The render tree is built by hand:
 * BuildRenderTree opens an EditForm bound to the parent model, and BuildForm fills it using
 * OpenRow, AddTextField and AddSelectField. OnParametersSet loads the application and parent from
 * the shared State object before rendering, and NavigateBack writes them back when the user
 * returns to stage 2. Submit attaches the parent to the application, shows a spinner during the
 * awaited call, and then renders a success or error alert.
 */
namespace StudentApp.Components.Pages.Applications
{
    using System;
    using System.Linq.Expressions;
    using KadSchooling.Dtos;
    using KadSchooling.PostDtos;
    using KadSchooling.Models.Enums;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using StudentApp.Components.Layout;
    using KadSchooling.Models;

    [Layout(typeof(LogInLayout))]
    [Route("/apply/3")]
    public class Stage3 : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element and embedded in each markup string, so
        /// the component's scoped styles match the hand-built elements.
        /// </summary>
        private const string Scope = "b-7f8arximc3";

        [Inject] private MercuryClient.Data.ClientApplication applicationClient { get; set; } = default!;
        [Inject] private State State { get; set; } = default!;
        [Inject] private NavigationManager nav { get; set; } = default!;
        /// <summary>
        /// These starting instances are replaced in OnParametersSet by the objects held in State,
        /// which runs before the first render.
        /// </summary>
        private EnrollmentApplicationPost application = new();
        private ParentPost parent = new();
        /// <summary>
        /// While true, the submit button is swapped for the inline Busy spinner, so a second submit
        /// can't be clicked mid-request.
        /// </summary>
        private bool busy;
        private string? msg;
        /// <summary>
        /// Bootstrap alert suffix joined into the class, e.g. "danger" gives "alert alert-danger
        /// text-center".
        /// </summary>
        private string? css;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, $"<h3 {Scope}>Application for Enrollment</h3>\r\n<hr {Scope}>\r\n");
            builder.OpenComponent<EditForm>(1);
            builder.AddComponentParameter(2, "Enhance", true);
            builder.AddComponentParameter(3, "FormName", "form");
            // Only the parent object is the form model, so validation and OnValidSubmit cover just
            // the parent fields, not the rest of the application.
            builder.AddComponentParameter(4, "Model", parent);
            builder.AddComponentParameter(5, "class", "container");
            builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
            // The EditContext argument is ignored; every render of the form's content runs
            // BuildForm.
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "top-row");
            builder.AddAttribute(10, Scope);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "previous");
            builder.AddAttribute(13, Scope);
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "class", "btn btn-lg btn-outline-secondary");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateBack));
            builder.AddAttribute(18, Scope);
            builder.AddMarkupContent(19, $"<span class=\"oi oi-media-skip-backward\" {Scope}></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n        ");
            // The progress value is fixed at 3 of 3 because this page is always the final stage.
            builder.AddMarkupContent(21,
                $"<div class=\"centre-stage\" {Scope}><progress class=\"progress-bar\" value=\"3\" max=\"3\" {Scope}>Stage 3 of 3</progress>\r\n            <div {Scope}>\r\n                " +
                $"Stage <span class=\"number\" {Scope}>3</span> of <span class=\"number\" {Scope}>3</span></div></div>\r\n        ");
            // The forward button is rendered disabled because no stage follows this one.
            builder.AddMarkupContent(22,
                $"<div class=\"next\" {Scope}><button type=\"button\" class=\"btn btn-lg btn-outline-secondary\" disabled {Scope}><span class=\"oi oi-media-skip-forward\" {Scope}></span></button></div>");
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n    ");
            builder.AddMarkupContent(24, $"<h4 {Scope}>Parent/Guardian Info</h4>\r\n    ");

            // OpenRow leaves its div open; the CloseElement after the row's fields closes it, so
            // each OpenRow call needs exactly one matching close.
            OpenRow(builder, 25);
            // The value, setter and expression all point at the same parent property: the setter
            // writes edits back, and the expression names the field for validation.
            AddTextField(builder, 30, "pfirstName", "First Name*", parent.FirstName, v => parent.FirstName = v, () => parent.FirstName);
            builder.AddMarkupContent(31, "\r\n        ");
            AddTextField(builder, 32, "psurname", "Surname*", parent.Surname, v => parent.Surname = v, () => parent.Surname);
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n    ");

            OpenRow(builder, 40);
            AddSelectField(builder, 45, "Select sex", "Sex*", parent.Sex, v => parent.Sex = v, () => parent.Sex);
            builder.AddMarkupContent(46, "\r\n        ");
            AddSelectField(builder, 47, "Select type", "Type*", parent.Type, v => parent.Type = v, () => parent.Type);
            builder.CloseElement();
            builder.AddMarkupContent(48, "\r\n    ");

            OpenRow(builder, 50);
            AddTextField(builder, 55, "paddress", "Address*", parent.Address, v => parent.Address = v, () => parent.Address);
            builder.AddMarkupContent(56, "\r\n        ");
            AddTextField(builder, 57, "occupation", "Occupation*", parent.Occupation, v => parent.Occupation = v, () => parent.Occupation);
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n    ");

            OpenRow(builder, 60);
            AddTextField(builder, 65, "pnatId", "National ID*", parent.NatId, v => parent.NatId = v, () => parent.NatId);
            builder.AddMarkupContent(66, "\r\n        ");
            // The last row's second column is built inline rather than through a helper because it
            // holds the submit control and the result alert.
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "col-6");
            builder.AddAttribute(72, Scope);
            if (busy)
            {
                builder.OpenComponent<KadComponents.Components.Busy>(73);
                builder.AddComponentParameter(74, "Inline", true);
                builder.AddComponentParameter(75, "Visible", busy);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(76, $"<input type=\"submit\" class=\"btn btn-primary\" value=\"Submit\" {Scope}>");
            }
            // No alert appears until Submit has set a message, since msg starts null.
            if (!string.IsNullOrEmpty(msg))
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "alert alert-" + css + " text-center");
                builder.AddAttribute(79, Scope);
                builder.OpenElement(80, "p");
                builder.AddAttribute(81, Scope);
                builder.AddContent(82, msg);
                builder.CloseElement();
                builder.CloseElement();
            }
            // The first close ends the column div opened at sequence 70 and the second ends the
            // row opened by OpenRow(builder, 60).
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Uses sequence, sequence+1 and sequence+2, so callers leave gaps: OpenRow(25) takes 25 to
        /// 27, and the fields in that row start at 30.
        /// </summary>
        private static void OpenRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "row g-1");
            builder.AddAttribute(sequence + 2, Scope);
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string label, string? value,
            Action<string> setter, Expression<Func<string>> expression)
        {
            // The region restarts sequence numbers at 0 inside it, so this helper can be called
            // for several fields without their numbers clashing with the caller's or each other's.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddAttribute(2, Scope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-floating");
            builder.AddAttribute(5, Scope);
            builder.OpenComponent<InputText>(6);
            builder.AddComponentParameter(7, "class", "form-control");
            // Passed through as the HTML required attribute, so the browser blocks an empty field
            // before the form is submitted.
            builder.AddComponentParameter(8, "required", true);
            builder.AddComponentParameter(9, "id", id);
            builder.AddComponentParameter(10, "Value", value);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(12, "ValueExpression", expression);
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n                ");
            builder.AddMarkupContent(14, $"<label {Scope}>{label}</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// TEnum is restricted to non-nullable enum types, so the select always binds a real enum
        /// value while the placeholder option offers an empty choice.
        /// </summary>
        private void AddSelectField<TEnum>(RenderTreeBuilder builder, int sequence, string placeholder, string label, TEnum value,
            Action<TEnum> setter, Expression<Func<TEnum>> expression) where TEnum : struct, Enum
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddAttribute(2, Scope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-floating");
            builder.AddAttribute(5, Scope);
            builder.OpenComponent<InputSelect<TEnum>>(6);
            builder.AddComponentParameter(7, "class", "form-select");
            builder.AddComponentParameter(8, "required", true);
            builder.AddComponentParameter(9, "Value", value);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<TEnum>(this, setter));
            builder.AddComponentParameter(11, "ValueExpression", expression);
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(options =>
            {
                // The first option has an empty value and shows the placeholder text, e.g. "Select
                // sex".
                options.AddMarkupContent(0, $"<option value {Scope}>{placeholder}</option>");
                // One option is emitted per enum value in Enum.GetValues order; the same sequence
                // numbers 1 to 4 repeat on each loop pass.
                foreach (var item in Enum.GetValues<TEnum>())
                {
                    options.OpenElement(1, "option");
                    options.AddAttribute(2, "value", item);
                    options.AddAttribute(3, Scope);
                    // The visible text is the enum member's name from ToString.
                    options.AddContent(4, item.ToString());
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n                ");
            builder.AddMarkupContent(14, $"<label {Scope}>{label}</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs only after the EditForm finds the parent model valid. The first StateHasChanged
        /// shows the spinner before the awaited call, and the second shows the alert once busy is
        /// cleared.
        /// </summary>
        private async void Submit()
        {
            busy = true;
            StateHasChanged();
            // The parent is attached here, at submit time, so the posted application carries the
            // details edited on this page.
            application.Parent = parent;
            var add = await applicationClient.AddAsync(application);
            if (add.IsSuccess)
            {
                msg = "Successfully posted the application.";
                css = "success";
            }
            else
            {
                // On failure the message comes from the client's result, so its wording depends on
                // AddAsync.
                msg = add.Message;
                css = "danger";
            }
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Moves to stage 2 as client-side navigation that adds a history entry, then stores the
        /// current application and parent in State so they can be loaded again when the user
        /// returns.
        /// </summary>
        private void NavigateBack()
        {
            nav.NavigateTo("/apply/2", false, false);
            State.Application = application;
            State.Parent = parent;
        }

        /// <summary>
        /// Runs before each render caused by parameters, including the first, so the page always
        /// shows the application and parent currently held in State.
        /// </summary>
        protected override void OnParametersSet()
        {
            application = State.Application;
            parent = State.Parent;
        }
    }
}
