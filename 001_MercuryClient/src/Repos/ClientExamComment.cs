/*
 * Forwards exam comment operations to the "examcomments" routes of the shared Client. It returns
 * the server's results without caching or changing them; each method is one request.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientExamComment : IExamComment
{
    private readonly Client _client;
    private const string url = "examcomments";

    public ClientExamComment(Client client)
    {
        _client = client;
    }

    public async Task<OperationResult> AddAsync(ExamCommentPost comment)
    {
        return await _client.PostAsync(url, comment);
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        // Deletion is a POST to examcomments/{id} with a null body.
        return await _client.PostAsync($"{url}/{id}", null);
    }

    public async Task<OperationResult> EditAsync(ExamCommentPost comment)
    {
        return await _client.PutAsync("examcomments/put", comment);
    }

    public async Task<ExamCommentResult> GetExamCommentAsync(long id)
    {
        return await _client.GetAsync<ExamCommentResult>($"{url}/{id}");
    }

    public async Task<IEnumerable<ExamCommentResult>> GetExamCommentsAsync(string formId, long examId)
    {
        // Comments are fetched for one form and one exam together, with both ids placed in the
        // query as given.
        return await _client.GetAsync<IEnumerable<ExamCommentResult>>($"{url}?formId={formId}&examId={examId}");
    }

    public async Task<OperationResult> AddBulkAsync(IEnumerable<ExamCommentPost> comments)
    {
        // The whole list is sent by PutAsync to examcomments/bulk, and one OperationResult comes
        // back for the batch.
        return await _client.PutAsync("examcomments/bulk", comments);
    }
}
