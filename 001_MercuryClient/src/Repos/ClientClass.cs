/*
 * Provides class listings for the signed-in user by combining Data.Client calls with a cache held
 * in the shared State. Most reads use State.Classes first. When it is null, they fetch either the
 * student's classes or the teacher's classes, with the admin flag, chosen by State.IsStudent and
 * keyed by State.Id. Successful adds, edits and deletes clear State.Classes before calling
 * GetAllAsync, which refetches and stores the fresh list. Clearing first matters because
 * GetAllAsync would otherwise return the stale cached list.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientClass : IClass
    {
        Data.Client data;
        State state;

        const string url = "classes";

        public ClientClass(Data.Client client, State state)
        {
            data = client;
            this.state = state;
        }

        public async Task<OperationResult> AddAsync(ClassPost post)
        {
            var added = await data.PostAsync(url, post);

            if (added.IsSuccess && added.Model != null)
            {
                state.Classes = null;

                state.Classes = await GetAllAsync();
            }

            return added;
        }

        public async Task<OperationResult> DeleteAsync(string id)
        {
            var deleted = await data.PostAsync($"{url}/{id}", null);

            // Unlike add and edit, a delete refreshes the cache on success alone and does not
            // require a returned Model.
            if (deleted.IsSuccess)
            {
                state.Classes = null;

                state.Classes = await GetAllAsync();
            }

            return deleted;
        }

        public async Task<OperationResult> EditAsync(ClassPost post)
        {
            var edited = await data.PutAsync($"classes/put", post);

            if (edited.IsSuccess && edited.Model != null)
            {
                state.Classes = null;

                state.Classes = await GetAllAsync();
            }

            return edited;
        }

        public async Task<IEnumerable<ClassResult>> GetAllAsync()
        {
            var classes = state.IsStudent
                ? state.Classes ?? await GetClassesByStudentAsync(state.Id)
                : state.Classes ?? await GetClassesByTeacherAsync(state.Id, state.IsAdmin);

            // This only fills an empty cache; an already cached list is not replaced here.
            state.Classes ??= classes;

            return classes;
        }

        public async Task<ClassResult?> GetClassAsync(string id)
        {
            var classes = state.IsStudent
                ? (state.Classes ?? await GetClassesByStudentAsync(state.Id))
                : (state.Classes ?? await GetClassesByTeacherAsync(state.Id, state.IsAdmin));

            // Uses the cache or fetches without storing the result, and returns null when no class
            // has the given id.
            return classes?.FirstOrDefault(x => x.Id == id);
        }

        public async Task<IEnumerable<ClassResult>> GetClassesByStudentAsync(string studentId)
        {
            // For a non-student user the candidate list is the teacher's classes, which are then
            // narrowed to the student's form below.
            var classes = state.IsStudent
                ? state.Classes ?? await data.GetAsync<IEnumerable<ClassResult>>($"{url}/student-classes?studentId={Uri.EscapeDataString(studentId)}")
                : state.Classes ?? await GetClassesByTeacherAsync(state.Id, state.IsAdmin);

            var student = await data.GetAsync<StudentDto>($"students/dto?id={Uri.EscapeDataString(studentId)}");

            // If the student lookup returns null, student?.FormId is null and only classes with a
            // null FormId remain.
            classes = classes?.Where(x => x.FormId == student?.FormId);

            return classes ?? [];
        }

        public async Task<IEnumerable<ClassResult>> GetClassesByFormAsync(string formId)
        {
            var classes = state.IsStudent
                ? state.Classes ?? await GetClassesByStudentAsync(state.Id)
                : state.Classes ?? await GetClassesByTeacherAsync(state.Id, state.IsAdmin);

            classes = classes?.Where(x => x.FormId == formId);

            return classes ?? [];
        }

        public async Task<IEnumerable<ClassResult>> GetClassesByTeacherAsync(string teacherId, bool isAdmin = false)
        {
            // Always goes to the server and never reads or writes State. isAdmin appears in the
            // query as True or False.
            var classes = await data.GetAsync<IEnumerable<ClassResult>>($"{url}/local-data?teacherId={Uri.EscapeDataString(teacherId)}&isAdmin={isAdmin}");

            return classes ?? [];
        }
    }
}
