/*
 * Lists the students of one class as a grid of name cards, with the class name in both the heading
 * and the page title. OnParametersSetAsync fetches the class and then its students by the route
 * ID. It copies the students into a list sorted by FullName, and on any exception it resets both
 * fields. The render shows the cards when students is non-null and NoData otherwise.
 */
using KadSchooling.ResultDtos;
using KadSchooling.Dtos;
using KadComponents.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using KadSchooling.Models;
using MercuryClient.Repos;

namespace StudentApp.Components.Pages.StudentClasses
{
    [Route("/class-students/{ID}")]
    public class ClassStudents : ComponentBase
    {
        [Inject]
        private ClientClass classClient { get; set; } = default!;
        [Inject]
        private ClientStudent studentClient { get; set; } = default!;
        /// <summary>
        /// Bound from the {ID} route segment and passed as the class id to both client calls.
        /// </summary>
        [Parameter]
        public string ID { get; set; } = default!;
        /// <summary>
        /// Pre-filled Form and Subject with empty strings give a non-null placeholder before the
        /// first load completes.
        /// </summary>
        private ClassResult klass = new()
        {
            Form = new()
            {
                Description = string.Empty,
            },
            Subject = new()
            {
                Name = string.Empty
            },
        };
        private IEnumerable<StudentDto>? students;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(2, "h3");
                // Null-conditional, because the catch can leave klass as a new object, and a null
                // result from the client would also pass through here.
                content.AddContent(3, klass?.Name);
                content.AddContent(4, " Students");
                content.CloseElement();
                content.AddMarkupContent(5, "\r\n    ");
                content.OpenComponent<PageTitle>(6);
                content.AddAttribute(7, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(8, klass?.Name);
                    title.AddContent(9, " Students");
                }));
                content.CloseComponent();
                // A non-null but empty list still takes this branch and renders an empty grid
                // rather than NoData.
                if (students != null)
                {
                    content.OpenElement(10, "div");
                    content.AddAttribute(11, "class", "container");
                    content.OpenElement(12, "div");
                    content.AddAttribute(13, "class", "row g-2");
                    foreach (StudentDto x in students)
                    {
                        content.OpenElement(14, "div");
                        content.AddAttribute(15, "class", "col-md-2");
                        content.OpenElement(16, "div");
                        content.AddAttribute(17, "class", "card");
                        content.OpenElement(18, "div");
                        content.AddAttribute(19, "class", "card-body text-center");
                        content.AddContent(20, x.FullName);
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenComponent<NoData>(21);
                    content.AddComponentParameter(22, "DetailData", "students");
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Any failure is swallowed and clears klass and students, so a failed load shows the
            // NoData message, not the previous class.
            try
            {
                klass = await classClient.GetClassAsync(ID);
                students = await studentClient.GetStudentsByClassAsync(ID);
                if (students != null)
                {
                    // Copies into a new list, so the sort never touches the collection the client
                    // returned.
                    List<StudentDto> sorted = [.. students];
                    // string.CompareTo is culture-aware, so under an English culture the names
                    // Brown, adams and Cole sort as adams, Brown, Cole.
                    sorted.Sort((x, y) => x.FullName.CompareTo(y.FullName));
                    students = sorted;
                }
            }
            catch { klass = new(); students = null; }
        }
    }
}
