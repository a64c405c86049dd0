/*
 * Serves school assignments to the client by calling the server through Client and caching the
 * full list in State.Assignments. Read methods load that list once, when it is null, and then
 * filter it in memory. GetUnansweredAssignmentsAsync and GetAssignmentAsync always go straight to
 * the server. Upload, update and delete call the server and, on success, reload the cached list.
 * State.Id and State.IsAdmin must be set before the first load, because they choose which
 * assignments the server returns.
 */
using KadSchooling;
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;

namespace MercuryClient.Data
{
    /// <summary>
    /// The cache lives in the supplied State, so any other code holding the same State sees each
    /// reload.
    /// </summary>
    public class ClientAssignment(Client client, State state) : IAssignment
    {
        private readonly Client _client = client;
        private readonly State _state = state;
        private const string url = "assignments";
        public async Task<IEnumerable<AssignmentDto>> GetFormAssignmentsAsync(string formId)
        {

            // Null means the list has not been loaded yet; an empty list is kept as it is and does
            // not trigger another fetch.
            _state.Assignments ??= await GetAssignmentsAsync();
            return _state.Assignments?.Where(x=>x.Class.FormId == formId).ToList() ?? [];
        }
        public async Task<IEnumerable<AssignmentDto>> GetDueAsync(string? studentId = null)
        {

           _state.Assignments ??= await GetAssignmentsAsync();
            // Keeps assignments due within the next 30 days. One due in 10 days is kept; one due
            // in 31 days, or one already past due, is dropped.
            return _state.Assignments?.Where(x =>  (x.DueDate - DateTime.Now).TotalDays <= 30 && x.DueDate > DateTime.Now).ToList() ?? [];
        }
        public async Task<IEnumerable<AssignmentDto>> GetAssignmentsAsync()
        {
            // Always calls the server and does not fill the cache; callers assign the result to
            // State themselves.
            return await GetLocalAssignmentsAsync(_state.Id, _state.IsAdmin);
        }
        public async Task<AssignmentDto?> GetLocalAssignmentAsync(long id)
        {
            _state.Assignments ??= await GetAssignmentsAsync();
            return _state.Assignments?.FirstOrDefault(x => x.Id == id);
        }
        public async Task<IEnumerable<AssignmentDto>> GetAssignmentsAsync(string classId)
        {
            if(_state.Assignments == null)
                _state.Assignments = await GetAssignmentsAsync();
            return _state.Assignments?.Where(x => x.ClassId == classId).ToList() ?? [];
        }

        public async Task<IEnumerable<AssignmentDto>> GetSubjectAssignmentsAsync(string subjectId)
        {
             _state.Assignments ??= await GetAssignmentsAsync();
            // Matches subjectId against ClassId and returns a deferred query over the cached list,
            // not a copied list.
            return _state.Assignments?.Where(x=> x.ClassId == subjectId) ?? [];
        }
        public async Task<IEnumerable<AssignmentDto>?> GetUnansweredAssignmentsAsync(string studentId)
        {
            return await _client.GetAsync<IEnumerable<AssignmentDto>>("assignments/unanswered?studentId=" + studentId);
        }
        public async Task<Assignment?> GetAssignmentAsync(long id)
        {
            return await _client.GetAsync<Assignment>($"{url}/{id}");
        }
        public async Task<OperationResult> UploadAsync(AssignmentPost assignment)
        {
            var added = await _client.PostAsync(url, assignment);
            // Reloads only when the post succeeded and the server returned a model.
            if (added.IsSuccess && added.Model is not null)
            {
                _state.Assignments = null;
                _state.Assignments = await GetAssignmentsAsync();
            }
            return added;
        }
        public async Task<OperationResult> UpdateAsync(AssignmentPost assignment)
        {
            var updated = await _client.PutAsync("assignments/put", assignment);
            if (updated.IsSuccess)
            {
                _state.Assignments = null;
                _state.Assignments = await GetAssignmentsAsync();
            }
            return updated;
        }
        public async Task<OperationResult> DeleteAsync(long id)
        {
            // Deletion is sent as a POST with no body to the assignment's id path.
            var deleted = await _client.PostAsync($"{url}/{id}", null);
            if (deleted.IsSuccess)
            {
                _state.Assignments = null;
                _state.Assignments = await GetAssignmentsAsync();
            }
            return deleted;
        }
        public async Task<bool> ExistsAsync(string name, string classId)
        {
            _state.Assignments ??= await GetAssignmentsAsync();
            // Name and class id are compared ignoring case under the current culture; the result
            // is false if the list is still null.
            return _state.Assignments?.Where(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase) && x.ClassId.Equals(classId, StringComparison.CurrentCultureIgnoreCase)).Any() ?? default;
        }

        public async Task<IEnumerable<AssignmentDto>> GetLocalAssignmentsAsync(string teacherId, bool isAdmin)
        {
            // isAdmin is written into the query as True or False.
            return await _client.GetAsync<IEnumerable<AssignmentDto>>($"{url}/local-data?teacherId={teacherId}&isAdmin={isAdmin}");
        }
    }
}
