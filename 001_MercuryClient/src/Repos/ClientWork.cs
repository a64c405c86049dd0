/*
 * Serves the "work" routes through Data.Client, implementing IWork, and keeps the signed-in
 * teacher's work list cached in the shared State. GetTeacherWorkAsync fills State.Work only when
 * it is null. AddAsync, DeleteAsync and EditAsync each clear it after a successful call and refill
 * it for State.Id, so later reads see the change. GetWorkByClassAsync without dates filters that
 * cached list in memory. The admin, PDF, dated and performance reads call Data.Client directly,
 * with dates formatted by Client.GetJsonDate.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos
{
    public class ClientWork : IWork
    {
        private Data.Client _client;

        private State _state;

        private const string url = "work";

        public ClientWork(Data.Client client, State state)
        {
            _client = client;
            _state = state;
        }

        public async Task<OperationResult> AddAsync(WorkPost work)
        {
            var added = await _client.PostAsync(url, work);
            if (added.IsSuccess)
            {
                // Clearing first is required because GetTeacherWorkAsync only fetches when
                // State.Work is null, so without this step the old list would come back. A failed
                // post leaves the cache untouched.
                _state.Work = null;
                _state.Work = await GetTeacherWorkAsync(_state.Id);
            }
            return added;
        }

        public async Task<OperationResult> DeleteAsync(string id)
        {
            // The id goes in the path and no body is sent, and after success the cache is rebuilt
            // the same way as after an add.
            var deleted = await _client.PostAsync($"{url}/{id}");
            if (deleted.IsSuccess)
            {
                _state.Work = null;
                _state.Work = await GetTeacherWorkAsync(_state.Id);
            }
            return deleted;
        }

        public async Task<OperationResult> EditAsync(WorkPost work)
        {
            var edited = await _client.PutAsync($"{url}/put", work);
            if (edited.IsSuccess)
            {
                _state.Work = null;
                _state.Work = await GetTeacherWorkAsync(_state.Id);
            }
            return edited;
        }

        /// <summary>
        /// When State.Work is null, this reads local-data for the given teacherId without storing
        /// the result. When it is set, the cached list is returned whatever teacherId is passed.
        /// </summary>
        public async Task<IEnumerable<Work>> GetLocalWorkAsync(string teacherId)
        {
            if (_state.Work == null)
            {
                return await _client.GetAsync<IEnumerable<Work>>($"{url}/local-data?teacherId={teacherId}");
            }
            return _state.Work;
        }

        public async Task<string> GetPdfAsync(string userId, string teacherId, DateTime openingDate, DateTime closingDate)
        {
            var o = Client.GetJsonDate(openingDate);
            var c = Client.GetJsonDate(closingDate);

            return await _client.GetAsync<string>
                ($"{url}/pdf-crit?userId={userId}&teacherId={teacherId}&openingDate={o}&closingDate={c}");
        }

        public async Task<AdminStandard> GetStandardAsync(string subjectId, string teacherId, int level, DateTime opening, DateTime closing)
        {
            var o = Client.GetJsonDate(opening);
            var c = Client.GetJsonDate(closing);
            return await _client.GetAsync<AdminStandard>
                ($"{url}/admin-standard?subjectId={subjectId}&" +
                $"teacherId={teacherId}&level={level}&opening={o}&closing={c}");
        }

        public async Task<AdminVariance> GetVarianceAsync(string classId, DateTime opening, DateTime closing)
        {
            var o = Client.GetJsonDate(opening);
            var c = Client.GetJsonDate(closing);
            return await _client.GetAsync<AdminVariance>
                ($"{url}/admin-variance?classId={classId}&" +
                $"opening={o}&closing={c}");
        }

        public async Task<IEnumerable<TeacherWorkCheck>> GetWork(string teacherId)
        {
            return await _client.GetAsync<IEnumerable<TeacherWorkCheck>>($"{url}/admin-work?teacherId={teacherId}");
        }

        public async Task<IEnumerable<TeacherWorkCheck>> GetWork(string teacherId, DateTime openingDate, DateTime closingDate)
        {
            var o = Client.GetJsonDate(openingDate);
            var c = Client.GetJsonDate(closingDate);

            return await _client.GetAsync<IEnumerable<TeacherWorkCheck>>
                ($"{url}/admin-dated-work?teacherId={teacherId}&openingDate={o}&closingDate={c}");
        }

        public async Task<WorkResult> GetWorkAsync(string id)
        {
            return await _client.GetAsync<WorkResult>($"{url}/{id}");
        }

        public async Task<IEnumerable<Work>> GetWorkByClassAsync(string classId)
        {
            // This works on the cache for State.Id, not on a class route. With three cached items
            // of which one has ClassId "A", passing "A" yields that one item. A null cache first
            // triggers a teacher-work fetch.
            return (await GetTeacherWorkAsync(_state.Id)).Where(x => x.ClassId == classId);
        }

        public async Task<IEnumerable<ScheduleWork>> GetWorkByClassAsync(string classId, DateTime openingDate, DateTime closingDate)
        {
            var o = Client.GetJsonDate(openingDate);
            var c = Client.GetJsonDate(closingDate);

            return await _client.GetAsync<IEnumerable<ScheduleWork>>
                ($"{url}/dated-class-work?classId={classId}&openingDate={o}&closingDate={c}");
        }

        public async Task<PerformanceCheck> GetPerformanceCheckAsync(string formId, DateTime opening, DateTime closing)
        {
            var o = Client.GetJsonDate(opening);
            var c = Client.GetJsonDate(closing);

            return await _client.GetAsync<PerformanceCheck>
                ($"{url}/performance-check?formId={formId}&" +
                $"opening={o}&closing={c}");
        }

        /// <summary>
        /// The given PerformanceCheck is sent as the payload, and the reply is deserialised as a
        /// byte array.
        /// </summary>
        public async Task<byte[]> GetPeformanceCheckPdfAsync(PerformanceCheck check)
        {
            return await _client.GetAsPutAsync<byte[]>($"{url}/performance-check-pdf", check);
        }

        public async Task<List<Work>> RecoverAsync()
        {
            // This uses GetAsPutAsync with no payload and returns the List<Work> it reads.
            // State.Work is not updated here.
            return await _client.GetAsPutAsync<List<Work>>($"{url}/recover");
        }

        public async Task<IEnumerable<Work>> GetTeacherWorkAsync(string teacherId)
        {
            // Because of ??=, teacherId only matters on the first fill. Once the list is cached,
            // the same list is returned for any id until a write clears it.
            _state.Work ??= await _client.GetAsync<IEnumerable<Work>>($"{url}/teacher-work?teacherId={teacherId}");
            return _state.Work;
        }
    }
}
