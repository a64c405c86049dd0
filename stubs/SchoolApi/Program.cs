// Stand-in for the school's API server (which can't be had): answers what MercuryClient sends, from an in-memory store.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static SchoolApi.Store;

namespace SchoolApi;

public static class ApiServer
{
    /// <summary>Listens on MERCURY_BASE_URL and requires MERCURY_API_KEY in the "ApiKey" header.</summary>
    public static void Main()
    {
        var url = Environment.GetEnvironmentVariable("MERCURY_BASE_URL");
        if (string.IsNullOrEmpty(url))
        {
            Console.Error.WriteLine("Set MERCURY_BASE_URL (e.g. http://127.0.0.1:5080) and MERCURY_API_KEY.");
            Environment.Exit(1);
        }
        var app = Build(url, Environment.GetEnvironmentVariable("MERCURY_API_KEY") ?? string.Empty);
        app.Start();
        Console.WriteLine($"School API stand-in listening on {string.Join(", ", app.Urls)}");
        app.WaitForShutdown();
    }

    // Sub-paths that answer one object, not a list.
    static readonly HashSet<string> Singles = ["dto", "surname-lean", "natId-dto", "assignment-answer", "student-count", "date-day",
        "student-mark", "student-register", "register-today", "teacher-loads", "organisation", "student-comment"];

