/*
 * First application stage: it loads the account, the stored parent and the stored application from
 * the shared state, and offers a restart when either is missing. If no application exists, it
 * creates and saves an empty one. The form links the parent to the application. On submit, the
 * application is upserted keyed by the account id, stored back in state, and the user is sent to
 * stage two.
 */
using AlrivelComponents;
using KadSchooling.Dtos;
using KadSchooling.Dtos.Applications;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace StudentApp.Components.Pages.Applications.Stages;

public partial class Stage1
{
    [Inject]
    protected AlrivelState State { get; set; }

    [Inject]
    protected ClientStudent ClientStudent { get; set; }

    [Inject]
    protected ClientApplication ClientApplication { get; set; }

    [Inject]
    protected NavigationManager Navigations { get; set; }

    protected List<CountryDto> Countries { get; set; }

    protected List<RegionDto> Regions { get; set; }

    protected List<DistrictDto> Districts { get; set; }

    protected AccountDto Account { get; set; }

    protected ParentDto Parent { get; set; }

    protected ApplicationDto Dto { get; set; }

    protected ClassDto Class { get; set; }

    protected List < string > ReligionList { get; set; }

    protected async override Task OnInitializedAsync()
    {
        Account = await State.GetAccount();
        Parent = await State.GetState<ParentDto>();
        Dto = await State.GetState<ApplicationDto>();

        // A missing parent or application triggers the prompt. Accepting clears the stored
        // application, student and class; declining returns to the home page and skips the rest of
        // the load.
        if (Parent == null || Dto == null )
        {
            bool accept = await State.ShowInput("Start Afresh", "Looks like you already have part of your application filled. Starting again removes all the inputs in this device only. Restart your application?"); ;

            if (accept)
            {
                ClearState();
            }
            else
            {
                Navigations.NavigateTo("/");
                return;
            }
        }

        // The new application is stored locally and saved remotely at once, so the later stages
        // can read it from state.
        if(Dto == null)
        {
            Dto = new() { AccountId = Account.Id };
            State.SetState(Dto);
            await ClientApplication.Upsert(new() { [Account.Id] = Dto });
        }

        // This notice does not stop the page from loading; the details go into a new parent.
        if(Parent == null)
        {
            await State.ShowInput("Attention", "You do not have parent information submitted yet. Please fill in the details before proceeding.");
            Parent = new();
        }

        // The spread copies the state's country and region lists into new lists, so the page works
        // on its own copies.
        Countries = [.. State.Countries];

        Regions = [.. State.Regions];

        ReligionList = [
            "Islamic", "Christian", "Hindu", "Buddhist", "No Religion", "Other"
        ];
    }

    private void ClearState()
    {
        State.ClearState<ApplicationDto>();
        State.ClearState<StudentDto>();
        State.ClearState<ClassDto>();
    }

    /// <summary>
    /// Parent is never null once the page has loaded. This also runs on an invalid submit, so the
    /// link is in place while the form is corrected.
    /// </summary>
    protected async Task SetParent()
    {
        Dto.ParentId = Parent.Id;
    }

    protected async Task HandleInvalidSubmit()
    {
        await Task.Delay(500);
        await SetParent();
    }

    /// <summary>
    /// The parent id is linked before the upsert, so the saved application and the one stored in
    /// state both carry it.
    /// </summary>
    protected async Task Submit()
    {
        State.ClearAccordionState();
        State.ClearFormState();

        await SetParent();
        await ClientApplication.Upsert(new() { [Account.Id] = Dto });
        State.SetState(Dto);

        AlrivelState.CurrentDto = DtoType.Parent;

        Navigations.NavigateTo("/applications/stage2");

    }
}
