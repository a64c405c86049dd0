/*
 * Shows one student's report card for one exam, and can request a PDF of it. Whenever parameters
 * are set, the page loads the account balance into shared State, then the student's exams, then
 * the report card through GetEntries. GetEntries needs the exams list and balance to be loaded
 * first, because it uses both to decide whether the card is fetched. The busy flag brackets each
 * fetch, with StateHasChanged called before and after.
 */
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using System.Globalization;

namespace StudentApp.Components.Pages
{
    public partial class StudentReport
    {
        [Parameter] public long ExamId { get; set; }
        [Parameter] public string StudentId { get; set; } = string.Empty;
        [Inject] private State State { get; set; }
        [Inject] private ClientAccount accountClient { get; set; }
        [Inject] private ClientExam examClient { get; set; }
        [Inject] private ClientReport reportClient { get; set; }

        /// <summary>
        /// Stays null until a card is fetched, and GetPdf does nothing while it is null.
        /// </summary>
        private ReportCard? reportCard;
        private byte[] pdf = null;
        private bool busy;
        /// <summary>
        /// Stays 0 when there is no account or the balance request fails, and then results are
        /// never withheld.
        /// </summary>
        private double bal;
        private bool isRed = false;
        private Exam exam = new Exam();
        private IEnumerable<Exam> exams;
        private bool showProfile = false;
        private string teacherId = string.Empty;

        protected override async Task OnParametersSetAsync()
        {
            // A student with no account has no balance to ask for. As on the dashboard: a failed
            // request gives no result, and a non-numeric payload is not taken.
            var result = State.Student?.AccountNumber is { } account ? await accountClient.GetBalanceAsync(account) : null;
            if (result?.IsSuccess == true && result.Model is not null
                && double.TryParse(result.Model.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var balance))
            {
                // The ??= keeps a balance already in State, so if State holds 50 and the request
                // returns 20, bal becomes 50.
                State.Balance ??= balance;
                this.bal = State.Balance ?? 0;
            }

            // This must run before GetEntries, which looks up ExamId in this list.
            exams = await examClient.GetExamsAsync(this.StudentId);
            await GetEntries();
        }

        private async Task GetEntries()
        {
            if (ExamId > 0 && !string.IsNullOrEmpty(StudentId))
            {
                busy = true;
                StateHasChanged();
                this.exam = exams?.Where(x => x.Id == this.ExamId).FirstOrDefault() 
                        ?? new Exam();

                // With SuppressResults set and bal 12.5, isRed is true and no card is requested;
                // with bal 0 the card is fetched.
                this.isRed = this.exam.SuppressResults && this.bal > 0;

                if(!this.isRed) {
                    this.reportCard = await this.reportClient.GetReportCardAsync(
                                                this.StudentId,
                                                this.ExamId);
                }

                busy = false;
                StateHasChanged();
            }
        }

        private async Task GetPdf()
        {
            if (reportCard is not null)
            {
                busy = true;
                StateHasChanged();
                // These three fields on the held card are overwritten with the student Id before
                // it is sent for rendering, so the page's copy keeps the Id in them afterwards.
                reportCard.Student.Password = reportCard.Student.Id;
                reportCard.Student.Phone = reportCard.Student.Id;
                reportCard.Student.NatId = reportCard.Student.Id;

                this.pdf = await reportClient.GetPdfAsync(reportCard);
                busy = false;
                StateHasChanged();
            }
        }

        private void ShowTeacherProfile(string teacherId)
        {
            this.teacherId = teacherId;
            this.showProfile = true;
            StateHasChanged();
        }
    }
}
