/*
 * Renders the student home page as a hand-built render tree wrapped in an Authenticate component,
 * laid out as three columns: profile, dashboard and quick links. When parameters are set,
 * GetDashData fills consultations, news and assignments. GetLinkData then fills exams and classes,
 * and also the shared State balance when the student has an account number. The dashBusy and
 * linkBusy flags decide whether each column shows a Busy indicator or its lists, and each list
 * section is skipped when its data is null or empty. The refresh handlers clear the matching
 * cached State values, reload and re-render, and LogOut clears State before asking the student
 * client to log out.
 */
using System.Globalization;
using KadComponents.Components;
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace StudentApp.Components.Pages;

[Route("/")]
public class Index : ComponentBase
{
   /// <summary>
   /// Both flags start true, so the first render shows a Busy indicator in each column, because
   /// that render happens before any data arrives. They are set false only after their loads
   /// finish.
   /// </summary>
   bool dashBusy = true;
   bool linkBusy = true;
   /// <summary>
   /// Warning texts added in OnParametersSet; the Notifications section renders only while this
   /// list has entries. Nothing in this class clears it.
   /// </summary>
   List<string> msgs = new();

   /// <summary>
   /// Added as a valueless attribute to every element built here, and also written literally inside
   /// each markup string, so elements from both routes carry the same scoped-CSS marker. Changing
   /// it means changing every literal as well.
   /// </summary>
   const string Scope = "b-5m6yy8y7eh";
   /// <summary>
   /// Shared by the three clickable divs (Log Out and both refresh actions) so they look like links
   /// without being anchors.
   /// </summary>
   const string ActionStyle = "color:#a3a32e; cursor: pointer;";

   /// <summary>
   /// Shared session object: it supplies login status, the student record, id, picture and cached
   /// balance, and it receives the balance loaded here.
   /// </summary>
   [Inject] private State State { get; set; }
   [Inject] private ClientAccount accountClient { get; set; }
   [Inject] private ClientStudent studentClient { get; set; }
   [Inject] private ClientExam examClient { get; set; }
   [Inject] private ClientClass classClient { get; set; }
   [Inject] private ClientNews newsClient { get; set; }
   [Inject] private ClientConsultation consultationClient { get; set; }
   [Inject] private MercuryClient.Data.ClientAssignment assignmentClient { get; set; }
   [Inject] private NavigationManager nav { get; set; }


   /// <summary>
   /// Each stays null until its load finishes; the render code treats null and empty alike and
   /// skips the section.
   /// </summary>
   IEnumerable<AssignmentDto> assignments;
   IEnumerable<ConsultationResult> consultations;
   IEnumerable<NewsDto> news;
   IEnumerable<ClassResult> classes;
   IEnumerable<Exam> exams;

