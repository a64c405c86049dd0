/*
 * Maps IAnswer calls onto the shared Data.Client under the answers path. New answers are posted
 * and edits are put to answers/put. Reads go by answer id, by assignment, or by student and
 * assignment. No state is kept between calls, and each method makes one call and returns the
 * client's result.
 */
using KadSchooling.Models;

namespace MercuryClient.Repos
{
    public class ClientAnswer : KadSchooling.Interfaces.IAnswer
    {
        Data.Client data;
        const string url = "answers";

        public ClientAnswer(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(KadSchooling.PostDtos.AnswerPost post)
        {
            return await data.PostAsync(url, post);
        }

        /// <summary>
        /// Deletion is requested by posting a null body to answers/{id}.
        /// </summary>
        public async Task<OperationResult> DeleteAsync(long id)
        {
            return await data.PostAsync($"{url}/{id}", null);
        }

        public async Task<IEnumerable<KadSchooling.Dtos.AnswerDto>> GetAnswersAsync(long assignmentId)
        {
            return await data.GetAsync<IEnumerable<KadSchooling.Dtos.AnswerDto>>($"{url}/assignment-answers?assignmentId={assignmentId}");
        }

        /// <summary>
        /// This is an explicit interface implementation, reachable only through an IAnswer
        /// reference, so it does not clash with the public two-argument overload.
        /// </summary>
        async Task<Answer> KadSchooling.Interfaces.IAnswer.GetAnswerAsync(long id)
        {
            return await data.GetAsync<Answer>($"{url}/{id}");
        }

        public async Task<Answer> GetAnswerAsync(string studentId, long assignmentId)
        {
            return await data.GetAsync<Answer>($"{url}/assignment-answer?studentId={Uri.EscapeDataString(studentId)}&assignmentId={assignmentId}");
        }

        public async Task<OperationResult> UpdateAsync(KadSchooling.PostDtos.AnswerPost post)
        {
            return await data.PutAsync("answers/put", post);
        }
    }
}
