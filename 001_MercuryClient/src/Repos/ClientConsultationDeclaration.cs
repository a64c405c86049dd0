/*
 * Handles consultation declarations through the shared Data.Client under consultationdeclarations.
 * Declaring posts a new one, editing puts to the put path, and deleting posts a null body to the
 * id path. Reads return one declaration by id, all of a teacher's declarations, or those for a
 * class and exam. Each method makes one call and keeps no state.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientConsultationDeclaration : IConsultationDeclaration
    {
        Data.Client data;
        const string url = "consultationdeclarations";

        public ClientConsultationDeclaration(Data.Client data)
        {
            // The constructor parameter has the same name as the field, so this. is needed to
            // assign the field rather than the parameter to itself.
            this.data = data;
        }

        public async Task<OperationResult> DeclareAsync(ConsultationDeclarationPost declaration)
        {
            return await data.PostAsync(url, declaration);
        }

        public async Task<OperationResult> DeleteAsync(long id)
        {
            return await data.PostAsync($"{url}/{id}", null);
        }

        public async Task<OperationResult> EditAsync(ConsultationDeclarationPost declaration)
        {
            return await data.PutAsync("consultationdeclarations/put", declaration);
        }

        public async Task<ConsultationDeclarationResult> GetDeclarationAsync(long id)
        {
            return await data.GetAsync<ConsultationDeclarationResult>($"{url}/{id}");
        }

        public async Task<IEnumerable<ConsultationDeclarationResult>> GetAllAsync(string teacherId)
        {
            return await data.GetAsync<IEnumerable<ConsultationDeclarationResult>>($"consultationdeclarations?teacherId={Uri.EscapeDataString(teacherId)}");
        }

        public async Task<IEnumerable<ConsultationDeclarationResult>> GetDeclarationsAsync(string classId, long examId)
        {
            return await data.GetAsync<IEnumerable<ConsultationDeclarationResult>>($"{url}/class-declarations?classId={Uri.EscapeDataString(classId)}&examId={examId}");
        }
    }
}