   /// <summary>
   /// Sequence numbers must stay fixed per call site and rise in source order, because the diff
   /// compares them between renders. Loop bodies reuse the same numbers for every item, which is
   /// expected.
   /// </summary>
   protected override void BuildRenderTree(RenderTreeBuilder builder)
   {
      builder.OpenComponent<PageTitle>(0);
      builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Student Home")));
      builder.CloseComponent();
      builder.AddMarkupContent(3, "\r\n");
      builder.OpenComponent<Authenticate>(4);
      builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderPage);
      builder.CloseComponent();
   }

   void RenderPage(RenderTreeBuilder b)
   {
      b.OpenElement(6, "div");
      b.AddAttribute(7, "class", "container");
      b.AddAttribute(8, Scope);
      b.OpenElement(9, "div");
      b.AddAttribute(10, "class", "row g-2");
      b.AddAttribute(11, Scope);

      // Call order is the on-screen column order: col-md-2 plus two col-md-5 columns fill the
      // twelve-column row.
      RenderProfile(b);
      RenderDashboard(b);
      RenderLinks(b);

      b.CloseElement();
      b.CloseElement();
   }

   void RenderProfile(RenderTreeBuilder b)
   {
      b.OpenElement(12, "div");
      b.AddAttribute(13, "class", "col-md-2 text-center profile");
      b.AddAttribute(14, Scope);

      // The picture comes from State.Data and State.PicName as they are when rendering; this page
      // only passes them through.
      b.OpenComponent<EmbedMedia>(15);
      b.AddComponentParameter(16, "CssStyle", "height:15vmax; align-self:center; border-top-left-radius:.5vh;border-top-right-radius:.5vh;");
      b.AddComponentParameter(17, "Data", State.Data);
      b.AddComponentParameter(18, "Name", State.PicName);
      b.CloseComponent();
      b.AddMarkupContent(19, "\r\n");

      b.OpenElement(20, "div");
      b.AddAttribute(21, "class", "card-body");
      b.AddAttribute(22, Scope);

      b.OpenElement(23, "p");
      b.AddAttribute(24, "class", "m-0");
      b.AddAttribute(25, Scope);
      b.OpenElement(26, "strong");
      b.AddAttribute(27, Scope);
      b.AddContent(28, State.Name);
      b.CloseElement();
      b.CloseElement();
      b.AddMarkupContent(29, "\r\n");
      b.AddMarkupContent(30, "<p class=\"m-0\" b-5m6yy8y7eh><a href=\"/profile\" b-5m6yy8y7eh><span class=\"oi oi-person\" b-5m6yy8y7eh></span> View Profile</a></p>\r\n");

      b.OpenElement(31, "div");
      // LogOut does not navigate anywhere; it only clears State and calls the student client.
      b.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LogOut));
      b.AddAttribute(33, "style", ActionStyle);
      b.AddAttribute(34, Scope);
      b.AddMarkupContent(35, "<span class=\"oi oi-account-logout\" b-5m6yy8y7eh></span> Log Out");
      b.CloseElement();

      b.CloseElement();
      b.CloseElement();
      b.AddMarkupContent(36, "\r\n");
   }

   void RenderDashboard(RenderTreeBuilder b)
   {
      b.OpenElement(37, "div");
      b.AddAttribute(38, "class", "col-md-5");
      b.AddAttribute(39, Scope);
      b.AddMarkupContent(40, "<h4 b-5m6yy8y7eh>Dashboard</h4>");

      // Visible receives dashBusy, which is always true inside this branch.
      if (dashBusy)
      {
         b.OpenComponent<Busy>(41);
         b.AddComponentParameter(42, "Inline", true);
         b.AddComponentParameter(43, "Text", "Getting dash info...");
         b.AddComponentParameter(44, "Visible", dashBusy);
         b.CloseComponent();
      }
      else
      {
         b.OpenElement(45, "div");
         b.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshDash));
         b.AddAttribute(47, "style", ActionStyle);
         b.AddAttribute(48, Scope);
         b.AddMarkupContent(49, "<span class=\"fi-refresh\" b-5m6yy8y7eh></span> Refresh Dashboard");
         b.CloseElement();

         // Each news card links to its own page by Id and shows the post date as day, short month
         // name and four-digit year, formatted under the current culture.
         if (news != null && news.Any())
         {
            b.OpenElement(50, "details");
            b.AddAttribute(51, Scope);
            b.AddMarkupContent(52, "<summary b-5m6yy8y7eh>Latest News</summary>\r\n");
            b.OpenElement(53, "div");
            b.AddAttribute(54, "class", "row g-1");
            b.AddAttribute(55, Scope);
            foreach (var item in news)
            {
               b.OpenElement(56, "div");
               b.AddAttribute(57, "class", "col-md-4 col-6 card text-center thumb-item");
               b.AddAttribute(58, Scope);
               b.OpenElement(59, "a");
               b.AddAttribute(60, "href", "/news/" + item.Id);
               b.AddAttribute(61, Scope);

               b.OpenComponent<Thumb>(62);
               b.AddComponentParameter(63, "FileName", item.Name);
               b.CloseComponent();
               b.AddMarkupContent(64, "\r\n");

               b.OpenElement(65, "div");
               b.AddAttribute(66, "class", "card-body");
               b.AddAttribute(67, Scope);
               b.AddContent(68, item.Headline);
               b.CloseElement();
               b.AddMarkupContent(69, "\r\n");

               b.OpenElement(70, "div");
               b.AddAttribute(71, "class", "card-footer");
               b.AddAttribute(72, Scope);
               b.OpenElement(73, "span");
               b.AddAttribute(74, "class", "text-secondary");
               b.AddAttribute(75, Scope);
               b.AddContent(76, "(");
               b.OpenElement(77, "span");
               b.AddAttribute(78, "class", "fst-italic");
               b.AddAttribute(79, Scope);
               b.AddContent(80, item.PostDate.ToString("dd MMM yyyy"));
               b.CloseElement();
               b.AddContent(81, ")");
               b.CloseElement();
               b.CloseElement();

               b.CloseElement();
               b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
         }

         // Count() enumerates the sequence again. Links use ClassId, so several due assignments
         // from one class point to the same page.
         if (assignments != null && assignments.Any())
         {
            b.OpenElement(82, "details");
            b.AddAttribute(83, Scope);
            b.OpenElement(84, "summary");
            b.AddAttribute(85, Scope);
            b.OpenElement(86, "span");
            b.AddAttribute(87, "class", "text-danger");
            b.AddAttribute(88, Scope);
            b.AddContent(89, assignments.Count());
            b.CloseElement();
            b.AddContent(90, " Due Assignments");
            b.CloseElement();
            b.AddMarkupContent(91, "\r\n");

            b.OpenElement(92, "ul");
            b.AddAttribute(93, "class", "m-0");
            b.AddAttribute(94, Scope);
            foreach (var assignment in assignments)
            {
               b.OpenElement(95, "li");
               b.AddAttribute(96, Scope);
               b.OpenElement(97, "a");
               b.AddAttribute(98, "href", "/assignments/" + assignment.ClassId);
               b.AddAttribute(99, Scope);
               b.AddContent(100, assignment.Name);
               b.CloseElement();
               b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
         }

         // Already sorted newest answer first in GetDashData. When AnswerTime is null, AddContent
         // receives null and the parentheses render empty.
         if (consultations != null && consultations.Any())
         {
            b.OpenElement(101, "details");
            b.AddAttribute(102, Scope);
            b.OpenElement(103, "summary");
            b.AddAttribute(104, Scope);
            b.OpenElement(105, "span");
            b.AddAttribute(106, "class", "text-danger fw-bold");
            b.AddAttribute(107, Scope);
            b.AddContent(108, consultations.Count());
            b.CloseElement();
            b.AddContent(109, " Consultation Answers");
            b.CloseElement();

            foreach (var consultation in consultations)
            {
               b.OpenElement(110, "div");
               b.AddAttribute(111, "class", "col-12 thumb-item");
               b.AddAttribute(112, Scope);
               b.OpenElement(113, "a");
               b.AddAttribute(114, "href", "/consultations/" + consultation.ClassId);
               b.AddAttribute(115, Scope);
               b.OpenElement(116, "div");
               b.AddAttribute(117, "class", "row card-body");
               b.AddAttribute(118, Scope);

               b.OpenElement(119, "div");
               b.AddAttribute(120, "class", "col-8");
               b.AddAttribute(121, Scope);
               b.AddContent(122, consultation.Answer);
               b.CloseElement();
               b.AddMarkupContent(123, "\r\n");

               b.OpenElement(124, "div");
               b.AddAttribute(125, "class", "col-4 text-end");
               b.AddAttribute(126, Scope);
               b.OpenElement(127, "span");
               b.AddAttribute(128, "class", "fst-italic text-secondary");
               b.AddAttribute(129, Scope);
               b.AddMarkupContent(130, "\r\n ~ ");
               b.AddContent(131, consultation.Teacher.Name);
               b.AddMarkupContent(132, " <br class=\"m-0\" b-5m6yy8y7eh>\r\n (");
               b.AddContent(133, consultation.AnswerTime?.ToString("dd/MM/yyyy HH:mm"));
               b.AddMarkupContent(134, ")\r\n");
               b.CloseElement();
               b.CloseElement();

               b.CloseElement();
               b.CloseElement();
               b.CloseElement();
            }
            b.CloseElement();
         }

         // Shows the profile warnings collected in OnParametersSet, with a link to the profile
         // page where they can be fixed.
         if (msgs.Any())
         {
            b.OpenElement(135, "details");
            b.AddAttribute(136, Scope);
            b.OpenElement(137, "summary");
            b.AddAttribute(138, Scope);
            b.OpenElement(139, "span");
            b.AddAttribute(140, "class", "text-danger");
            b.AddAttribute(141, Scope);
            b.AddContent(142, msgs.Count);
            b.CloseElement();
            b.AddContent(143, " Notifications");
            b.CloseElement();

            foreach (var msg in msgs)
            {
               b.OpenElement(144, "div");
               b.AddAttribute(145, "class", "alert alert-warning thumb-item");
               b.AddAttribute(146, Scope);
               b.AddContent(147, msg);
               b.CloseElement();
            }
            b.AddMarkupContent(148, "<p b-5m6yy8y7eh>You can access your profile page <a class=\"text-danger\" href=\"/profile\" b-5m6yy8y7eh>here</a>.</p>");
            b.CloseElement();
         }
      }

      b.CloseElement();
      b.AddMarkupContent(149, "\r\n");
   }

   void RenderLinks(RenderTreeBuilder b)
   {
      b.OpenElement(150, "div");
      b.AddAttribute(151, "class", "col-md-5");
      b.AddAttribute(152, Scope);
      b.AddMarkupContent(153, "<h4 b-5m6yy8y7eh>Quick Links</h4>");

      // Visible receives linkBusy, which is always true inside this branch.
      if (linkBusy)
      {
         b.OpenComponent<Busy>(154);
         b.AddComponentParameter(155, "Inline", true);
         b.AddComponentParameter(156, "Text", "Getting links for quick browsing...");
         b.AddComponentParameter(157, "Visible", linkBusy);
         b.CloseComponent();
      }
      else
      {
         b.OpenElement(158, "div");
         b.AddAttribute(159, "style", ActionStyle);
         b.AddAttribute(160, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshLinks));
         b.AddAttribute(161, Scope);
         b.AddMarkupContent(162, "<span class=\"fi-refresh\" b-5m6yy8y7eh></span> Refresh Links");
         b.CloseElement();

         // Each class links to its student-marks page by class Id, with the teacher's name beside
         // it.
         if (classes != null && classes.Any())
         {
            b.OpenElement(163, "details");
            b.AddAttribute(164, Scope);
            b.AddMarkupContent(165, "<summary b-5m6yy8y7eh>Classes</summary>\r\n");
            b.OpenElement(166, "ul");
            b.AddAttribute(167, "class", "m-0");
            b.AddAttribute(168, Scope);
            foreach (var item in classes)
            {
               b.OpenElement(169, "li");
               b.AddAttribute(170, Scope);
               b.OpenElement(171, "a");
               b.AddAttribute(172, "href", "/work/student-marks/" + item.Id);
               b.AddAttribute(173, "class", "text-decoration-none");
               b.AddAttribute(174, Scope);
               b.AddContent(175, item.Name);
               b.AddContent(176, "  (");
               b.OpenElement(177, "span");
               b.AddAttribute(178, "class", "text-secondary");
               b.AddAttribute(179, Scope);
               b.AddContent(180, item.Teacher.Name);
               b.CloseElement();
               b.AddMarkupContent(181, ")\r\n");
               b.CloseElement();
               b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
         }

         // Each exam opens its own ul, so the section is a run of one-item lists. "dd MMM yy"
         // gives a two-digit year, and a null ClosingDate leaves empty parentheses.
         if (exams != null && exams.Any())
         {
            b.OpenElement(182, "details");
            b.AddAttribute(183, Scope);
            b.AddMarkupContent(184, "<summary b-5m6yy8y7eh>Exams</summary>");
            foreach (var exam in exams)
            {
               b.OpenElement(185, "ul");
               b.AddAttribute(186, "class", "m-0");
               b.AddAttribute(187, Scope);
               b.OpenElement(188, "li");
               b.AddAttribute(189, Scope);
               b.OpenElement(190, "a");
               b.AddAttribute(191, "href", "/exams/" + exam.Id);
               b.AddAttribute(192, "class", "text-decoration-none");
               b.AddAttribute(193, Scope);
               b.AddContent(194, exam.Description);
               b.AddContent(195, "  (");
               b.OpenElement(196, "span");
               b.AddAttribute(197, "class", "text-secondary");
               b.AddAttribute(198, Scope);
               b.AddContent(199, exam.ClosingDate?.ToString("dd MMM yy"));
               b.CloseElement();
               b.AddMarkupContent(200, ")\r\n");
               b.CloseElement();
               b.CloseElement();
               b.CloseElement();
            }
            b.CloseElement();
         }

         // Accounts always renders once links are loaded, even when the student has no account
         // number; the balance then shows "?".
         b.OpenElement(201, "details");
         b.AddAttribute(202, Scope);
         b.AddMarkupContent(203, "<summary b-5m6yy8y7eh>Accounts</summary>\r\n");
         b.OpenElement(204, "div");
         b.AddAttribute(205, "style", "padding-left: 1vw;");
         b.AddAttribute(206, Scope);
         b.OpenElement(207, "p");
         b.AddAttribute(208, Scope);
         b.OpenElement(209, "a");
         b.AddAttribute(210, "href", "/accounts");
         b.AddAttribute(211, Scope);
         b.AddMarkupContent(212, "\r\n Account Balance:\r\n");

         // Positive balances are red, negative ones info-coloured, zero green. Worked formats:
         // 1234.5 gives "1,234.50"; -1234.5 gives "(1,234.50)", because the second section
         // supplies the parentheses in place of the sign; 0.5 gives ".50", since # digits are
         // optional. A tiny positive value such as 0.001 rounds to zero and uses the third
         // section, "-". Group and decimal separators follow the current culture.
         if (State.Balance.HasValue)
         {
            var balance = State.Balance.Value;
            if (balance > 0d)
            {
               b.OpenElement(213, "span");
               b.AddAttribute(214, "class", "fw-bold text-danger");
               b.AddAttribute(215, Scope);
               b.AddContent(216, balance.ToString("#,###.00;(#,###.00);-"));
               b.CloseElement();
            }
            else if (balance < 0d)
            {
               b.OpenElement(217, "span");
               b.AddAttribute(218, "class", "fw-bold text-info");
               b.AddAttribute(219, Scope);
               b.AddContent(220, balance.ToString("#,###.00;(#,###.00);-"));
               b.CloseElement();
            }
            else
            {
               b.OpenElement(221, "span");
               b.AddAttribute(222, "class", "fw-bold text-success");
               b.AddAttribute(223, Scope);
               b.AddContent(224, balance.ToString("#,###.00;(#,###.00);--"));
               b.CloseElement();
            }
         }
         else
         {
            // Reached when no balance is known: no account number, a failed request or an
            // unparsable value.
            b.AddMarkupContent(225, "<span class=\"fw-bold text-warning\" b-5m6yy8y7eh>?</span>");
         }

         b.CloseElement();
         b.CloseElement();
         b.CloseElement();
         b.CloseElement();
      }

      b.CloseElement();
   }

   /// <summary>
   /// Because this is async void, the framework does not wait for it. The method returns at the
   /// first await, and the explicit StateHasChanged after both loads is what puts the data on
   /// screen. Each call appends the warnings again and reruns both loads.
   /// </summary>
   protected override async void OnParametersSet()
   {
      // Navigating does not end the method; the separate check below is what keeps a logged-out
      // user from triggering the loads.
      if (!State.IsUserLoggedIn)
      {
         nav.NavigateTo("/login", forceLoad: false, replace: false);
      }

      if (State.IsUserLoggedIn)
      {
         // Empty and invalid values add the same warning; Validation is consulted only for
         // non-empty values.
         if (string.IsNullOrEmpty(State.Student.Phone) || !Validation.IsPhone(State.Student.Phone))
         {
            msgs.Add("You need to provide a valid phone number (that starts with country code e.g. +263. This will assist you in recovering your login credentials when lost or forgotten. Add it in your profile page.");
         }

         if (string.IsNullOrEmpty(State.Student.Email) || !Validation.IsEmail(State.Student.Email))
         {
            msgs.Add("You need to provide a valid email address.This will assist you in recovering your login credentials when lost or forgotten. Add it in your profile page.");
         }

         // Dashboard data loads before links. This method requests no render in between, so both
         // columns stay busy on screen until both loads finish.
         await GetDashData();
         await GetLinkData();

         StateHasChanged();
      }
   }

   async Task GetLinkData()
   {
      // OrderByDescending is lazy, so the sort reruns every time the render enumerates exams (Any
      // and foreach). Null closing dates sort last, since null compares below any value.
      exams = await examClient.GetExamsAsync(State.Id);
      if (exams != null)
      {
         exams = exams.OrderByDescending(x => x.ClosingDate);
      }
      // Not null-checked here; the render skips a null or empty result.
      classes = await classClient.GetClassesByStudentAsync(State.Id);
      linkBusy = false;
      // Without an account number no request is made and State.Balance keeps whatever it already
      // held.
      if (!string.IsNullOrEmpty(State.Student.AccountNumber))
      {
         // The parse below uses invariant culture with NumberStyles.Float, which allows a sign,
         // decimal point and exponent but no group separators. So "1234.5" and "-2.5E2" parse,
         // while "1,234.5" does not.
         var result = await accountClient.GetBalanceAsync(State.Student.AccountNumber);
         // A failed request gives no result. The model's string form is parsed as a number; a
         // non-numeric payload leaves the balance unknown.
         if (result?.IsSuccess == true && result.Model != null
            && double.TryParse(result.Model.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double balance))
         {
            // ??= keeps any balance already in State. With a cached 50 and a server value of 75, a
            // plain load keeps 50; RefreshLinks nulls the balance first, so a refresh stores 75.
            State.Balance ??= balance;
         }
      }

   }
   /// <summary>
   /// Unlike exams, consultations are materialised with ToList after sorting, so the order is fixed
   /// once. News and assignments are stored exactly as the clients return them.
   /// </summary>
   async Task GetDashData()
   {
      consultations = await consultationClient.GetConsultationsAsync(State.Id);
      if (consultations != null)
      {
         consultations = consultations.OrderByDescending(x => x.AnswerTime).ToList();
      }

      news = await newsClient.GetTopFourAsync();
      assignments = await assignmentClient.GetDueAsync(null);
      dashBusy = false;
   }

   /// <summary>
   /// As async void bound through an event callback, this is not awaited, so each visible state
   /// change needs its own StateHasChanged call.
   /// </summary>
   async void RefreshLinks()
   {
      linkBusy = true;
      // Renders the Busy indicator before the requests start.
      StateHasChanged();

      State.Exams = null;
      // Clearing the balance is what lets GetLinkData's ??= store the newly fetched value.
      State.Balance = null;

      await GetLinkData();
      linkBusy = false;

      StateHasChanged();
   }
   async void RefreshDash()
   {
      dashBusy = true;
      // Renders the Busy indicator before the requests start.
      StateHasChanged();

      State.Consultations = null;

      // Awaited before GetDashData, so the reload runs only after the student client's refresh has
      // finished.
      await this.studentClient.RefreshDataAsync();
      await GetDashData();

      dashBusy = false;
      StateHasChanged();
   }

   /// <summary>
   /// Only Exams, Consultations and Student are cleared in State. Balance and this page's own
   /// fields keep their values.
   /// </summary>
   async void LogOut()
   {
      State.Exams = null;
      State.Consultations = null;
      State.Student = null;
      await studentClient.LogOutAsync();

   }
}
