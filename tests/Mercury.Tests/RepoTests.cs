/*
 * Tests the client repositories one at a time, each built over a Client whose HttpClient uses a
 * FakeHandler. The handler finds each request's path and query, minus "/api/", in the answers
 * dictionary and replies with that JSON or with 404 "{}", and it records what was sent for the
 * tests that count or inspect requests. A shared State, holding a student S1, is where the
 * repositories keep their caches, so the tests preset or read its lists to check when a cache is
 * kept, reloaded or replaced.
 */
using System.Net;
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Data;
using MercuryClient.Repos;

namespace Mercury.Tests;

/// <summary>The repositories' own rules, over an API double that answers each path with the JSON the test gives.</summary>
public class RepoTests
{
    /// <summary>
    /// Keys are the request path plus query with "/api/" removed; the handler ignores the method,
    /// so a GET and a DELETE to the same path get the same answer.
    /// </summary>
    readonly Dictionary<string, string> answers = [];
    readonly FakeHandler handler;
    /// <summary>
    /// The student's Id S1 shows up in the expected queries as teacherId=S1&amp;isAdmin=False and
    /// studentId=S1.
    /// </summary>
    readonly State state = new() { Student = new Student { Id = "S1" } };
    readonly Client client;

    public RepoTests()
    {
        // Any path missing from answers gets 404 with an empty JSON object.
        handler = new(r => answers.TryGetValue(r.RequestUri!.PathAndQuery.Replace("/api/", ""), out var json) ? (HttpStatusCode.OK, json) : (HttpStatusCode.NotFound, "{}"));
        client = new Client(new HttpClient(handler), state);
    }

    /// <summary>
    /// Local time shifted by the given days, in the "s" sortable format, e.g. yyyy-MM-ddTHH:mm:ss.
    /// </summary>
    static string Due(double days) => DateTime.Now.AddDays(days).ToString("s");

    [Fact]
    public async Task Assignments_due_are_those_after_now_and_within_30_days()
    {
        // Due 12.5 days ahead counts; 0.1 days (about 2.4 hours) in the past and 31 days ahead
        // fall outside, so only id 1 is expected.
        answers["assignments/local-data?teacherId=S1&isAdmin=False"] =
            $"[{{\"id\":1,\"dueDate\":\"{Due(12.5)}\"}},{{\"id\":2,\"dueDate\":\"{Due(-0.1)}\"}},{{\"id\":3,\"dueDate\":\"{Due(31)}\"}}]";

        var due = await new ClientAssignment(client, state).GetDueAsync();

        Assert.Equal([1L], due.Select(x => x.Id));
    }

    [Fact]
    public async Task An_assignment_write_reloads_the_cache_only_when_it_succeeds()
    {
        var assignments = new ClientAssignment(client, state);
        // The preset cache holds only id 9, so any reload shows up as the ids 1 and 2 from
        // local-data.
        state.Assignments = [new AssignmentDto { Id = 9 }];
        answers["assignments/local-data?teacherId=S1&isAdmin=False"] = "[{\"id\":1},{\"id\":2}]";
        answers["assignments/1"] = "{\"isSuccess\":false}";
        answers["assignments/2"] = "{\"isSuccess\":true}";

        // The delete of 1 answers isSuccess false, so the cache must still be [9]; the delete of 2
        // succeeds and reloads it to [1, 2].
        await assignments.DeleteAsync(1);
        Assert.Equal([9L], state.Assignments.Select(x => x.Id));

        await assignments.DeleteAsync(2);
        Assert.Equal([1L, 2], state.Assignments.Select(x => x.Id));
    }

    [Fact]
    public async Task A_student_gets_only_their_exams_and_they_stay_cached()
    {
        answers["exams/student-exams?studentId=S1"] = "[{\"id\":4}]";
        answers["exams/local-data"] = "[{\"id\":4},{\"id\":5}]";
        var exams = new ClientExam(client, state);

        Assert.Equal([4L], (await exams.GetExamsAsync("S1")).Select(x => x.Id));
        Assert.Equal([4L], (await exams.GetExamsAsync("S1")).Select(x => x.Id));
        // Two calls sent a single request in all, so the second call was served from the cache.
        Assert.Single(handler.Sent);

        var teacherState = new State();
        // A State with no Student set gets the full local-data list, 4 and 5, instead of the
        // student-only list.
        Assert.Equal([4L, 5], (await new ClientExam(new Client(new HttpClient(handler), teacherState), teacherState).GetExamsAsync("T1")).Select(x => x.Id));
    }

