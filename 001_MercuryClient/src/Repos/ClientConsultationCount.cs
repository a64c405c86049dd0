/*
 * Reads and writes consultation counts through the shared Data.Client under consultationcounts.
 * Single adds are posted, edits and bulk adds are put, and deletes post a null body to the id
 * path. Reads go by id, by declaration, or by student, class and exam. The student lookup differs
 * from the rest by turning any failure into null.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientConsultationCount : IConsultationCount
    {
        Data.Client data;
        const string url = "consultationcounts";

        public ClientConsultationCount(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(ConsultationCountPost consultationCount)
        {
            return await data.PostAsync(url, consultationCount);
        }

        public async Task<OperationResult> DeleteAsync(long id)
        {
            return await data.PostAsync($"{url}/{id}", null);
        }

        public async Task<OperationResult> EditAsync(ConsultationCountPost consultationCount)
        {
            return await data.PutAsync("consultationcounts/put", consultationCount);
        }

        /// <summary>
        /// Returns the client's task directly instead of awaiting it, so the caller awaits the same
        /// work.
        /// </summary>
        public Task<IEnumerable<ConsultationCountResult>> GetAllAsync(long declarationId)
        {
            return data.GetAsync<IEnumerable<ConsultationCountResult>>($"{url}/declaration-counts?declarationId={declarationId}");
        }

        public Task<ConsultationCountResult> GetCountAsync(long id)
        {
            return data.GetAsync<ConsultationCountResult>($"{url}/{id}");
        }

        public async Task<OperationResult> AddBulkAsync(IEnumerable<ConsultationCountPost> counts)
        {
            return await data.PutAsync("consultationcounts/bulk", counts);
        }

        public async Task<ConsultationCountResult?> GetCountAsync(string studentId, string classId, long examId)
        {
            // Every exception from the call is caught, so a failed request and a null response
            // both reach the caller as null.
            try
            {
                return await data.GetAsync<ConsultationCountResult>($"{url}/student-count?studentId={Uri.EscapeDataString(studentId)}&classId={Uri.EscapeDataString(classId)}&examId={examId}");
            }
            catch
            {
                return null;
            }
        }
    }
}
