/*
 * Calls the admin exam comments endpoints and keeps _state.AdminComments, a shared cached list, in
 * step with successful writes. Add, edit and delete first post to the server and only touch the
 * cache when the returned result reports success. Add matches the cached entry by student, while
 * edit and delete match by comment id. Reads check the cache first and fall back to the server.
 * The remark, subject comment, batch save and student comment calls go straight to the server and
 * neither read nor update the cache.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;

namespace MercuryClient.Data;
public class ClientAdminComment : IAdminComment
{
    Client _client;
    KadSchooling.Dtos.State _state;
    const string url = "adminexamcomments";
    public ClientAdminComment(Client client, KadSchooling.Dtos.State State)
    {
        _client = client;
        _state = State;
    }
    public async Task<OperationResult?> AddAsync(AdminCommentPost note)
    {
        var op = await _client.PostAsync(url, note);
        // A network failure gives a failed result, not null, so op can be read here.
        if (op.IsSuccess)
        {
            // Only the first cached entry for the student is updated; if none is cached, the
            // server change shows up only after the cache is reloaded.
            var exComment = _state.AdminComments?.Where(x => x.ReportCard.Student.Id == note.StudentId).FirstOrDefault();
            if(exComment != null)
            {
                exComment.AdminComment = (AdminComment)note;
            }
        }
        return op;
    }
    public async Task<OperationResult?> DeleteAsync(long id)
    {
        // Deletion goes as a POST to adminexamcomments/{id} with no body.
        var op = await _client.PostAsync($"{url}/{id}", null);
        if (op.IsSuccess)
        {
            var exComment = _state.AdminComments?.Where(x=>x.AdminComment?.Id == id).FirstOrDefault();
            if (exComment != null)
            {
                // The cache entry stays for its report card, with its comment replaced by an empty
                // one, so it no longer matches this id.
                exComment.AdminComment = new AdminComment();
            }
        }
        return op;
    }
    public async Task<OperationResult?> EditAsync(AdminCommentPost note)
    {
        // PutAsync is a POST, here to the put route.
        var op = await _client.PutAsync("adminexamcomments/put", note);
        if (op.IsSuccess && _state.AdminComments != null)
        {
            var exComment = _state.AdminComments?.Where(x => x.AdminComment?.Id == note.Id).FirstOrDefault();
            if (exComment != null)
            {
                exComment.AdminComment = (AdminComment)note;
            }
        }
        return op;
    }

    public async Task<AdminCommentDto?> GetExamCommentAsync(long id)
    {
        AdminCommentDto? res = null;
        if(_state.AdminComments != null)
        {
            res = _state.AdminComments.FirstOrDefault(x=>x.AdminComment?.Id == id);
        }
        if(res == null)
        {
            // A result fetched from the server is returned but not added to the cache.
            res = await _client.GetAsync<AdminCommentDto>($"{url}/{id}");
        }
        return res;
    }

    public async Task<IEnumerable<AdminCommentDto>?> GetExamCommentsAsync(string formId, long examId)
    {
        if (_state.AdminComments != null)
        {
            // If any cached entry matches this form and exam, the whole cached list is returned,
            // including entries for other forms or exams; with no match, the cache is cleared to
            // force a fetch.
            var current = _state.AdminComments.Where(x => x.ReportCard.Exam.Id == examId && x.ReportCard.Student.Form.Id== formId).ToList();
            if(current.Count == 0)
            {
                _state.AdminComments = null;

            }
        }
        if (_state.AdminComments == null)
        {

            var recent = await _client.GetAsync<IEnumerable<AdminCommentDto>>($"{url}?formId={formId}&examId={examId}");
            // A failed fetch gives null, which leaves the cache unset, so the next read fetches again.
            if (recent != null)
            {
                // The fetched list replaces the cache rather than being merged into it.
                _state.AdminComments = new List<AdminCommentDto>();
                _state.AdminComments.AddRange(recent);
            }
            
        }

        return _state.AdminComments;
    }

    public async Task<IEnumerable<AdminCommentDto>?> GetClassTeacherRemarks(long examId, string formId)
    {
        return await _client.GetAsync<IEnumerable<AdminCommentDto>>($"{url}/admin-class-teacher-remarks?examId={examId}&formId={formId}");
    }

    public async Task<IEnumerable<AdminCommentDto>?> GetAdminRemarks(long examId,string formId)
    {
        return await _client.GetAsync<IEnumerable<AdminCommentDto>>($"{url}/admin-remarks?examId={examId}&formId={formId}");
    }

    public async Task<IEnumerable<TeacherSubjectCheck>?> GetSubjectComments(long examId, string teacherId)
    {

        return await _client.GetAsync<IEnumerable<TeacherSubjectCheck>>($"{url}/admin-subject-comments?examId={examId}&teacherId={teacherId}");
    }

    public async Task<OperationResult?> SaveBatchAsync(IEnumerable<AdminCommentPost> comments)
    {
        return await _client.PostAsync("adminexamcomments/save-batch", comments);
    }

    public async Task<AdminCommentDto?> GetStudentCommentsAsync(string studentId, long examId)
    {
        return await _client.GetAsync<AdminCommentDto>($"{url}/student-comment?" +
            $"studentId={studentId}&examId={examId}");
    }
}