    [Fact]
    public async Task A_student_sees_the_classes_of_their_form()
    {
        // The API gives classes of two forms; the student record puts S1 in F2, so only C2 should
        // remain.
        answers["classes/student-classes?studentId=S1"] = "[{\"id\":\"C1\",\"formId\":\"F1\"},{\"id\":\"C2\",\"formId\":\"F2\"}]";
        answers["students/dto?id=S1"] = "{\"id\":\"S1\",\"formId\":\"F2\"}";

        var classes = await new ClientClass(client, state).GetClassesByStudentAsync("S1");

        Assert.Equal(["C2"], classes.Select(x => x.Id));
    }

    [Fact]
    public async Task The_top_four_news_are_the_newest()
    {
        // Six items dated on the first of months 01 to 06; the newest four, by date descending,
        // are 6, 5, 4 and 3.
        answers["news/local-data"] = "[" + string.Join(",", Enumerable.Range(1, 6).Select(i => $"{{\"id\":{i},\"postDate\":\"2026-0{i}-01T00:00:00\"}}")) + "]";

        var news = await new ClientNews(client, state).GetTopFourAsync();

        Assert.Equal([6L, 5, 4, 3], news.Select(x => x.Id));
    }

    [Fact]
    public async Task Students_of_a_form_are_the_active_ones_by_name_once_each()
    {
        // For F1, S3 is inactive and S4 belongs to F2, so both drop out; S1 appears twice but must
        // come back once, and sorting by fullName puts Ann (S1) before Zoe (S2).
        answers["students/local-data"] = """
            [{"id":"S2","formId":"F1","isActive":true,"fullName":"Zoe"},
             {"id":"S3","formId":"F1","isActive":false,"fullName":"Abe"},
             {"id":"S4","formId":"F2","isActive":true,"fullName":"Bea"},
             {"id":"S1","formId":"F1","isActive":true,"fullName":"Ann"},
             {"id":"S1","formId":"F1","isActive":true,"fullName":"Ann"}]
            """;

        var students = await new ClientStudent(client, new LocalDb<StudentDto>(client, new FakeStorage(), state), state, new ClientClass(client, state)).GetStudentsByFormAsync("F1");

        Assert.Equal(["S1", "S2"], students!.Select(x => x.Id));
    }

    [Fact]
    public async Task Inactive_forms_are_left_out_only_with_the_active_flag()
    {
        answers["forms/local-data"] = "[{\"id\":\"F1\",\"isActive\":true},{\"id\":\"F2\",\"isActive\":false}]";
        var forms = new ClientForm(client, state);

        Assert.Equal(["F1"], (await forms.GetAllAsync(true)).Select(x => x.Id));
        Assert.Equal(["F1", "F2"], (await forms.GetAllAsync(false)).Select(x => x.Id));
    }

    [Fact]
    public async Task A_successful_write_replaces_the_cached_classes_forms_subjects_and_teachers()
    {
        // Every cache starts with a single id ending in 9, so a replacement shows up as the new
        // single id.
        var teacherState = new State { Teacher = new Teacher { Id = "T1" }, Classes = [new() { Id = "C9" }], Forms = [new() { Id = "F9" }],
            Subjects = [new() { Id = "X9" }], Teachers = [new() { Id = "T9" }] };
        var api = new Client(new HttpClient(handler), teacherState);
        const string done = "{\"isSuccess\":true,\"model\":{}}";
        // All four writes answer success with a model, and the reload paths below each return one
        // new item.
        answers["classes/put"] = answers["forms"] = answers["subjects"] = answers["teachers/delete/T9"] = done;
        answers["classes/local-data?teacherId=T1&isAdmin=False"] = "[{\"id\":\"C1\"}]";
        answers["forms/local-data"] = "[{\"id\":\"F1\"}]";
        answers["subjects/local-data"] = "[{\"id\":\"X1\"}]";
        answers["teachers"] = "[{\"id\":\"T1\"}]";

        await new ClientClass(api, teacherState).EditAsync(new());
        await new ClientForm(api, teacherState).AddAsync(new());
        await new ClientSubject(teacherState, api).AddAsync(new());
        await new ClientTeacher(api, new LocalDb<TeacherDto>(api, new FakeStorage(), teacherState), teacherState).DeleteAsync("T9");

        Assert.Equal(["C1", "F1", "X1", "T1"], new[] { teacherState.Classes.Single().Id, teacherState.Forms.Single().Id, teacherState.Subjects.Single().Id, teacherState.Teachers.Single().Id });
    }

