/*
 * Second step of an enrollment application at /apply/2. It loads the in-progress application and
 * its parent from the injected State, offers entry years within a small range, and stores uploaded
 * results and transfer-letter files on the application. Each upload handler checks the size, reads
 * the whole file into a byte array and keeps its file name. Both navigation methods write the
 * application and parent back to State before leaving, and forward navigation first requires
 * IsValid.
 */
namespace StudentApp.Components.Pages.Applications;

using KadSchooling.Dtos;
using KadSchooling.PostDtos;
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using StudentApp.Components.Layout;

[Route("/apply/2")]
[Layout(typeof(LogInLayout))]
public partial class Stage2 : ComponentBase
{
    private EnrollmentApplicationPost application = new();
    /// <summary>
    /// min and max bound the year choice, from the current year to two years later: a current year
    /// Y gives Y to Y+2.
    /// </summary>
    private int min;
    private int max;
    [Inject]
    private NavigationManager nav { get; set; } = default!;
    [Inject]
    private State State { get; set; } = default!;
    private string msg = default!;

    protected override void OnParametersSet()
    {
        min = DateTime.Today.Year;
        max = min + 2;
        // Taking the application from State brings in values entered at earlier stages, and the
        // parent is re-attached from State.
        this.application = State.Application;
        this.application.Parent = State.Parent;
    }

    private async void GetResults(InputFileChangeEventArgs e)
    {
        IBrowserFile file = e.File;
        // Validation.MaxFileSize as the read limit keeps the default size cap from rejecting
        // uploads up to that size; a larger one is not read.
        if (file.Size > Validation.MaxFileSize) { msg = Validation.FileTooLarge; StateHasChanged(); return; }
        Stream stream = file.OpenReadStream(Validation.MaxFileSize);

        try
        {
            // read file bytes and store name//
            byte[] bytes = new byte[stream.Length];
            int read = 0;
            // ReadAsync may return fewer bytes than requested, so the loop repeats until the
            // buffer is full or a zero count signals the end of the stream.
            while (read < bytes.Length)
            {
                int count = await stream.ReadAsync(bytes.AsMemory(read));
                if (count == 0)
                    break;
                read += count;
            }

            // An empty file leaves any earlier upload and its name in place.
            if (bytes.Any())
            {
                this.application.Results = bytes;
                this.application.ResultsName = file.Name;
            }
            // The component re-renders so the new file name or an error message appears.
            StateHasChanged();
        }
        finally
        {
            stream.Dispose();
        }
    }
    private async void GetTransfer(InputFileChangeEventArgs e)
    {
        IBrowserFile file = e.File;
        // Uses the same size limit and message as the results upload.
        if (file.Size > Validation.MaxFileSize) { msg = Validation.FileTooLarge; StateHasChanged(); return; }
        Stream stream = file.OpenReadStream(Validation.MaxFileSize);

        try
        {
            // read file bytes and store name//
            byte[] bytes = new byte[stream.Length];
            int read = 0;
            while (read < bytes.Length)
            {
                int count = await stream.ReadAsync(bytes.AsMemory(read));
                if (count == 0)
                    break;
                read += count;
            }

            if (bytes.Any())
            {
                this.application.TransferLetter = bytes;
                this.application.LetterName = file.Name;
            }
            StateHasChanged();
        }
        finally
        {
            stream.Dispose();
        }
    }

    /// <summary>
    /// Form, Term and Year must be positive, and PresentSchool and Results must be set, while the
    /// transfer letter is optional.
    /// </summary>
    bool IsValid()
    {
        return application.Form > 0 &&
                application.Term > 0 &&
                application.Year > 0 &&
                application.PresentSchool != null &&
                application.Results != null;
    }

    void NavigateNext()
    {
        // Clearing the message first removes an old error once the fields pass.
        msg = string.Empty;
        if (IsValid())
        {
            // The application is saved to State before navigating so stage 3 sees these values.
            this.State.Application = application;
            this.State.Parent = application.Parent;
            nav.NavigateTo("/apply/3");
        }
        else
            msg = "Make sure that all fields with asterisks (*) have been filled.";
    }
    void NavigateBack()
    {
        // Going back saves without validation, so partly filled fields are kept on return to
        // /apply.
        this.State.Application = application;
        this.State.Parent = application.Parent;
        nav.NavigateTo("/apply");
    }
}
