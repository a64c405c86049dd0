/*
 * Wraps the timesheets routes of the shared Data.Client behind ITime. Each method builds a
 * relative path under "timesheets", makes one Data.Client call with it and returns that call's
 * result unchanged. Requests are added with a POST body and removed by id in the path. Registers
 * are edited with a PUT body and read back by teacher, by date, for today or in full.
 */
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.Timesheet.Models;

namespace MercuryClient.Repos
{
    public class ClientTimesheet : ITime
    {
        private Data.Client _client;
        const string url = "timesheets";

        public ClientTimesheet(Data.Client client)
        {
            _client = client;
        }

        public async Task<OperationResult> AddAsync(TimeRequestPost request)
        {
            return await _client.PostAsync($"{url}/add-request", request);
        }

        public async Task<OperationResult> DeleteAsync(long id)
        {
            return await _client.DeleteAsync($"{url}/delete-request/{id}");
        }

        public async Task<OperationResult> EditAsync(TimeRegister register)
        {
            return await _client.PutAsync($"{url}/edit-register", register);
        }

        public async Task<List<TimeRegister>> GetRegistersAsync(string teacherId)
        {
            return await _client.GetAsync<List<TimeRegister>>($"{url}/teacher-registers?teacherId={teacherId}");
        }

        public async Task<List<TimeRegister>> GetRegistersAsync(DateTime date)
        {
            // The date goes through Data.Client.GetJsonDate, so this query carries its date in the
            // same form as the dated routes in the other repositories.
            var d = Data.Client.GetJsonDate(date);
            return await _client.GetAsync<List<TimeRegister>>($"{url}/date-registers?date={d}");
        }

        public async Task<List<TimeRegister>> GetRegistersAsync()
        {
            return await _client.GetAsync<List<TimeRegister>>(url);
        }

        public async Task<TimeRegister> GetRegisterTodayAsync(string teacherId)
        {
            return await _client.GetAsync<TimeRegister>($"{url}/register-today?teacherId={teacherId}");
        }

        public async Task<List<TimeRequest>> GetRequestsAsync()
        {
            return await _client.GetAsync<List<TimeRequest>>($"{url}/requests");
        }
    }
}
