/*
 * Runs the first step of an enrollment application form. It loads the application and parent from
 * the shared State and lets the user attach a photo. On Next it checks the phone, the email and
 * the required fields, writes the result back to State and goes to /apply/2.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using KadSchooling.Models;
using KadSchooling.PostDtos;

namespace StudentApp.Components.Pages.Applications
{
    public partial class Stage1
    {
        [Parameter]
        public RenderFragment Content { get; set; }
        [Inject] KadSchooling.Dtos.State State { get; set; }
        [Inject] NavigationManager nav { get; set; }
        EnrollmentApplicationPost application = new EnrollmentApplicationPost();
        protected override void OnParametersSet()
        {
            // This runs on every parameter set, so it replaces the form's current object with
            // whatever State holds.
            application = State.Application;
            application.Parent = State.Parent;
        }
        async void GetPhoto(InputFileChangeEventArgs e)
        {
            var file = e.File;
            // Files up to Validation.MaxFileSize, above the default 500 KB cap, are read fully into
            // memory; a larger one is not read.
            if (file.Size > Validation.MaxFileSize) { msg = Validation.FileTooLarge; StateHasChanged(); return; }
            using var stream = file.OpenReadStream(Validation.MaxFileSize);
            var bytes = new byte[stream.Length];
            await stream.ReadExactlyAsync(bytes);
            // An empty file leaves any earlier photo and file name in place.
            if(bytes.Any())
            {
                application.Photo = bytes;
                application.PicName = file.Name;

            }
            StateHasChanged();
        }
        private bool IsValid()
        {
            // Only null counts as missing, so an empty string passes.
            return application.FirstName == null || application.Surname == null
                || application.NatId == null || application.Address == null ? false : true;
        }
        string msg;
        private void NavigateNext()
        {
            msg = string.Empty;
            // The first failed check sets msg and stops navigation, so only one error shows at a
            // time.
            if (Validation.IsPhone(application.Phone))
            {
                if (Validation.IsEmail(application.Email))
                {
                    if (IsValid())
                    {
                        // State is updated only after all three checks pass.
                        State.Application = application;
                        State.Parent = application.Parent;
                        nav.NavigateTo("/apply/2");
                    }
                    else msg = "Make sure that all fields with asterisks (*) have been filled.";
                }
                else msg = "The email address provided is invalid.";
            }
            else msg = "The phone number provided is invalid. A phone number should start with a country code, e.g. +263";
        }
    }
}
