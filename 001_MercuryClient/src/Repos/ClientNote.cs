/*
 * Forwards behaviour note operations to the "behaviournotes" routes of the shared Client. It
 * covers add, edit, delete and bulk entry. It also looks notes up by id, by form and exam, and by
 * student and exam, and gives an admin listing. Nothing is cached, and results are returned as
 * received.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientNote : IBehaviourNote
{
    private readonly Client _client;
    private const string url = "behaviournotes";

    public ClientNote(Client client)
    {
        _client = client;
    }

    public async Task<OperationResult> AddAsync(BehaviourNotePost note)
    {
        return await _client.PostAsync(url, note);
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        // Deletion is a POST to behaviournotes/{id} with a null body.
        return await _client.PostAsync($"{url}/{id}", null);
    }

    public async Task<OperationResult> EditAsync(BehaviourNotePost note)
    {
        return await _client.PutAsync("behaviournotes/put", note);
    }

    public async Task<BehaviourNoteResult> GetBehaviourNoteAsync(long id)
    {
        return await _client.GetAsync<BehaviourNoteResult>($"{url}/{id}");
    }

    public async Task<IEnumerable<BehaviourNoteResult>> GetBehaviourNotesAsync(string formId, long examId)
    {
        // Query parameters are named, so their order in the URL need not match the order in the
        // method signature.
        return await _client.GetAsync<IEnumerable<BehaviourNoteResult>>($"{url}?examId={examId}&formId={formId}");
    }

    public async Task<IEnumerable<BehaviourNoteResult>> GetStudentNotesAsync(string studentId, long examId)
    {
        return await _client.GetAsync<IEnumerable<BehaviourNoteResult>>(
            $"{url}/student-notes?examId={examId}&studentId={studentId}");
    }

    /// <summary>
    /// GetAll takes examId before formId, the reverse of GetBehaviourNotesAsync. It returns
    /// AdminBehaviourNote items from the admin-notes route.
    /// </summary>
    public async Task<IEnumerable<AdminBehaviourNote>> GetAll(long examId, string formId)
    {
        return await _client.GetAsync< IEnumerable<AdminBehaviourNote>>($"{url}/admin-notes?examId={examId}&formId={formId}");
    }

    public async Task<OperationResult> AddBulkAsync(IEnumerable<BehaviourNotePost> postNotes)
    {
        // The list of notes goes by PutAsync to behaviournotes/bulk, with one OperationResult for
        // the batch.
        return await _client.PutAsync("behaviournotes/bulk", postNotes);
    }
}
