/*
 * Serves ITeacherAssessment by turning each call into one Data.Client call under
 * teacherassessments. The calls list all assessments or one teacher's, fetch one by id, post new
 * ones, put edits, delete by id and read a teacher's score as a double. Id-based methods come in
 * long and int overloads that build the same teacherassessments/{id} path, so either width reaches
 * the same record.
 */
using KadSchooling.Models;

namespace MercuryClient.Repos
{
    public class ClientAssessment : KadSchooling.Interfaces.ITeacherAssessment
    {
        Data.Client data;
        const string URL = "teacherassessments";


        public ClientAssessment(Data.Client client)
        {
            data = client;
        }

        public async Task<IEnumerable<KadSchooling.Dtos.AssessmentDto>> GetAssessmentsAsync()
        {
            return await data.GetAsync<IEnumerable<KadSchooling.Dtos.AssessmentDto>>(URL);
        }

        public async Task<IEnumerable<KadSchooling.Dtos.AssessmentDto>> GetAssessmentsAsync(string teacherId)
        {
            return await data.GetAsync<IEnumerable<KadSchooling.Dtos.AssessmentDto>>($"teacherassessments/teacher-assessments?teacherId={Uri.EscapeDataString(teacherId)}");
        }

        public async Task<KadSchooling.Dtos.AssessmentDto> GetAssessmentAsync(long id)
        {
            return await data.GetAsync<KadSchooling.Dtos.AssessmentDto>($"{URL}/{id}");
        }

        public async Task<OperationResult> AddAsync(KadSchooling.PostDtos.TeacherAssessmentPost assessment)
        {
            return await data.PostAsync(URL, assessment);
        }

        public async Task<OperationResult> EditAsync(KadSchooling.PostDtos.TeacherAssessmentPost assessment)
        {
            return await data.PutAsync(URL, assessment);
        }

        public async Task<OperationResult> DeleteAsync(long id)
        {
            return await data.DeleteAsync($"{URL}/{id}");
        }

        /// <summary>
        /// The response is deserialised straight into a double. The teacher id is escaped, so
        /// "a&amp;b" becomes "a%26b" and stays one query value.
        /// </summary>
        public async Task<double> GetScoreAsync(string teacherId)
        {
            return await data.GetAsync<double>($"teacherassessments/score?teacherId={Uri.EscapeDataString(teacherId)}");
        }

        /// <summary>
        /// Uses the same path as the long overload: an int argument of 7 yields
        /// teacherassessments/7 in both.
        /// </summary>
        public async Task<KadSchooling.Dtos.AssessmentDto> GetAssessmentAsync(int id)
        {
            return await data.GetAsync<KadSchooling.Dtos.AssessmentDto>($"{URL}/{id}");
        }

        public async Task<OperationResult> DeleteAsync(int id)
        {
            return await data.DeleteAsync($"{URL}/{id}");
        }
    }
}
