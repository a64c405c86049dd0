/*
 * Second stage, which collects the student's details. It loads the account, stored student and
 * application, offers a restart when either is missing, and otherwise falls back to new objects.
 * Choosing a region loads that region's districts through the shared state, and the bursary choice
 * sets the yearly fee from the settings. Submit copies the selected region and district into the
 * student, links the student to the application and moves on to stage three.
 */
using AlrivelComponents;
using KadSchooling.Dtos;
using KadSchooling.Dtos.Applications;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace StudentApp.Components.Pages.Applications.Stages;

public partial class Stage2
{
    [Inject]
    protected ClientAccount ClientAccount { get; set; }

    [Inject]
    protected ClientStudent ClientStudent { get; set; }

    [Inject]
    protected ClientApplication ClientApplication { get; set; }

    [Inject]
    protected AlrivelState State { get; set; }

    [Inject]
    protected NavigationManager Navigations { get; set; }

    protected List<RegionDto> Regions { get; set; }

    protected List<DistrictDto> Districts { get; set; }

    protected AccountDto Account { get; set; }

    protected StudentDto Student { get; set; }

    protected ApplicationDto Dto { get; set; }

    protected ClassDto Class { get; set; }


    protected async override Task OnInitializedAsync()
    {
        Account = await State.GetAccount();
        Student = await State.GetState<StudentDto>();
        Dto = await State.GetState<ApplicationDto>();

        // Unlike stage one, accepting the restart here also clears the stored parent, and
        // declining sends the user back to stage one.
        if (Student == null || Dto == null)
        {
            bool accept = await State.ShowInput("Start Afresh", "Looks like you already have part of your application filled. Starting again removes all the inputs in this device only. Restart your application?"); ;

            if (accept)
            {
                ClearState();
            }
            else
            {
                Navigations.NavigateTo("/applications/stage1");
                return;
            }
        }

        // Re-read because ClearState above may have removed the stored application; then, as on
        // a restart, a new application and student are filled in.
        Dto = await State.GetState<ApplicationDto>() ?? new() { AccountId = Account.Id };
        Student ??= new();
        Regions = [.. State.Regions];
    }

    private void ClearState()
    {
        State.ClearState<ApplicationDto>();
        State.ClearState<StudentDto>();
        State.ClearState<ClassDto>();
        State.ClearState<ParentDto>();
    }

    protected async Task SetBursaryOptions()
    {
        // Each application fetched for the account is written into state, and then the fee follows
        // IsBursary. For example, a bursary application takes BursaryFeeY12 and any other
        // application takes SchoolFeeY12.
        var response = await ClientApplication.Get<Dictionary<int, ApplicationDto>>(Account.Id);

        foreach (var application in response)
            State.SetState(application.Value);

        if (Dto.IsBursary)
        {
            Dto.YearlyFee = State.Settings.BursaryFeeY12 ;
        }
        else
        {
            Dto.YearlyFee = State.Settings.SchoolFeeY12;
        }

        State.SetState(Dto);
    }

    protected async void SelectRegion(ChangeEventArgs e)
    {
        // The select's value is parsed as a region id and is expected to match an entry in
        // Regions. The district list is then rebuilt from the state once the selection is made.
        int id = int.Parse(e.Value.ToString());
        var response = Regions.FirstOrDefault(region => region.Id == id);
        State.SetSelectedRegion(response.Id);
        Districts = [.. State.Districts];
    }

    protected async Task HandleInvalidSubmit()
    {
        await Task.Delay(500);
    }

    protected async Task Submit()
    {
        State.ClearAccordionState();
        State.ClearFormState();

        Student.RegionId = State.SelectedRegion;
        Student.DistrictId = State.SelectedDistrict;
        Dto.StudentId = Student.Id;

        AlrivelState.CurrentDto = DtoType.Student;
        Navigations.NavigateTo("/applications/stage3");

    }

}
