/*
 * Wraps the "meetings" routes of the shared Client. It lists a teacher's or a class's meetings,
 * reads one meeting by id, and adds, edits or deletes meetings. No data is kept between calls.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientMeeting : IMeeting
{
    private readonly Client _client;
    private const string url = "meetings";
    public ClientMeeting(Client client)
    {
        _client = client;
    }

    public async Task<IEnumerable<MeetingResult>> GetAllAsync(string teacherId)
    {
        // The teacher id is joined to the query string as given. No other filter is applied on the
        // client side.
        return await _client.GetAsync< IEnumerable<MeetingResult>>("meetings?teacherId=" + teacherId);
    }

    public async Task<IEnumerable<MeetingResult>> GetClassMeetingsAsync(string classId)
    {
        return await _client.GetAsync<IEnumerable<MeetingResult>>("meetings/class-meetings?classId=" + classId);
    }

    public async Task<MeetingResult> GetMeetingAsync(long id)
    {
        return await _client.GetAsync<MeetingResult>($"{url}/{id}");
    }

    public async Task<OperationResult> AddAsync(MeetingPost meeting)
    {
        return await _client.PostAsync(url, meeting);
    }

    public async Task<OperationResult> EditAsync(MeetingPost meeting)
    {
        return await _client.PutAsync("meetings/put", meeting);
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        // Deletion is a POST to meetings/{id} with a null body.
        return await _client.PostAsync($"{url}/{id}", null);
    }

    public async Task<IEnumerable<MeetingResult>> GetLocalMeetingsAsync(string teacherId)
    {
        // The local-data route is separate from the plain list route, though both take the teacher
        // id in the query.
        return await _client.GetAsync<IEnumerable<MeetingResult>>("meetings/local-data?teacherId=" + teacherId);
    }
}
