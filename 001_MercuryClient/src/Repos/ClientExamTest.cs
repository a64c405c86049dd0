/*
 * Sends exam test requests, each keyed by a class and exam pair, to the "examtests" routes. Every
 * call is a single request, and nothing is cached.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientExamTest : IExamTest
{
    private readonly Client _client;
    private const string url = "examtests";
    public ClientExamTest(Client client)
    {
        _client = client;
    }

    public async Task<OperationResult> AddAsync(IEnumerable<ExamTestPost> tests)
    {
        // The whole collection of tests goes in one POST body, with a single OperationResult back.
        return await _client.PostAsync(url, tests);
    }

    public async Task<OperationResult> DeleteAsync(string classId, long examId)
    {
        // Deletion targets a class and exam pair through query parameters rather than a single id.
        return await _client.DeleteAsync($"{url}/delete?classId={classId}&examId={examId}");
    }

    public async Task<bool> ExistsAsync(string classId, long examId)
    {
        // The server decides whether the tests exist, and its reply is read as a bool.
        return await _client.GetAsync<bool>($"{url}/exists?classId={classId}&examId={examId}");
    }

    public async Task<IEnumerable<ExamTestResult>> GetWorkAsync(string classId, long examId)
    {
        return await _client.GetAsync<IEnumerable<ExamTestResult>>($"{url}/classwork?classId={classId}&examId={examId}");
    }
}
