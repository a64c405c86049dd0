/*
 * Maps mark operations onto the "marks" routes of the shared Client. These cover single and
 * per-student lookups, per-test and per-class lists, bulk entry, grade projections and statistics.
 * Nothing is cached, and each method makes one request. Results come back as the server sent them,
 * except that the per-test list is never null.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientMark : IMark
{
    private readonly Client _client;
    private const string url = "marks";
    public ClientMark(Client client)
    {
        _client = client;
    }

    public async Task<MarkResult> GetMarkAsync(long id)
    {
        return await _client.GetAsync<MarkResult>($"{url}/{id}");
    }

    public async Task<MarkResult> GetMarkAsync(string studentId, string workId)
    {
        // The student and work ids are placed into the query as given, without URL encoding.
        return await _client.GetAsync<MarkResult>($"{url}/student-mark?studentId={studentId}&workId={workId}");
    }

    public async Task<bool> ExistsAsync(string studentId, string workId)
    {
        return await _client.GetAsync<bool>($"{url}/exists?studentId={studentId}&workId={workId}");
    }

    public async Task<IEnumerable<MarkResult>> GetMarksAsync(string testId)
    {
        var list = await _client.GetAsync<IEnumerable<MarkResult>>("marks/test-marks?testId=" + testId);
        // A missing list is replaced by an empty array, so callers can enumerate the result
        // without a null check.
        return list ?? Array.Empty<MarkResult>();
    }

    public async Task<OperationResult> AddAsync(MarkPost postMark)
    {
        return await _client.PostAsync(url, postMark);
    }

    public async Task<OperationResult> EditAsync(MarkPost postMark)
    {
        return await _client.PutAsync("marks/put", postMark);
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        // Deletion is a POST to marks/{id} with a null body.
        return await _client.PostAsync($"{url}/{id}", null);
    }

    public async Task<IEnumerable<MarkResult>> GetMarksAsync(string classId, string studentId)
    {
        return await _client.GetAsync<IEnumerable<MarkResult>>($"{url}/student-marks?classId={classId}&studentId={studentId}");
    }

    public async Task<IEnumerable<MarkResult>> GetLocalMarks(string teacherId)
    {
        return await _client.GetAsync<IEnumerable<MarkResult>>("marks/local-data?teacherId=" + teacherId);
    }

    public async Task<OperationResult> AddBulkAsync(WorkMarks marks)
    {
        // The WorkMarks batch goes through GetAsPutAsync to marks/bulk, and the reply is read as a
        // single OperationResult.
        return await _client.GetAsPutAsync<OperationResult>("marks/bulk", marks);
    }

    public async Task<IEnumerable<ForecastGrade>> GetProjectionsAsync(string classId)
    {
        return await _client.GetAsync<IEnumerable<ForecastGrade>>("marks/projections?classId=" + classId);
    }

    public async Task<Statistic> GetStatistic(StatisticPost post)
    {
        // The StatisticPost travels as a request body through GetAsPutAsync rather than as query
        // parameters. The reply is read as a Statistic.
        return await _client.GetAsPutAsync<Statistic>("marks/statistic", post);
    }

    public async Task<List<LocalBulkMark>> GetStudentsWithoutMarksAsync(string workId)
    {
        // Returns a List rather than an IEnumerable, so callers can add or remove LocalBulkMark
        // entries on the result.
        return await _client.GetAsync<List<LocalBulkMark>>("marks/without-marks?workId=" + workId);
    }
}
