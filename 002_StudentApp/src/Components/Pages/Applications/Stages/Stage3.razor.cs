/*
 * Final stage: it loads the account, the stored application and the parent, fills in the intake id
 * and, when stage two set a fee, the form's defaults and option lists. After each render but the
 * first, it sends the user back to stage one or two when the parent or the fee is missing, and
 * ties every selected visit to the application. Submit marks the application submitted and
 * completed, saves it keyed by the parent id along with the parent, stores both in state, resets
 * the shared selections and opens the status page.
 */
using AlrivelComponents;
using KadSchooling.Dtos;
using KadSchooling.Dtos.Applications;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace StudentApp.Components.Pages.Applications.Stages;

public partial class Stage3
{
    [Inject]
    protected ClientStudent ClientStudent { get; set; }

    [Inject]
    protected ClientClass ClientClass { get; set; }

    [Inject]
    protected ClientApplication ClientApplication { get; set; }

    [Inject]
    protected AlrivelState State { get; set; }

    [Inject]
    protected HttpClient HttpClient { get; set; }

    [Inject]
    protected NavigationManager Navigations { get; set; }

    protected ParentDto Parent { get; set; }

    protected AccountDto Account { get; set; }

    protected ApplicationDto Dto { get; set; }

    protected List<CountryDto> Countries { get; set; }

    protected List<RegionDto> Regions { get; set; }

    protected List<String> DescriptionList { get; set; }

    protected List<String> ModeOfDisabilitiesList { get; set; }

    protected List<String> DisabilityList { get; set; }

    protected List<String> ChronicAilmentList { get; set; }

    protected List<String> SportsList { get; set; }

    protected List<String> LanguageList { get; set; }

    private void LoadListValues()
    {
        // These defaults replace whatever fee and country the application held, and the option
        // lists below feed the form's choices.
        Dto.YearlyFee = 50000;
        Dto.CountryId = 603;
        Countries = [.. State.Countries];

        DescriptionList =
        [
            "Mild - has difficulty, but is able to function without help or special services",
            "Moderate - needs help in many areas",
            "Severe - needs constant help (assistive technology) and extensive services",
            "Cannot be determined yet"
        ];

        ModeOfDisabilitiesList =
        [
            "Physical (orthopedic)", 
            "Mental/cognitive", 
            "Emotional/social", 
            "Sensory", 
            "Speech/Communication", 
            "Developmental/Neurological", 
            "Multiple Disabilities/Combination of impairments"
        ];

        DisabilityList =
        [
            "Visually Impaired -totally blind",
            "Visually Impaired -Low vision/impaired",
            "Hearing Impaired - totally deaf",
            "Hearing Impaired - poor hearing",
            "Mentally Sub normal",
            "Mentally Handicapped",
            "Autistic",
            "Albino",
            "Physically Disabled -use of limbs",
            "Physically Disabled -use of special supporting devices/appliances",
            "Other-specify"
        ];

        ChronicAilmentList =
        [
            "Yes",
            "No"
        ];

        SportsList =
        [
            "Yes",
            "No"
        ];

        LanguageList =
        [
            "English",
            "Swahili",
            "French"
        ];
    }

    protected async override Task OnInitializedAsync()
    {
        Account = await State.GetAccount();
        Dto = await State.GetState<ApplicationDto>();
        Parent = await State.GetState<ParentDto>();
        // Without a stored application, or a fee from stage two, the defaults are not written, so
        // the redirect to stage two below still fires.
        if (Dto == null)
            return;
        // Each load asks for the current intake and writes its id into the application.
        Dto.IntakeId = (await ClientClass.FindIntake()).Id;
        if (Dto.YearlyFee != 0)
            LoadListValues();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Because the first render is skipped, the redirects and the visit linking run only on
        // later renders.
        if(firstRender)
            return;

        if(Parent == null)
            Navigations.NavigateTo("/applications/stage1");

        if(Dto == null || Dto.YearlyFee == 0)
            Navigations.NavigateTo("/applications/stage2");

        await Set();
    }

    protected async Task Set()
    {
        // SelectedVisits is set to an empty list when it is null, so the loop always has a list to
        // walk. Each visit then gets the application's id, which happens again on every later
        // render and on submit.
        if (State.SelectedVisits == null)
        {
            State.SelectedVisits = [];
        }

        foreach (var selectedVisit in State.SelectedVisits)
        {
            selectedVisit.ApplicationId = Dto.Id;
        }
    }


    protected async Task SelectCountry()
    {
        // The chosen country becomes the shared selection, and the region list is rebuilt from the
        // state after it.
        State.SelectedCountry = Dto.CountryId;
        Regions = [.. State.Regions];
    }

    protected async Task HandleInvalidSubmit()
    {
        await Task.Delay(500);
        await Set();
    }

    protected async Task Submit()
    {
        // Visits are linked first, so they carry the application id before the status change and
        // the saves.
        await Set();

        Dto.Status = ((int)ApplicationStatus.Submitted);
        Dto.Completed = true;

        await ClientApplication.Upsert(new() { [Parent.Id] = Dto });
        State.SetState(Dto);

        await ClientStudent.Upsert([Parent]);
        State.SetState(Parent);

        State.ClearAccordionState();
        State.ClearFormState();
        // Clearing the country and the visits means a new application starts without these
        // selections.
        State.SelectedCountry = 0;
        State.SelectedVisits = null;

        Navigations.NavigateTo("status");
    }
}
