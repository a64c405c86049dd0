/*
 * Filters and lookups all run in memory over the list from GetAllAsync. That list comes from
 * State.Forms when it is set and otherwise from forms/local-data. A read that has to fetch never
 * stores its result, so only the write methods fill State.Forms. Per-teacher Form models are
 * cached separately in State.TeacherForms, together with the id of the teacher they belong to.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

/// <summary>
/// Reads the form list from State.Forms when it is set. Each successful write reloads that cache.
/// </summary>
public class ClientForm : IForm
{
    private readonly Client _client;
    private readonly State _state;
    private const string url = "forms";

    public ClientForm(Client client, State state)
    {
        _client = client;
        _state = state;
    }

    public async Task<IEnumerable<FormResult>> GetFormsAsync(string teacherId)
    {
        var forms = await GetAllAsync();
        // Teacher ids are compared ignoring case under the current culture, so "T01" matches
        // "t01". ToList gives the caller a fixed snapshot.
        return forms?.Where(x => x.TeacherId.Equals(teacherId, StringComparison.CurrentCultureIgnoreCase)).ToList() ??
               new List<FormResult>();
    }

    public async Task<IEnumerable<FormResult>> GetAllAsync()
    {
        // A fetched list is not written back to State.Forms, so every call goes to the server
        // again while the cache is empty. A null reply becomes an empty array.
        var forms = _state.Forms ?? await GetLocalFormsAsync();
        return forms ?? Array.Empty<FormResult>();
    }

    public async Task<IEnumerable<FormResult>> GetLocalFormsAsync()
    {
        return await _client.GetAsync<IEnumerable<FormResult>>("forms/local-data");
    }

    public async Task<IEnumerable<FormResult>> GetAllAsync(bool activeOnly)
    {
        // With activeOnly true, a list of three forms where one is inactive yields two.
        var forms = _state.Forms ?? await GetAllAsync();
        // With activeOnly false, inactive forms are listed too.
        return forms?.Where(x => !activeOnly || x.IsActive) ?? Array.Empty<FormResult>();
    }

    public async Task<OperationResult> AddAsync(FormPost item)
    {
        var added = await _client.PostAsync(url, item);
        // On success with a model, the list is reloaded from forms/local-data and stored, so the
        // next reads include the new form.
        if (added.IsSuccess && added.Model is not null)
        {
            // to trigger loading of forms
            _state.Forms = await GetLocalFormsAsync();
        }

        return added;
    }

    public async Task<OperationResult> DeleteAsync(string id)
    {
        var deleted = await _client.PostAsync($"{url}/{id}", null);
        // Deletion is a POST to forms/{id} with no body, and it reloads the cache on IsSuccess
        // alone.
        if (deleted.IsSuccess)
        {
            // to trigger loading of forms
            _state.Forms = await GetLocalFormsAsync();
        }

        return deleted;
    }

    public async Task<OperationResult> EditAsync(FormPost item)
    {
        var edited = await _client.PutAsync("forms/put", item);
        if (edited.IsSuccess && edited.Model is not null)
        {
            // to trigger the loading of forms
            _state.Forms = await GetLocalFormsAsync();
        }

        return edited;
    }

    public async Task<FormResult> GetFormAsync(string id)
    {
        var forms = await GetAllAsync();
        // String == is ordinal and case-sensitive, so "f1" does not match "F1". The result is null
        // when no form has the id.
        return forms.FirstOrDefault(x => x.Id == id);
    }

    public async Task<IEnumerable<FormResult>> GetFormDtosAsync()
    {
        return await GetAllAsync();
    }

    public async Task<IEnumerable<Form>> GetLocalFormsAsync(string teacherId)
    {
        // The cache holds one teacher's forms; another teacher's id fetches them again.
        if (_state.TeacherForms == null || _state.TeacherFormsTeacherId != teacherId)
        {
            // Both fields are set together so that the stored id always names the owner of the
            // cached list. Calls for teachers A, B, then B fetch twice and reuse the list on the
            // third call.
            _state.TeacherForms = await _client.GetAsync<IEnumerable<Form>>($"forms/teacher-streams?teacherId={teacherId}");
            _state.TeacherFormsTeacherId = teacherId;
        }
        return _state.TeacherForms;
    }
}