    [Fact]
    public async Task The_forms_of_another_teacher_are_fetched_not_taken_from_the_cache()
    {
        answers["forms/teacher-streams?teacherId=T1"] = "[{\"id\":\"F1\"}]";
        answers["forms/teacher-streams?teacherId=T2"] = "[{\"id\":\"F2\"}]";
        var forms = new ClientForm(client, state);

        Assert.Equal(["F1"], (await forms.GetLocalFormsAsync("T1")).Select(x => x.Id));
        Assert.Equal(["F2"], (await forms.GetLocalFormsAsync("T2")).Select(x => x.Id));
        // Asking for T1 again after T2 still gives F1, so one teacher's result is not handed back
        // for another.
        Assert.Equal(["F1"], (await forms.GetLocalFormsAsync("T1")).Select(x => x.Id));
    }

    [Fact]
    public async Task Log_in_sends_the_password_in_the_body_of_a_POST_not_in_the_address()
    {
        // The three authenticate paths answer true with no query string, so a password sent in the
        // address would miss the key and get a 404.
        answers["students/authenticate"] = answers["teachers/authenticate"] = answers["borrowers/authenticate"] = "true";

        Assert.True(await new ClientStudent(client, new LocalDb<StudentDto>(client, new FakeStorage(), state), state, new ClientClass(client, state)).AuthenticateAsync("S1", "pass word1"));
        Assert.True(await new ClientTeacher(client, new LocalDb<TeacherDto>(client, new FakeStorage(), state), state).AuthenticateAsync("T1", "pass word1"));
        Assert.True(await new ClientBorrower(client).AuthenticateAsync("B1", "pass word1"));

        // Every recorded request was a POST with an empty query.
        Assert.All(handler.Sent, x => Assert.Equal((HttpMethod.Post, ""), (x.Request.Method, x.Request.RequestUri!.Query)));
        // The second request sent is the teacher's, and its body carries the id and password as
        // camelCase JSON, space included.
        Assert.Equal("{\"id\":\"T1\",\"password\":\"pass word1\"}", handler.Sent[1].Body);
    }

    [Fact]
    public async Task Failed_calls_give_failed_results_and_leave_the_caches_to_be_fetched_again()
    {
        // This client gets 502 with an HTML body for every request, so no reply can be read as the
        // expected JSON.
        var down = new Client(new HttpClient(new FakeHandler(_ => (HttpStatusCode.BadGateway, "<html>down</html>"))), state);
        state.Assignments = [new AssignmentDto { Id = 9 }];

        Assert.False((await new ClientAssignment(down, state).UpdateAsync(new())).IsSuccess);
        Assert.False((await new ClientAdminComment(down, state).AddAsync(new()))!.IsSuccess);
        // After the failed writes the assignment cache is still the preset [9], not cleared and
        // not reloaded.
        Assert.Equal([9L], state.Assignments.Select(x => x.Id));

        // A failed read gives null, not an empty list.
        Assert.Null(await new ClientAdminComment(down, state).GetExamCommentsAsync("F1", 2));
        answers["adminexamcomments?formId=F1&examId=2"] = "[{\"reportCard\":{\"exam\":{\"id\":2},\"student\":{\"form\":{\"id\":\"F1\"}}}}]";
        // The same State then fetches successfully through the working client, so the failure left
        // nothing behind that blocks a later fetch.
        Assert.Single((await new ClientAdminComment(client, state).GetExamCommentsAsync("F1", 2))!);
    }

    [Fact]
    public async Task Remember_me_keeps_the_password_protected_and_gives_it_back_on_the_next_start()
    {
        // One storage is shared by two separate ClientStudent instances, which stands for a later
        // start of the app reading what an earlier one saved.
        var storage = new FakeStorage();
        state.Student = new Student { Id = "S1", Password = "pass123" };
        ClientStudent Students() => new(client, new LocalDb<StudentDto>(client, storage, state), state, new ClientClass(client, state));

        await Students().LogInAsync();

        // The text saved under "StudentDto" must not contain the password as typed, yet a new
        // instance reading it gets "pass123" back.
        Assert.DoesNotContain("pass123", storage.Items["StudentDto"]);
        Assert.Equal("pass123", (await Students().GetLocalAsync("S1"))!.Password);
    }
}
