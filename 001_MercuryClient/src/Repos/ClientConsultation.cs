/*
 * Fetches and updates consultations through the shared Data.Client under consultations, and caches
 * one student consultation list in State. Lookups cover a single consultation, a teacher's list
 * from the unread endpoint, a teacher-student-class conversation, a student's consultations for
 * one class, and an admin check per exam and teacher. Answers and read marks are put, and new
 * consultations are posted. Only the two student-list methods read or write State.Consultations,
 * and both share that one slot.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientConsultation : IConsultation
    {
        Data.Client data;
        State state;
        const string url = "consultations";

        public ClientConsultation(Data.Client client, State State)
        {
            data = client;
            state = State;
        }

        public async Task<ConsultationResult> GetConsultationAsync(long id)
        {
            return await data.GetAsync<ConsultationResult>($"{url}/{id}");
        }

        public async Task<IEnumerable<ConsultationResult>> GetConsultationsByTeacherAsync(string teacherId)
        {
            return await data.GetAsync<IEnumerable<ConsultationResult>>($"consultations/unread?teacherId={Uri.EscapeDataString(teacherId)}");
        }

        public async Task<OperationResult> AnswerAsync(ConsultationPost consultation)
        {
            return await data.PutAsync("consultations/put", consultation);
        }

        /// <summary>
        /// Puts a null body to consultations/read/{id}, so the id in the path is the only data
        /// sent.
        /// </summary>
        public async Task<OperationResult> ReadAsync(long id)
        {
            return await data.PutAsync($"{url}/read/{id}", null);
        }

        public async Task<IEnumerable<ConsultationResult>> GetConversationAsync(string teacherId, string studentId, string classId)
        {
            return await data.GetAsync<IEnumerable<ConsultationResult>>($"{url}/conversation?teacherId={Uri.EscapeDataString(teacherId)}&studentId={Uri.EscapeDataString(studentId)}&classId={Uri.EscapeDataString(classId)}");
        }

        public async Task<IEnumerable<TeacherConsultationCheck>> GetAdminConsultations(long examId, string teacherId)
        {
            return await data.GetAsync<IEnumerable<TeacherConsultationCheck>>($"{url}/admin-consultations?examId={examId}&teacherId={Uri.EscapeDataString(teacherId)}");
        }

        public async Task<IEnumerable<ConsultationResult>> GetConsultationsAsync(string studentId, string classId)
        {
            return await data.GetAsync<IEnumerable<ConsultationResult>>($"{url}/subject-consultations?studentId={Uri.EscapeDataString(studentId)}&classId={Uri.EscapeDataString(classId)}");
        }

        /// <summary>
        /// Returns State.Consultations when it is set; otherwise fetches, stores and returns the
        /// list. The cache is not keyed by student, so once it is filled, a call with another
        /// studentId gets the first list. A null fetch result leaves the cache empty, and the next
        /// call fetches again.
        /// </summary>
        public async Task<IEnumerable<ConsultationResult>> GetConsultationsAsync(string studentId)
        {
            if (state.Consultations == null)
            {
                var result = await data.GetAsync<IEnumerable<ConsultationResult>>($"consultations?studentId={Uri.EscapeDataString(studentId)}");

                state.Consultations = result;

                return result;
            }
            else
                return state.Consultations;
        }

        /// <summary>
        /// Same logic and same cache slot as GetConsultationsAsync(studentId), so a list loaded by
        /// either one is returned by both.
        /// </summary>
        public async Task<IEnumerable<ConsultationResult>> GetConsultationsByStudentAsync(string studentId)
        {
            if (state.Consultations == null)
            {
                var result = await data.GetAsync<IEnumerable<ConsultationResult>>($"consultations?studentId={Uri.EscapeDataString(studentId)}");

                state.Consultations = result;

                return result;
            }
            else
                return state.Consultations;
        }

        public async Task<OperationResult> PostAsync(ConsultationPost consultation)
        {
            return await data.PostAsync(url, consultation);
        }
    }
}
