/*
 * Checks the list helpers and the local-storage cache. DataOperations works on lists of items
 * matched by Id and returns new lists. LocalDb reads a type's key from local storage and, on a
 * miss, fetches the type's local-data URL through the client and stores the result. The LocalDb
 * tests share one FakeStorage and one FakeHandler per test, and the handler always answers with a
 * single exam of Id 7.
 */
using System.Net;
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Data;

namespace Mercury.Tests;

public class DataOperationsTests
{
    /// <summary>
    /// Two items share Id 2 on purpose, so the tests can tell which of them an operation picks.
    /// </summary>
    static List<Exam> Exams() => [new() { Id = 1, Description = "Term 1" }, new() { Id = 2, Description = "Term 2" }, new() { Id = 2, Description = "Copy" }];

    [Fact]
    public void Add_returns_a_new_list_and_adds_nothing_to_a_null_list()
    {
        var exams = Exams();

        var added = DataOperations<Exam>.Add(new Exam { Id = 3 }, exams);

        Assert.Equal([1L, 2, 2, 3], added.Select(x => x.Id));
        // The source list still holds its three items, so Add builds a new list instead of
        // appending in place.
        Assert.Equal(3, exams.Count);
        Assert.Empty(DataOperations<Exam>.Add(new Exam { Id = 3 }, null!));
    }

    [Fact]
    public void Edit_moves_a_detached_copy_of_the_item_to_the_end_and_ignores_an_unknown_id()
    {
        var edit = new Exam { Id = 1, Description = "Term 1 (moved)" };

        var edited = DataOperations<Exam>.Edit(edit, Exams()).ToList();
        // Changing the argument after the call must not reach the edited list.
        edit.Description = "changed later";

        Assert.Equal([2L, 2, 1], edited.Select(x => x.Id));
        Assert.Equal("Term 1 (moved)", edited[^1].Description);
        // Id 9 matches nothing, so all three items come back in their first order.
        Assert.Equal(["Term 1", "Term 2", "Copy"], DataOperations<Exam>.Edit(new Exam { Id = 9 }, Exams()).Select(x => x.Description));
    }

    [Fact]
    public void Delete_removes_only_the_first_item_with_the_id()
    {
        Assert.Equal(["Term 1", "Copy"], DataOperations<Exam>.Delete(2L, Exams()).Select(x => x.Description));
    }

    [Fact]
    public void Find_needs_the_exact_id_type()
    {
        Assert.Equal("Term 2", DataOperations<Exam>.Find(2L, Exams())!.Description);
        // An int 2 finds nothing: Id is a long, and the match needs the same boxed type.
        Assert.Null(DataOperations<Exam>.Find(2, Exams()));
        Assert.Null(DataOperations<Exam>.Find((object?)null, Exams()));
    }
}

public class LocalDbTests
{
    readonly FakeStorage storage = new();
    readonly FakeHandler handler = new(_ => (HttpStatusCode.OK, "[{\"id\":7,\"description\":\"Mocks\"}]"));

    /// <summary>
    /// Each call builds a fresh LocalDb, with one State for the client and a separate one for the
    /// cache.
    /// </summary>
    LocalDb<T> Db<T>() => new(new Client(new HttpClient(handler), new State()), storage, new State());

    [Fact]
    public async Task A_hit_reads_local_storage_and_sends_nothing()
    {
        storage.Items["Exams"] = "[{\"Id\":5,\"Description\":\"Finals\"}]";

        var exams = await Db<Exam>().GetAllAsync();

        Assert.Equal("Finals", Assert.Single(exams!).Description);
        Assert.Empty(handler.Sent);
    }

    [Fact]
    public async Task A_miss_or_the_null_text_fetches_the_type_url_and_stores_the_list()
    {
        // The stored text "null" counts as a miss, just like an absent key.
        storage.Items["Exams"] = "null";

        var exams = await Db<Exam>().GetAllAsync();

        Assert.Equal(7, Assert.Single(exams!).Id);
        Assert.EndsWith("/api/exams/local-data", handler.Sent[0].Request.RequestUri!.ToString());
        // The server's camel-case "id" is written back to storage in Pascal case.
        Assert.Contains("\"Id\":7", storage.Items["Exams"]);
    }

    [Fact]
    public async Task Lists_use_the_plural_key_single_values_the_type_name_and_refresh_clears_lists()
    {
        // A stored empty list counts as a hit, so Class reads as empty and the handler, whose
        // answer would give one item, is not called.
        storage.Items["Classes"] = "[]";
        var db = Db<StudentDto>();

        await db.SaveAsync(new StudentDto { Id = "S1" });
        Assert.Equal("S1", (await db.GetValueAsync())!.Id);
        Assert.Empty((await Db<KadSchooling.Models.Security.Class>().GetAllAsync())!);

        await db.RefreshAsync();
        // Refresh removed the Classes list but kept the single StudentDto value.
        Assert.Equal(["StudentDto"], storage.Items.Keys);
        await db.RemoveAsync();
        Assert.Null(await db.GetValueAsync());
    }
}
