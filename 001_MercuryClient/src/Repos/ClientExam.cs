/*
 * Serves exam data from the shared State.Exams cache. The cache is filled from exams/local-data on
 * first read and filled again after each successful add, edit or delete. Lookup by id and the
 * work-in-progress filter run in memory over that cached list. The student overload can fill the
 * same cache from the student-exams route instead. Whichever call fills State.Exams first decides
 * what later parameterless GetExamsAsync calls return, until a write reloads it.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientExam : IExam
{
    private readonly Client _client;
    private readonly State _state;

    public ClientExam(Client client, State state)
    {
        _client = client;
        _state = state;
    }

    public async Task<IEnumerable<Exam>> GetExamsAsync()
    {
        if (_state.Exams == null)
            _state.Exams = await GetLocalExamsAsync();
        return _state.Exams;
    }

    public async Task<Exam> GetExamAsync(long id)
    {
        var exams = await GetExamsAsync();
        // Returns null when no cached exam has the given id.
        return exams.FirstOrDefault(x => x.Id == id);
    }

    public async Task<IEnumerable<Exam>> GetWipExamsAsync()
    {
        var exams = await GetExamsAsync();
        // IsWip is nullable, and only exams with the value true pass; a null counts as not in
        // progress.
        return exams?.Where(x => x.IsWip.HasValue && x.IsWip.Value) ?? Array.Empty<Exam>();
    }

    public async Task<OperationResult> AddAsync(Exam exam)
    {
        var added = await _client.PostAsync("exams", exam);
        // The cache is reloaded only when the server reports success and returns a model. Clearing
        // State.Exams first makes GetExamsAsync fetch again instead of returning the old list.
        if (added.IsSuccess && added.Model is not null)
        {
            // to trigger the loading of the exams
            _state.Exams = null;
            _state.Exams = await GetExamsAsync();
        }

        return added;
    }

    public async Task<OperationResult> EditAsync(Exam exam)
    {
        var edited = await _client.PutAsync("exams/put", exam);
        if (edited.IsSuccess && edited.Model is not null)
        {
            // to trigger the loading of the exams
            _state.Exams = null;
            _state.Exams = await GetExamsAsync();
        }

        return edited;
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        var deleted = await _client.DeleteAsync($"exams/{id}");
        // Unlike add and edit, delete reloads the cache whenever IsSuccess is true, without
        // checking Model.
        if (deleted.IsSuccess)
        {
            // to trigger the loading of the exams
            _state.Exams = null;
            _state.Exams = await GetExamsAsync();
        }

        return deleted;
    }

    public async Task<IEnumerable<Exam>> GetExamsAsync(string studentId)
    {
        if (_state.Exams == null)
        {
            // For a student, the list from student-exams is stored in State.Exams. Later
            // parameterless GetExamsAsync calls then return this student list as well.
            if (_state.IsStudent)
            {
                // get the exams this student must write
                var stuExams = await _client.GetAsync<IEnumerable<Exam>>($"exams/student-exams?studentId={studentId}");
                _state.Exams = stuExams;
                return stuExams;
            }

            _state.Exams = await GetExamsAsync();
        }

        return _state.Exams;
    }

    public async Task<IEnumerable<Exam>> GetLocalExamsAsync()
    {
        return await _client.GetAsync<IEnumerable<Exam>>("exams/local-data");
    }
}
