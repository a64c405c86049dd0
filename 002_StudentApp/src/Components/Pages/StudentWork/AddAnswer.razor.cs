/*
 * Shows one assignment, chosen by the route ID, beside either an upload form for the student's
 * answer or the answer already stored, which can be deleted after confirmation.
 * OnParametersSetAsync loads the assignment and then calls GetAnswer. The value GetAnswer leaves
 * in addedAnswer decides which of the two panels BuildRenderTree draws. GetFile fills the shared
 * form with the chosen file's bytes and name, and Post adds the class, student and assignment ids,
 * sends it, then reloads the answer. Delete opens the InteractionBox, waits until the box hides
 * itself, and removes the answer only on a Yes.
 */
using KadComponents.Components;
using KadSchooling;
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using MercuryClient.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace StudentApp.Components.Pages.StudentWork;

[Route("/assignments/answer/{id:long}")]
public class AddAnswer : ComponentBase
{
	[Inject]
	private State State { get; set; } = null!;
	[Inject]
	ClientAssignment assignmentClient { get; set; } = null!;
	[Inject]
	ClientAnswer answerClient { get; set; } = null!;
	[Inject]
	ClientClass classClient { get; set; } = null!;

	[Parameter]
	public long ID { get; set; }

	/// <summary>
	/// The form is built in two steps: GetFile sets Data and FileName when a file is picked, and
	/// Post adds ClassId, StudentId and AssignmentId just before the upload.
	/// </summary>
	AnswerPost form = new();
	Assignment? assignment;
	bool overdue;
	string msg = string.Empty;
    string cssClass = string.Empty;
	/// <summary>
	/// Colour class for the assignment card, set from overdue in OnParametersSetAsync; it keeps its
	/// last value when the assignment comes back null.
	/// </summary>
	string css = string.Empty;
	/// <summary>
	/// Null means no stored answer, which selects the upload form; otherwise the answer card with
	/// its delete button is drawn.
	/// </summary>
	AnswerPost? addedAnswer;
    /// <summary>
    /// Two-way bound to the InteractionBox together with visible: Delete sets both to open the
    /// dialog, and the box's change callbacks write back the user's choice and its closing.
    /// </summary>
    InteractionBox.ResponseType responseType = InteractionBox.ResponseType.No;
    bool visible;

