/*
 * Caches per-type lists in browser localStorage through JS interop, keyed by the type name made
 * plural. GetAllAsync is the entry point for list data: it returns the stored JSON if present, and
 * otherwise fetches from a type-specific server route, stores the result and returns it. Add, edit
 * and delete read the whole list through GetAllAsync, change it with DataOperations and write the
 * whole list back. SaveAsync, GetValueAsync and RemoveAsync handle a single value under the bare
 * type name, a key separate from the plural list key.
 */
using Microsoft.JSInterop;
using KadSchooling.Models;
using System.Text.Json;
using KadSchooling.Models.Security;
using KadSchooling.Services;
using MercuryClient;
using KadSchooling.Dtos;

namespace MercuryClient.Data;

//This class will save the data to local browser storage
public class LocalDb<T>
{
    Client _client;

    IJSRuntime _js;
    KadSchooling.Dtos.State _state;
    public LocalDb(Client client, IJSRuntime js, KadSchooling.Dtos.State State)
    {
        _client = client;
        _js = js;
        _state = State;

    }


    private async Task SaveAllAsync(IEnumerable<T> values)
    {
        var json = JsonSerializer.Serialize(values);
        var name = GetName();
        await _js.InvokeVoidAsync("localStorage.setItem", name, json);
    }
    public async Task AddAsync(T item)
    {
        // If no list can be read or fetched, the item is not stored at all.
        var current = await GetAllAsync();
        if (current != null)
        {
            var newItems = current.ToList();
            newItems.Add(item);
            var json = JsonSerializer.Serialize(newItems);
            var name = GetName();
            await _js.InvokeVoidAsync("localStorage.setItem", name, json);
        }

    }
    //This just clears all the data that is created locally
    //Next time local data will be created and handled by new live data
    //from server
    public async Task RefreshAsync()
    {
        var names = new List<string>();
        // Only the listed types are cleared; the next GetAllAsync for each of them refetches from
        // the server.
        names.Add(GetName(typeof(Meeting)));
        names.Add(GetName(typeof(Mark)));
        names.Add(GetName(typeof(AssignmentDto)));
        names.Add(GetName(typeof(Class)));
        names.Add(GetName(typeof(Exam)));
        names.Add(GetName(typeof(KadSchooling.Models.Form)));
        names.Add(GetName(typeof(NewsDto)));
        names.Add(GetName(typeof(StudentDto)));
        names.Add(GetName(typeof(Subject)));
        names.Add(GetName(typeof(Work)));
        foreach (var name in names) {
            
            await _js.InvokeVoidAsync("localStorage.removeItem", name);
        }
    }
    static string GetName(Type type)
    {
        // Names ending in s get "es" and others get "s": Class becomes Classes and Mark becomes
        // Marks.
        if (type.Name.EndsWith('s'))
        {
            return $"{type.Name}es";
        }
        else
        {
            return $"{type.Name}s";
        }
    }
    static string GetName()
    {
        var type = typeof(T);
        if (type.Name.EndsWith('s'))
        {
            return $"{type.Name}es";
        }
        else
        {
            return $"{type.Name}s";
        }
    }
    public async Task<T?> GetAsync(Object id)
    {
        var items = await GetAllAsync();
        if (items != null)
        {
            return DataOperations<T>.Find(id, items);
        }
        return default;
    }
    public async Task<IEnumerable<T>?> GetAllAsync()
    {
        var type = typeof(T);
        var name = type.Name.EndsWith("s") ? $"{type.Name}es" : $"{type.Name}s";
        var localData = await _js.InvokeAsync<string>("localStorage.getItem", name);
        // The string "null" counts as missing: when a fetch fails, the null result is saved as the
        // JSON text null, and this check makes the next call fetch again.
        if (localData != null && localData != "null")
        {

            return JsonSerializer.Deserialize<IEnumerable<T>>(localData);
        }
        var path = GetUrl();
        var recent = await _client.GetAsync<IEnumerable<T>>(path ?? "");
        await SaveAllAsync(recent);
        return recent;
    }
    string? GetUrl()
    {
        Type type = typeof(T);
        switch (type)
        {
            // Routes for marks, meetings, assignments, classes and work include the teacher id
            // from state, but the storage key does not, so a changed id reuses the stored list
            // until RefreshAsync removes it.
            case Type t when t == typeof(Mark):
                return $"marks/local-data?teacherId={_state.Id}";
            case Type t when t == typeof(Meeting):
                return $"meetings/local-data?teacherId={_state.Id}";
            case Type t when t == typeof(AssignmentDto):
                return $"assignments/local-data?teacherId={_state.Id}";
            case Type t when t == typeof(Class):
                return $"klasses/local-data?teacherId={_state.Id}";
            case Type t when t == typeof(Exam):
                return $"exams/local-data";
            case Type t when t == typeof(KadSchooling.Models.Form):
                return $"forms/local-data";
            case Type t when t == typeof(NewsDto):
                return $"news/local-data";
            case Type t when t == typeof(StudentDto):
                return $"students/local-data";
            case Type t when t == typeof(Work):
                return $"work/local-data?teacherId={_state.Id}";
            case Type t when t== typeof(Subject):
                return $"subjects";
            case Type t when t == typeof(TeacherDto):
                return $"teachers";

        }
        // A type without a case gets an empty route, which resolves to the bare /api/ path.
        return "";
    }

    


    public async Task DeleteAsync(Object id)
    {
        var items = await GetAllAsync();
        if (items != null)
        {
            // Nothing is written back when no item has the given id.
            var item = DataOperations<T>.Find(id, items);
            if (item != null)
            {
                var newItems = DataOperations<T>.Delete(id, items);
                var json = JsonSerializer.Serialize(newItems);
                var name = GetName();
                await _js.InvokeVoidAsync("localStorage.setItem", name, json);
            }
        }
    }
    public async Task EditAsync(T item)
    {
        var items = await GetAllAsync();
        if(items != null)
        {
            // The list is written back even when no item matched, in which case it is unchanged.
            var newItems = DataOperations<T>.Edit(item, items);
            var json = JsonSerializer.Serialize(newItems);
            var name = GetName();
            await _js.InvokeVoidAsync("localStorage.setItem", name, json);
        }
    }
    public async Task SaveAsync(T item)
    {
        var json = JsonSerializer.Serialize(item);
        // The key is the bare type name, such as Mark, so it differs from the plural list key
        // Marks.
        var name = typeof(T).Name;
        await _js.InvokeVoidAsync("localStorage.setItem", name, json);

    }
    public async Task<T?> GetValueAsync()
    {
        var name = typeof(T).Name;
        var jsonItem = await _js.InvokeAsync<string>("localStorage.getItem", name);
        if (jsonItem != null && jsonItem != "null")
        {
            return JsonSerializer.Deserialize<T>(jsonItem);
        }
        return default;
    }
    public async Task RemoveAsync()
    {
        var name = typeof(T).Name;
        await _js.InvokeVoidAsync("localStorage.removeItem", name);
    }
}
