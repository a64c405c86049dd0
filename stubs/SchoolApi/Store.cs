// Stand-in for the school's API server (which can't be had): its database, kept in memory as untyped JSON per resource.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SchoolApi;

/// <summary>One JSON array per resource (the first path segment: "students", "news", ...), seeded from a file.</summary>
public sealed partial class Store
{
    readonly Dictionary<string, JsonArray> data = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Reads the seed; date strings like "+5d", "-3d 10:00", "-20m" or "today 14:00" become dates relative to now.</summary>
    public Store(string seedPath)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedPath))!.AsObject();
        foreach (var (res, items) in seed)
            if (items is JsonArray array)
            {
                data[res] = (JsonArray)array.DeepClone();
                Resolve(data[res]);
            }
    }

    public JsonArray this[string res] => data.TryGetValue(res, out var a) ? a : data[res] = [];

    public IEnumerable<JsonObject> Items(string res) => this[res].OfType<JsonObject>();

    public JsonObject? Find(string res, string? id) => Items(res).FirstOrDefault(x => Eq(x["id"], id));

    /// <summary>True when every query value equals the item's property of that name (a key the item lacks is not a filter,
    /// unless <paramref name="strict"/>).</summary>
    public static bool Matches(JsonObject item, IEnumerable<KeyValuePair<string, string>> query, bool strict = false) =>
        query.All(q => TryGet(item, q.Key, out var v) ? Eq(v, q.Value) : !strict);

    public static bool TryGet(JsonObject item, string key, out JsonNode? value)
    {
        var p = item.FirstOrDefault(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
        value = p.Value;
        return p.Key != null;
    }

    public static bool Eq(JsonNode? node, string? value) => string.Equals(Str(node), value, StringComparison.OrdinalIgnoreCase);

    public static string? Str(JsonNode? node) =>
        node is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : node?.ToJsonString();

    public static double Num(JsonNode? node) => double.TryParse(Str(node), out var d) ? d : 0;

    /// <summary>Adds the item, or, when its Id is stored already, sets the posted properties on the stored one.</summary>
    public (JsonObject item, bool added) Upsert(string res, JsonObject posted)
    {
        TryGet(posted, "id", out var idNode);
        var id = Str(idNode);
        bool noId = id is null or "" or "0" or "null";
        if (!noId && Find(res, id) is { } stored)
        {
            foreach (var (key, value) in posted)
                stored[key] = value?.DeepClone();
            return (stored, false);
        }
        var item = new JsonObject { ["id"] = noId ? NewId(res, idNode) : idNode!.DeepClone() };
        foreach (var (key, value) in posted)
            if (!key.Equals("id", StringComparison.OrdinalIgnoreCase)) item[key] = value?.DeepClone();
        if (item.ContainsKey("dateAdded") && (Str(item["dateAdded"]) ?? "0001").StartsWith("0001"))
            item["dateAdded"] = Now();
        this[res].Add(item);
        return (item, true);
    }

    public bool Delete(string res, string id) => Find(res, id) is { } item && this[res].Remove(item);

    /// <summary>The next number, or a new string id when the resource's ids are strings.</summary>
    JsonNode NewId(string res, JsonNode? posted)
    {
        var ids = Items(res).Select(x => x["id"]).OfType<JsonValue>().ToList();
        bool strings = ids.Count > 0 ? ids.Any(x => x.GetValueKind() == JsonValueKind.String)
            : posted is JsonValue p && p.GetValueKind() == JsonValueKind.String;
        return strings ? JsonValue.Create(Guid.NewGuid().ToString("N")[..8])
            : JsonValue.Create(ids.Select(x => (long)Num(x)).DefaultIfEmpty(0).Max() + 1);
    }

    public static string Now() => DateTime.Now.ToString("s");

    /// <summary>Adds what the client's result types show: the form of a student (without the password), the subject and teacher of a class, ...</summary>
    public JsonObject View(string res, JsonObject item)
    {
        var v = (JsonObject)item.DeepClone();
        switch (res.ToLowerInvariant())
        {
            case "students":
                v["form"] = Find("forms", Str(v["formId"]))?.DeepClone() ?? new JsonObject();
                v.Remove("password");
                break;
            case "classes":
                v["form"] = Find("forms", Str(v["formId"]))?.DeepClone();
                v["subject"] = Find("subjects", Str(v["subjectId"]))?.DeepClone();
                v["teacher"] = Teacher(Str(v["teacherId"]));
                break;
            case "consultations" or "news" or "teacherprofiles":
                v["teacher"] = Teacher(Str(v["teacherId"]));
                break;
            case "assignments":
                v["class"] = Find("classes", Str(v["classId"])) is { } c ? View("classes", c) : null;
                break;
            case "meetings":
                v["class"] = Find("classes", Str(v["classId"]))?["name"]?.DeepClone();
                break;
            case "marks":
                var work = Find("work", Str(v["workId"]));
                v["work"] = work?.DeepClone();
                var possible = Num(work?["possibleMark"]);
                v["percentage"] = possible > 0 ? (int)Math.Round(Num(v["score"]) * 100 / possible) : 0;
                break;
        }
        return v;
    }

    /// <summary>A teacher as the client's TeacherDto (no password).</summary>
    JsonObject? Teacher(string? id) =>
        Find("teachers", id) is { } t ? new JsonObject { ["id"] = t["id"]?.DeepClone(), ["name"] = t["name"]?.DeepClone() } : null;

    static void Resolve(JsonNode? node)
    {
        if (node is JsonObject o)
            foreach (var key in o.Select(x => x.Key).ToList())
            {
                if (Date(o[key]) is { } date) o[key] = date; else Resolve(o[key]);
            }
        else if (node is JsonArray a)
            for (int i = 0; i < a.Count; i++)
            {
                if (Date(a[i]) is { } date) a[i] = date; else Resolve(a[i]);
            }
    }

    static string? Date(JsonNode? node)
    {
        if (node is not JsonValue v || v.GetValueKind() != JsonValueKind.String || RelativeDate().Match(v.GetValue<string>()) is not { Success: true } m)
            return null;
        var now = DateTime.Now;
        var date = !m.Groups[2].Success ? now : m.Groups[3].Value switch
        {
            "d" => now.AddDays(int.Parse(m.Groups[2].Value)),
            "h" => now.AddHours(int.Parse(m.Groups[2].Value)),
            _ => now.AddMinutes(int.Parse(m.Groups[2].Value)),
        };
        if (m.Groups[4].Success) date = date.Date.AddHours(int.Parse(m.Groups[4].Value)).AddMinutes(int.Parse(m.Groups[5].Value));
        return date.ToString("s");
    }

    [GeneratedRegex(@"^(today|([+-]\d+)([dhm]))(?: (\d{1,2}):(\d{2}))?$")]
    private static partial Regex RelativeDate();
}