	/// <summary>
	/// Sequence numbers are fixed literals rising in source order so Blazor's diff can match frames
	/// between renders; keep them constant and in order when adding markup.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Authenticate>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
		{
			page.AddMarkupContent(2, "<h3>Add Assignment Answer</h3>\r\n    <hr>\r\n    ");
			page.OpenElement(3, "div");
			page.AddAttribute(4, "class", "row");

			page.OpenElement(5, "div");
			page.AddAttribute(6, "class", "col-md-6 g-1");
			page.AddMarkupContent(7, "<h4>The Assignment</h4>\r\n        ");
			page.OpenElement(8, "div");
			page.AddAttribute(9, "class", "card col-4 text-center thumb-item");
			// With no assignment loaded, the card div is left empty instead of reading fields of a
			// null assignment.
			if (assignment != null)
			{
				page.OpenElement(10, "div");
				page.AddAttribute(11, "class", "card-body " + css);
				page.OpenComponent<Thumb>(12);
				page.AddComponentParameter(13, "FileType", assignment.Type);
				page.CloseComponent();
				page.AddMarkupContent(14, "\r\n                    ");
				page.OpenElement(15, "div");
				page.AddAttribute(16, "class");
				page.AddContent(17, assignment.Name);
				page.CloseElement();
				page.AddMarkupContent(18, "\r\n                    ");
				page.OpenElement(19, "div");
				page.AddMarkupContent(20, "\r\n                        Added: ");
				page.OpenElement(21, "span");
				page.AddAttribute(22, "class", "fw-bold");
				page.AddContent(23, assignment.DateAdded.ToString("dd/MM/yyyy HH:mm"));
				page.CloseElement();
				page.CloseElement();
				page.AddMarkupContent(24, "\r\n                    ");
				page.OpenElement(25, "div");
				page.AddMarkupContent(26, "\r\n                        Due: ");
				page.OpenElement(27, "span");
				page.AddAttribute(28, "class", "fw-bold");
				page.AddContent(29, assignment.DueDate.ToString("dd/MM/yyyy HH:mm"));
				page.CloseElement();
				page.CloseElement();
				page.AddMarkupContent(30, "\r\n                    ");
				page.OpenElement(31, "div");
				page.AddMarkupContent(32, "\r\n                        Time Remaining: ");
				page.OpenElement(33, "span");
				page.AddAttribute(34, "class", "fw-bold");
				page.AddContent(35, assignment.TimeRemaining);
				page.CloseElement();
				page.CloseElement();
				page.CloseElement();
			}
			page.CloseElement();
			page.CloseElement();

			if (addedAnswer == null)
			{
				page.OpenComponent<EditForm>(36);
				page.AddComponentParameter(37, "Enhance", true);
				page.AddComponentParameter(38, "FormName", "form");
				page.AddComponentParameter(39, "class", "col-md-6");
				page.AddComponentParameter(40, "Model", form);
				// A valid submit calls Post; the file reaches the model through GetFile on the
				// input's OnChange, not through input binding.
				page.AddComponentParameter(41, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Post));
				page.AddAttribute(42, "ChildContent", (RenderFragment<EditContext>)(context => body =>
				{
					body.AddMarkupContent(43, "<h4>Add Answer</h4>\r\n            ");
					body.OpenElement(44, "div");
					body.AddAttribute(45, "class", "form-floating m-2");
					body.OpenComponent<InputFile>(46);
					body.AddComponentParameter(47, "type", "text");
					body.AddComponentParameter(48, "id", "file");
					body.AddComponentParameter(49, "class", "form-control");
					body.AddComponentParameter(50, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, GetFile));
					body.AddComponentParameter(51, "placeholder", "Select a file");
					body.AddComponentParameter(52, "required", true);
					body.CloseComponent();
					body.AddMarkupContent(53, "\r\n                ");
					body.AddMarkupContent(54, "<label for=\"file\">Select file</label>");
					body.CloseElement();
					body.AddMarkupContent(55, "\r\n            ");
					body.OpenElement(56, "div");
					body.AddAttribute(57, "class", "m-2");
					body.AddMarkupContent(58, "<input type=\"submit\" value=\"Submit\" class=\"btn btn-primary\">\r\n                ");
					body.OpenElement(59, "p");
					body.AddAttribute(60, "class", cssClass);
					body.AddContent(61, msg);
					body.CloseElement();
					body.CloseElement();
				}));
				page.CloseComponent();
			}
			else
			{
				page.OpenElement(62, "div");
				page.AddAttribute(63, "class", "col-md-6");
				page.AddMarkupContent(64, "<h4>Available Answer</h4>\r\n            ");
				page.OpenElement(65, "div");
				page.AddAttribute(66, "class", "card col-4 thumb-item text-center");
				page.OpenElement(67, "div");
				page.AddAttribute(68, "class", "card-body");
				page.OpenComponent<Thumb>(69);
				page.AddComponentParameter(70, "FileName", addedAnswer.FileName);
				page.CloseComponent();
				page.AddMarkupContent(71, "\r\n                    ");
				page.OpenElement(72, "strong");
				page.AddContent(73, addedAnswer.FileName);
				page.CloseElement();
				page.AddMarkupContent(74, "\r\n                    ");
				page.OpenElement(75, "div");
				page.AddMarkupContent(76, "\r\n                        Added: ");
				page.OpenElement(77, "span");
				page.AddAttribute(78, "class", "fw-bold");
				page.AddContent(79, addedAnswer.DateAdded.ToString("dd/MM/yyyy HH:mm"));
				page.CloseElement();
				page.CloseElement();
				page.AddMarkupContent(80, "\r\n                        ");
				page.OpenComponent<Embed>(81);
				page.AddComponentParameter(82, "ShowDownloadButton", true);
				page.AddComponentParameter(83, "Data", addedAnswer.Data);
				page.AddComponentParameter(84, "Name", addedAnswer.FileName);
				page.CloseComponent();
				page.CloseElement();
				page.AddMarkupContent(85, "\r\n                ");
				page.OpenElement(86, "div");
				page.AddAttribute(87, "class", "card-footer");
				page.OpenElement(88, "button");
				page.AddAttribute(89, "class", "btn btn-danger");
				// Delete runs as the click handler and stays pending for as long as the
				// confirmation dialog is open.
				page.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
				page.AddMarkupContent(91, "<span class=\"oi oi-trash\"></span> Delete\r\n                    ");
				page.CloseElement();
				page.CloseElement();
				page.CloseElement();
				page.CloseElement();
			}
			page.CloseElement();
		}));
		builder.CloseComponent();

		builder.AddMarkupContent(92, "\r\n");
		builder.OpenComponent<InteractionBox>(93);
		builder.AddComponentParameter(94, "Title", "Confirm Deleting Answer");
		builder.AddComponentParameter(95, "Type", default(InteractionBox.MessageType));
		builder.AddComponentParameter(96, "Response", responseType);
		// Apart from Delete, these two callbacks are what change responseType and visible, so they
		// are what ends Delete's wait loop.
		builder.AddComponentParameter(97, "ResponseChanged", EventCallback.Factory.Create<InteractionBox.ResponseType>(this, value => { responseType = value; }));
		builder.AddComponentParameter(98, "Visible", visible);
		builder.AddComponentParameter(99, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { visible = value; }));
		builder.AddAttribute(100, "ChildContent", (RenderFragment)(box =>
		{
			box.AddMarkupContent(101, "<p>Are you sure you want to delete the answer?</p>");
		}));
		builder.CloseComponent();
	}

    protected override async Task OnParametersSetAsync()
    {
		// Runs on every parameter set, so when the route moves to another ID both the assignment
		// and the answer are fetched again.
		assignment = await assignmentClient.GetAssignmentAsync(ID);
		if (assignment != null)
		{
			overdue = assignment.Overdue;
			css = overdue ? "text-danger" : "text-black";
		}
		// Called even when the assignment is null, so the answer panel still follows the stored
		// answer for this ID.
		await GetAnswer();
    }

    private async Task GetAnswer()
    {
        var answer = await answerClient.GetAnswerAsync(State.Id, ID);

        // A null result clears addedAnswer, so the answer of another assignment is not kept.
        if (answer != null){
			addedAnswer = (AnswerPost)answer;
        }
        else
        {
            addedAnswer = null;
        }
    }

	public async void GetFile(InputFileChangeEventArgs e)
    {
        var file = e.File;
        // The read limit is Validation.MaxFileSize, because the stream's default limit would throw
        // for larger files; a file over it is not read.
        if (file.Size > Validation.MaxFileSize) { msg = Validation.FileTooLarge; cssClass = "text-danger"; StateHasChanged(); return; }
        var stream = file.OpenReadStream(Validation.MaxFileSize);
        try
        {
            // The buffer is sized from the stream length; with throwOnEndOfStream set to false,
            // ReadAtLeastAsync returns instead of throwing if fewer bytes arrive.
            var bytes = new byte[stream.Length];
            await stream.ReadAtLeastAsync(bytes, bytes.Length, false);
            // An empty file leaves the form unchanged, so any earlier selection is still what Post
            // sends.
            if (bytes.Any())
            {
                form.Data = bytes;
                form.FileName = file.Name;                
            }
            StateHasChanged();
        }
        finally
        {
            stream?.Dispose();
        }
    }

    private async void Post()
    {
		// Without a loaded assignment there is no ClassId to use, so nothing is sent and only a
		// re-render happens.
		if (assignment != null)
		{
			form.ClassId = assignment.ClassId;
			form.StudentId = State.Id;
			form.AssignmentId = ID;
			var upload = await answerClient.AddAsync(form);

            if (upload.IsSuccess)
            {
				form.DateAdded = DateTime.Now;
				// Reloading sets addedAnswer from the server, and a non-null result replaces the
				// form with the answer card.
				await GetAnswer();
				msg = $"Successfully uploaded the answer.";
				cssClass = "text-success";
			}
			else
			{
				msg = $"The answer failed to upload.";
				cssClass = "text-danger";
			}
		}
		StateHasChanged();
    }

	private async void Delete()
    {
        //this will open a dialog
        responseType = InteractionBox.ResponseType.No;
        visible = true;

        // Polls every millisecond until the box's VisibleChanged callback sets visible to false.
        // By then responseType holds either the user's choice or the No set above.
        while (visible)
        {
            await Task.Delay(1);
        }

        if (responseType == InteractionBox.ResponseType.Yes && addedAnswer != null)
        {
            var del = await answerClient.DeleteAsync(addedAnswer.Id);
            if (del.IsSuccess)
            {
				// Cleared before reloading; clearing it brings back the upload form.
				addedAnswer = null;
                await GetAnswer();
                StateHasChanged();
            }
        }
        StateHasChanged();
    }
}