    /// <summary>Builds the server on <paramref name="url"/> (port 0 picks a free one; read it from Urls after StartAsync),
    /// seeded from <paramref name="seedPath"/>, by default the school.json beside this assembly.</summary>
    public static WebApplication Build(string url, string apiKey, string? seedPath = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var store = new Store(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(ApiServer).Assembly.Location)!, "school.json"));
        var codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var gate = new SemaphoreSlim(1);

        // The key check, then one request at a time (the store is not thread-safe).
        app.Use(async (context, next) =>
        {
            if (context.Request.Headers["ApiKey"] != apiKey)
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsJsonAsync(new { isSuccess = false, message = "Invalid API key." });
                return;
            }
            await gate.WaitAsync();
            try { await next(context); }
            finally { gate.Release(); }
        });

        var api = app.MapGroup("/api");
        IResult List(string res, IEnumerable<JsonObject> items) => Results.Json(new JsonArray([.. items.Select(x => store.View(res, x))]));

        // Log-in of students (active ones only), teachers and borrowers, with the credentials in the body; password reset, profile edit.
        api.MapPost("{res}/authenticate", async (string res, HttpRequest request) =>
            await Body(request) is JsonObject login && store.Find(res, Str(login["id"])) is { } user && Str(user["password"]) == Str(login["password"])
                && (res != "students" || Eq(user["isActive"], "true")));

        api.MapGet("students/send-auth-code", (string? studentId, string? authType) =>
        {
            if (store.Find("students", studentId) is not { } s) return Result(false, "No such student.");
            var contact = Str(s[authType == "SMS" ? "phone" : "email"]);
            if (string.IsNullOrEmpty(contact)) return Result(false, $"There is no {(authType == "SMS" ? "phone number" : "email address")} on record to send the code to.");
            var code = Random.Shared.Next(1_000_000).ToString("D6");
            codes[studentId!] = code;
            Console.WriteLine($"Authorisation code for {studentId} by {authType}: {code}");
            return Result(true, "The authorisation code has been sent.");
        });

        // A new random password, given back as the result's model for the page to show.
        api.MapGet("students/pwd-reset", (string? studentId, string? authCode) =>
        {
            if (store.Find("students", studentId) is not { } s || !codes.TryGetValue(studentId!, out var code) || code != authCode?.Trim())
                return Result(false, "The authorisation code is not valid.");
            codes.Remove(studentId!);
            s["password"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
            return Result(true, "The password has been reset.", s["password"]!.DeepClone());
        });

        api.MapPost("students/put", async (HttpRequest request) =>
        {
            if (await Body(request) is not JsonObject post || store.Find("students", Str(post["id"])) is null)
                return Result(false, "No such student.");
            if (string.IsNullOrEmpty(Str(post["password"]))) post.Remove("password");
            var (student, _) = store.Upsert("students", post);
            student["fullName"] = $"{Str(student["firstName"])} {Str(student["surname"])}".Trim();
            return Result(true, "Edited the student.", store.View("students", student));
        });

        // A student's classes, assignments and meetings are those of the student's form; a teacher's, those they teach (all for an admin).
        IEnumerable<JsonObject> ForUser(string res, string? id, bool? isAdmin)
        {
            var formId = Str(store.Find("students", id)?["formId"]);
            return store.Items(res).Where(x => formId != null
                ? formId == Str(res == "classes" ? x["formId"] : store.Find("classes", Str(x["classId"]))?["formId"])
                : isAdmin == true || Eq(x["teacherId"], id));
        }
        api.MapGet("classes/student-classes", (string? studentId) => List("classes", ForUser("classes", studentId, false)));
        api.MapGet("classes/local-data", (string? teacherId, bool? isAdmin) => List("classes", ForUser("classes", teacherId, isAdmin)));
        api.MapGet("assignments/local-data", (string? teacherId, bool? isAdmin) => List("assignments", ForUser("assignments", teacherId, isAdmin)));
        api.MapGet("meetings", (string? teacherId) => List("meetings", teacherId is null ? store.Items("meetings") : ForUser("meetings", teacherId, false)));

        // Accounts: the statement is from the student's side, so what the account is debited with is owed (a positive balance).
        List<JsonObject> Statement(string? account)
        {
            double balance = 0;
            return [.. store.Items("accounts").Where(x => Eq(x["debit"], account) || Eq(x["credit"], account))
                .OrderBy(x => Str(x["date"]))
                .Select(x =>
                {
                    balance += Eq(x["debit"], account) ? Num(x["amount"]) : -Num(x["amount"]);
                    var entry = (JsonObject)x.DeepClone();
                    entry["runningBalance"] = Math.Round(balance, 2);
                    return entry;
                })];
        }
        api.MapGet("accounts/balance", (string? accountId) =>
            store.Items("students").Any(x => Eq(x["accountNumber"], accountId)) || Statement(accountId).Count > 0
                ? Result(true, "Balance", Statement(accountId).Select(x => Num(x["runningBalance"])).LastOrDefault())
                : Result(false, "No such account."));
        api.MapGet("accounts/statement", (string? accountId) => Results.Json(new JsonArray([.. Statement(accountId)])));
        // Read as raw text and base64-decoded by the page itself, so it is not JSON-quoted.
        api.MapGet("accounts/statement-pdf", (string? accountId) =>
        {
            var entries = Statement(accountId);
            var name = Str(store.Items("students").FirstOrDefault(x => Eq(x["accountNumber"], accountId))?["fullName"]);
            string[] lines = ["Statement of Account", $"Account: {accountId}   Name: {name}", $"Date: {DateTime.Today:dd/MM/yyyy}", "",
                "Date        Details / Reference / Account        Debit        Credit        Balance",
                .. entries.Select(x => $"{Day(x["date"])}  {Str(x["details"])} / {Str(x["reference"])} / {Str(Eq(x["debit"], accountId) ? x["credit"] : x["debit"])}"
                    + (Eq(x["debit"], accountId) ? $"   {Num(x["amount"]):#,##0.00}   -" : $"   -   {Num(x["amount"]):#,##0.00}") + $"   {Num(x["runningBalance"]):#,##0.00}"),
                "", $"Balance: {entries.Select(x => Num(x["runningBalance"])).LastOrDefault():#,##0.00}"];
            return Results.Text(Convert.ToBase64String(Pdf.Render(lines)));
        });

        // Report card of a student for an exam, from the stored marks (report entries) of every student in that exam.
        api.MapGet("reports", (string? studentId, long? examId) =>
        {
            if (store.Find("students", studentId) is not { } student || store.Find("exams", examId?.ToString()) is not { } exam)
                return Results.NotFound();
            var reports = store.Items("reports").Where(x => Eq(x["examId"], examId?.ToString())).ToList();
            var report = reports.FirstOrDefault(x => Eq(x["studentId"], studentId));
            var level = Num(store.Find("forms", Str(student["formId"]))?["level"]);
            var entries = (report?["entries"] as JsonArray ?? []).OfType<JsonObject>().Select(e =>
            {
                var mark = (int)Num(e["mark"]);
                var klass = store.Find("classes", Str(e["classId"]));
                return new JsonObject
                {
                    ["subject"] = Str(store.Find("subjects", Str(klass?["subjectId"]))?["name"]) ?? Str(e["classId"]),
                    ["mark"] = mark,
                    ["symbol"] = mark >= 75 ? "A" : mark >= 65 ? "B" : mark >= 50 ? "C" : mark >= 40 ? "D" : mark >= 30 ? "E" : "U",
                    ["isPass"] = mark >= (level >= 5 ? 40 : 50),
                    ["position"] = 1 + reports.Count(r => (r["entries"] as JsonArray ?? []).OfType<JsonObject>()
                        .Any(o => Eq(o["classId"], Str(e["classId"])) && Num(o["mark"]) > mark)),
                    ["consultation"] = e["consultation"]?.DeepClone(),
                    ["comment"] = e["comment"]?.DeepClone(),
                    ["teacher"] = Str(klass?["teacherId"]) ?? "",
                };
            }).ToList();
            double Average(JsonObject? r) => (r?["entries"] as JsonArray ?? []).Select(o => Num(o?["mark"])).DefaultIfEmpty(0).Average();
            var average = Average(report);
            var sameForm = reports.Where(r => Eq(store.Find("students", Str(r["studentId"]))?["formId"], Str(student["formId"])));
            return Results.Json(new JsonObject
            {
                ["student"] = store.View("students", student),
                ["exam"] = exam.DeepClone(),
                ["entries"] = new JsonArray([.. entries]),
                ["averageMark"] = Math.Round(average, 1),
                ["classPosition"] = report is null ? 0 : 1 + sameForm.Count(r => Average(r) > average),
                ["adminComment"] = report?["adminComment"]?.DeepClone(),
                ["classTeacherComment"] = report?["classTeacherComment"]?.DeepClone(),
                ["behaviourNotes"] = new JsonArray([.. store.Items("behaviournotes")
                    .Where(x => Eq(x["studentId"], studentId) && Eq(x["examId"], examId?.ToString()))
                    .Select(x => new JsonObject { ["type"] = x["type"]?.DeepClone(), ["note"] = x["note"]?.DeepClone() })]),
            });
        });

        // The posted report card as a PDF, base64 in a JSON string.
        api.MapPost("reports/pdf", async (HttpRequest request) =>
        {
            var card = await Body(request) as JsonObject ?? [];
            var notes = (card["behaviourNotes"] as JsonArray ?? []).OfType<JsonObject>().ToList();
            string[] lines = ["Report Card", $"Student: {Str(card["student"]?["fullName"])} ({Str(card["student"]?["id"])})",
                $"Class: {Str(card["student"]?["form"]?["name"])}", $"Exam: {Str(card["exam"]?["description"])}   Date: {Day(card["exam"]?["closingDate"])}", "",
                "Subject   Mark (%)   Symbol   Position   Consultation (%)   Teacher   Comment",
                .. (card["entries"] as JsonArray ?? []).OfType<JsonObject>().Select(e =>
                    $"{Str(e["subject"])}   {Str(e["mark"])}   {Str(e["symbol"])}   {Str(e["position"])}   {Str(e["consultation"])}   {Str(e["teacher"])}   {Str(e["comment"])}"),
                "", $"Average mark: {Str(card["averageMark"])}%", $"Class position: {Str(card["classPosition"])}",
                $"Admin comment: {Str(card["adminComment"])}", "",
                .. notes.Select(n => $"{(Eq(n["type"], "0") ? "Good" : "Bad")} note: {Str(n["note"])}"),
                $"Class teacher's comment: {Str(card["classTeacherComment"])}"];
            return Results.Json(Convert.ToBase64String(Pdf.Render(lines)));
        });

        // Statistic of the posted marks (their percentages); a score of 0 is work not marked yet, as on the marks page.
        api.MapPost("marks/statistic", async (HttpRequest request) =>
        {
            var post = await Body(request) as JsonObject;
            var marks = (post?["marks"] as JsonArray ?? []).Where(x => Num(x?["score"]) != 0).Select(x => (int)Num(x?["percentage"])).ToList();
            return Results.Json(new JsonObject
            {
                ["count"] = marks.Count,
                ["average"] = marks.Count == 0 ? 0 : Math.Round(marks.Average(), 1),
                ["highest"] = marks.DefaultIfEmpty(0).Max(),
                ["lowest"] = marks.DefaultIfEmpty(0).Min(),
            });
        });

        // The CRUD shape of the rest: GET {res}[?k=v], GET {res}/{id}, GET {res}/{sub}[?k=v].
        IEnumerable<KeyValuePair<string, string>> Query(HttpRequest r) => r.Query.Select(q => KeyValuePair.Create(q.Key, q.Value.ToString()));
        api.MapGet("{res}", (string res, HttpRequest request) => List(res, store.Items(res).Where(x => Matches(x, Query(request)))));
        api.MapGet("{res}/{sub}", (string res, string sub, HttpRequest request) =>
        {
            if (res == "updates") return List(sub, store.Items(sub));
            if (request.Query.Count == 0 && store.Find(res, sub) is { } item) return Results.Json(store.View(res, item));
            if (!Regex.IsMatch(sub, "^[A-Za-z-]+$")) return Results.NotFound();
            var items = store.Items(res).Where(x => Matches(x, Query(request)));
            string? Q(string key) => request.Query[key].FirstOrDefault();

            // Yes/no, numbers, text and documents, by the shape of the path, computed from the store.
            switch (sub)
            {
                case "exists":
                    return Results.Json(store.Items(res).Any(x => Matches(x, Query(request), strict: true)));
                case "is-today-marked":
                    return Results.Json(store.Items(res).Any(x => Matches(x, Query(request), strict: true)
                        && DateTime.TryParse(Str(x["date"]), out var date) && date.Date == DateTime.Today));
                case "teacher-entries":
                    return Results.Json(items.Count());
                case "score":
                    return Results.Json(store.Items("teacherassessments").Where(x => Matches(x, Query(request), strict: true))
                        .Select(x => Num(x["score"])).DefaultIfEmpty(0).Average());
                case "pwd":
                    return store.Find(res, Q("id")) is { } owner ? Results.Text(Str(owner["password"])) : Results.NotFound();
                case "new-number":
                    var last = store.Items(res).Select(x => Regex.Match(Str(x["id"]) ?? "", @"^(.*?)(\d+)$")).Where(m => m.Success)
                        .MaxBy(m => long.Parse(m.Groups[2].Value));
                    var digits = last?.Groups[2].Value ?? "0";
                    return Results.Text(last?.Groups[1].Value + (long.Parse(digits) + 1).ToString(new string('0', digits.Length)));
                case "pdf-crit": // the work of the classes that the teacher teaches
                    return Results.Text(Convert.ToBase64String(Pdf.Render(Lines(store.Items(res)
                        .Where(x => Eq(store.Find("classes", Str(x["classId"]))?["teacherId"], Q("teacherId")))))));
            }
            if (sub.StartsWith("total-"))
                return Results.Json(store.Items(res).Count(x => sub switch
                {
                    "total-holidays" => Eq(x["isHoliday"], "true"),
                    "total-normal-days" => !Eq(x["isHoliday"], "true"),
                    _ => true,
                }));
            if (sub.Contains("html")) return Results.Content(Table(items), "text/html");
            if (!Singles.Contains(sub)) return List(res, items);
            return items.FirstOrDefault() is { } one ? Results.Json(store.View(res, one)) : Results.NotFound();
        });

        // POST {res}, {res}/put and other paths with a body add or edit (an array body: each item);
        // POST {res}/{id} and {res}/delete/{id} with no body (or JSON null) delete.
        api.MapPost("{**path}", async (string path, HttpRequest request) =>
        {
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var res = segments.FirstOrDefault() ?? "";
            var body = await Body(request);
            // A document of the posted body, or of the stored items of the resource when there is no body.
            IEnumerable<JsonObject> rows = body switch { JsonObject o => [o], JsonArray a => a.OfType<JsonObject>(), _ => store.Items(res) };
            if (path.EndsWith("pdf")) return Results.Json(Convert.ToBase64String(Pdf.Render(Lines(rows))));
            if (path.EndsWith("html")) return Results.Content(Table(rows), "text/html");
            switch (body)
            {
                case JsonArray array:
                    foreach (var x in array.OfType<JsonObject>()) store.Upsert(res, x);
                    return Result(true, $"Saved {array.Count} items.");
                case JsonObject post:
                    if (segments.Length > 1 && segments[1] == "put" && store.Find(res, Str(post["id"])) is null)
                        return Result(false, $"No item of {res} has Id {Str(post["id"])}.");
                    var (item, added) = store.Upsert(res, post);
                    return Result(true, added ? "Added." : "Edited.", item.DeepClone());
                case JsonValue:
                    return Result(false, "The body is not a JSON object or array.");
                default:
                    if (segments.Length == 2 || segments.Length == 3 && segments[1] == "delete")
                        return store.Delete(res, segments[^1]) ? Result(true, "Deleted.") : Result(false, $"No item of {res} has Id {segments[^1]}.");
                    return Result(true, "Done.");
            }
        });

        return app;
    }

    static IResult Result(bool isSuccess, string message, JsonNode? model = null) =>
        Results.Json(new JsonObject { ["isSuccess"] = isSuccess, ["message"] = message, ["model"] = model });

    static async Task<JsonNode?> Body(HttpRequest request)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        // Not JSON: given back as a string value, which no route takes as an item.
        try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
        catch (System.Text.Json.JsonException) { return JsonValue.Create(text); }
    }

    /// <summary>The items' values, one line each.</summary>
    static IEnumerable<string> Lines(IEnumerable<JsonObject> items) => items.SelectMany(x => x.Select(p => $"{p.Key}: {Str(p.Value)}"));

    /// <summary>An HTML table of the items: a header row of their property names, then a row an item.</summary>
    static string Table(IEnumerable<JsonObject> items)
    {
        var keys = items.SelectMany(x => x.Select(p => p.Key)).Distinct().ToList();
        string Row(string cell, IEnumerable<string?> values) => "<tr>" + string.Concat(values.Select(v => $"<{cell}>{WebUtility.HtmlEncode(v)}</{cell}>")) + "</tr>";
        return "<table>" + Row("th", keys) + string.Concat(items.Select(x => Row("td", keys.Select(k => Str(x[k]))))) + "</table>";
    }

    static string Day(JsonNode? date) => DateTime.TryParse(Str(date), out var d) ? d.ToString("dd/MM/yyyy") : "";
}
