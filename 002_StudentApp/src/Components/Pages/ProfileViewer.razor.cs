/*
 * Shows a teacher's profiles in a pop-up whose visibility follows the View parameter. Each time
 * parameters are set while View is true, the profiles for TeacherId are fetched, and a busy
 * indicator takes the place of the content until the fetch ends. The result is wrapped in one
 * profile DTO that two ProfileHolder components share, one for academic and one for sport
 * occupations.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.Models.Enums;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace StudentApp.Components.Pages;

public partial class ProfileViewer : ComponentBase
{
    private TeacherProfileDto? teacherProfileDto;
    private bool loading;
    private TeacherDto? localTeacher;

    [Parameter]
    public bool View { get; set; }
    
    [Parameter]
    public string? TeacherId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PopContainer>(0);
        builder.AddComponentParameter(1, "Title", "Teacher Profile");
        builder.AddComponentParameter(2, "Visible", View);
        // Only this component's View changes when the pop-up reports a new visibility; no callback
        // is raised toward the parent.
        builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { View = value; }));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "h3");
            // The heading stays empty until a fetch finds a profile whose teacher matches
            // TeacherId.
            content.AddContent(6, localTeacher?.Name);
            content.CloseElement();
            content.AddMarkupContent(7, "<hr>");

            if (loading)
            {
                content.OpenComponent<Busy>(8);
                content.AddComponentParameter(9, "Inline", true);
                content.AddComponentParameter(10, "Text", "Getting profiles...");
                content.AddComponentParameter(11, "Visible", loading);
                content.CloseComponent();
            }
            else if (teacherProfileDto != null)
            {
                // Both holders get the same DTO and differ only in the Type passed.
                content.OpenComponent<ProfileHolder>(12);
                content.AddComponentParameter(13, "Profile", teacherProfileDto);
                content.AddComponentParameter(14, "Type", OccupationType.Academic);
                content.CloseComponent();
                content.OpenComponent<ProfileHolder>(16);
                content.AddComponentParameter(17, "Profile", teacherProfileDto);
                content.AddComponentParameter(18, "Type", OccupationType.Sport);
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Refetches on every parameter pass while visible, so a parent re-render with View true
        // requests the profiles again.
        if (View)
            await GetProfiles();
    }

    private async Task GetProfiles()
    {
        loading = true;
        // Render first so the busy indicator shows during the await.
        StateHasChanged();

        var result = await profileClient.GetProfilesAsync(TeacherId);
        // Keeps only profiles whose teacher id equals TeacherId, tolerating null items and
        // teachers; a null reply leaves profiles null.
        var profiles = result?.Where(y => y?.Teacher?.Id == TeacherId).ToList();
        var teacher = profiles?.Select(x => x.Teacher).FirstOrDefault();

        localTeacher = teacher;
        // With no match the teacher falls back to an empty TeacherDto, so the holders still render
        // while the heading stays blank.
        teacherProfileDto = new TeacherProfileDto
        {
            Teacher = teacher ?? new TeacherDto(),
            Profiles = profiles
        };

        loading = false;
        StateHasChanged();
    }
    
    [Inject] ClientStudent studentClient { get; set; }
    [Inject] ClientProfile profileClient { get; set; }
} 
