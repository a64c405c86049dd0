/*
 * Shows the signed-in student's classes, sorted by name, as cards. Each card carries the subject,
 * a teacher button, and links to that class's marks page and students page. OnParametersSetAsync
 * loads the classes for State.Id through GetEntries and writes any exception to the console.
 * Clicking a teacher stores that teacher's id and sets showProfile. The ProfileViewer rendered
 * after the Authenticate block receives both values, and nothing in this class sets showProfile
 * back to false.
 */
using KadSchooling.Dtos;
using KadSchooling.ResultDtos;
using KadComponents.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace StudentApp.Components.Pages.StudentClasses
{
    [Route("/classes")]
    public class StudentClasses : ComponentBase
    {
        [Inject]
        private State State { get; set; } = default!;
        [Inject]
        private ClientClass classClient { get; set; } = default!;
        /// <summary>
        /// Null until loaded, and it stays null if loading throws, which makes the page render
        /// NoData.
        /// </summary>
        private IEnumerable<ClassResult>? classes;
        /// <summary>
        /// Fed to ProfileViewer as View; it is only ever set to true here.
        /// </summary>
        private bool showProfile;
        /// <summary>
        /// Fed to ProfileViewer as TeacherId; it starts empty until a teacher button is clicked.
        /// </summary>
        private string teacherId = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<PageTitle>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "My Classes")));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n    ");
                content.AddMarkupContent(6, "<h3>My Classes</h3>\r\n    <hr>\r\n    ");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "row class-background");
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "col-md-12");
                // NoData covers both a null result and an empty one.
                if (classes != null && classes.Any())
                {
                    content.OpenElement(11, "div");
                    content.AddAttribute(12, "class", "container rounded-1 p-2");
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "row g-2");
                    foreach (ClassResult itm in classes)
                    {
                        content.OpenElement(15, "div");
                        content.AddAttribute(16, "class", "col-md-2 col-6 g-1");
                        content.OpenElement(17, "div");
                        content.AddAttribute(18, "class", "card text-center");
                        content.OpenElement(19, "div");
                        content.AddAttribute(20, "class", "card-header");
                        content.OpenElement(21, "div");
                        content.AddAttribute(22, "class", "card-title");
                        content.AddContent(23, itm.Subject.Name);
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(24, "\r\n                                    ");
                        content.OpenElement(25, "div");
                        content.AddAttribute(26, "class", "card-body text-xxs-center");
                        content.OpenElement(27, "div");
                        content.AddMarkupContent(28, "<span class=\"text-secondary\">Taught By:</span><br>\r\n                                            ");
                        content.OpenElement(29, "button");
                        content.AddAttribute(30, "type", "button");
                        content.AddAttribute(31, "class", "text-decoration-none btn btn-link");
                        // Each iteration captures its own itm, so every button passes the id of
                        // the teacher on its own card.
                        content.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowTeacherProfile(itm.Teacher.Id)));
                        content.AddContent(33, itm.Teacher.Name);
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(34, "\r\n                                         ");
                        content.OpenElement(35, "a");
                        // Builds the route matched by the marks page's {class} parameter, passing
                        // the class id.
                        content.AddAttribute(36, "href", "/work/student-marks/" + itm.Id);
                        content.AddAttribute(37, "class", "text-decoration-none");
                        content.AddMarkupContent(38, "<span class=\"oi oi-circle-check\"></span> Work Marks\r\n                                         ");
                        content.CloseElement();
                        content.AddMarkupContent(39, "\r\n                                        <br>\r\n                                         ");
                        content.OpenElement(40, "a");
                        // Builds the route matched by the class-students page's {ID} parameter.
                        content.AddAttribute(41, "href", "/class-students/" + itm.Id);
                        content.AddAttribute(42, "class", "text-decoration-none");
                        content.AddMarkupContent(43, "<span class=\"oi oi-people\"></span> Class Students   \r\n                                         ");
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenComponent<NoData>(44);
                    content.AddComponentParameter(45, "DetailData", "classes");
                    content.CloseComponent();
                }
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(46, "\r\n");
            // Sits outside Authenticate at the top level, so its parameters are set on every
            // render of this page.
            builder.OpenComponent<ProfileViewer>(47);
            builder.AddComponentParameter(48, "TeacherId", teacherId);
            builder.AddComponentParameter(49, "View", showProfile);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Any failure is logged by message only, and classes keeps whatever value it held
            // before the call.
            try
            {
                await GetEntries();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private async Task GetEntries()
        {
            // Overwrites classes even when the result is null, so a null response shows NoData.
            classes = await classClient.GetClassesByStudentAsync(State.Id);
            if (classes != null)
            {
                // OrderBy is lazy, so the sort runs each time classes is enumerated, which happens
                // in both the Any check and the foreach.
                classes = classes.OrderBy(x => x.Name);
            }
        }

        /// <summary>
        /// The parameter shadows the field, hence the this qualifier. Updating both fields and
        /// re-rendering passes the new TeacherId, with View set to true, to ProfileViewer.
        /// </summary>
        private void ShowTeacherProfile(string teacherId)
        {
            this.teacherId = teacherId;
            showProfile = true;
            StateHasChanged();

        }
    }
}
