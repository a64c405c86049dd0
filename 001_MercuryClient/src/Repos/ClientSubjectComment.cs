/*
 * Sends subject exam comments to and from the "subjectcomments" endpoints. Entries can be posted
 * in bulk or one at a time, edited, deleted by id or read back. For a class and exam it also
 * fetches the comment entries, an exam analysis, or the comment the server determines for one
 * student. Nothing is cached.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientSubjectComment : ISubjectComment
{
	Data.Client apiClient;
	private const string url = "subjectcomments";

	public ClientSubjectComment(Data.Client client)
	{
		apiClient = client;

	}

	/// <summary>
	/// A whole collection is posted to the base URL, while a single entry goes to
	/// "subjectcomments/single".
	/// </summary>
	public async Task<OperationResult> AddAsync(IEnumerable<SubjectExamCommentPost> entries)
	{
		return await apiClient.PostAsync(url, entries);
	}

	public async Task<OperationResult> AddAsync(SubjectExamCommentPost entry)
	{
		return await apiClient.PostAsync("subjectcomments/single", entry);
	}

	/// <summary>
	/// The id follows a "delete/" segment, so commentId 12 gives "subjectcomments/delete/12".
	/// </summary>
	public async Task<OperationResult> DeleteAsync(long commentId)
	{
		return await apiClient.DeleteAsync($"{url}/delete/{commentId}");
	}

	public async Task<OperationResult> EditAsync(SubjectExamCommentPost entry)
	{
		return await apiClient.PutAsync("subjectcomments/put", entry);
	}

	public async Task<SubjectExamCommentResult?> GetCommentAsync(long id)
	{
		return await apiClient.GetAsync<SubjectExamCommentResult>($"{url}/{id}");
	}

	public async Task<IEnumerable<CommentEntry>?> GetEntriesAsync(string classId, long examId)
	{
		return await apiClient.GetAsync<IEnumerable<CommentEntry>>($"{url}?classId={classId}&examId={examId}");
	}

	public async Task<IEnumerable<Analysis>?> GetAnalysisAsync(string classId, long examId)
	{
		return await apiClient.GetAsync<IEnumerable<Analysis>>($"{url}/exam-analysis?classId={classId}&examId={examId}");
	}

	public async Task<CommentEntry?> DetermineCommentAsync(string studentId, string classId, long examId)
	{
		return await apiClient.GetAsync<CommentEntry>($"{url}/determine?studentId={studentId}&classId={classId}&examId={examId}");
	}
}
