/*
 * Exposes teacher-profile operations by turning each call into a request on the "teacherprofiles"
 * resource through the shared API client, returning the deserialized DTOs or the server's
 * OperationResult unchanged.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;

namespace MercuryClient.Repos;

public class ClientProfile(MercuryClient.Data.Client client) : ITeacherProfile
{
	Data.Client apiClient = client;

	private const string URL = "teacherprofiles";

	public async Task<IEnumerable<ProfileDto>> GetProfilesAsync()
	{
		return await apiClient.GetAsync<IEnumerable<ProfileDto>>(URL);
	}

	/// <summary>
	/// The teacher filter goes in the query string, so teacherId "T1" requests
	/// "teacherprofiles?teacherId=T1".
	/// </summary>
	public async Task<IEnumerable<ProfileDto>> GetProfilesAsync(string teacherId)
	{
		return await apiClient.GetAsync<IEnumerable<ProfileDto>>("teacherprofiles?teacherId=" + teacherId);
	}

	public async Task<ProfileDto> GetProfileAsync(long id)
	{
		return await apiClient.GetAsync<ProfileDto>($"{URL}/{id}");
	}

	public async Task<OperationResult> AddAsync(TeacherProfilePost profile)
	{
		return await apiClient.PostAsync(URL, profile);
	}

	/// <summary>
	/// Edit targets the collection URL, so the profile to change is identified only by the sent
	/// body.
	/// </summary>
	public async Task<OperationResult> EditAsync(TeacherProfilePost profile)
	{
		return await apiClient.PutAsync(URL, profile);
	}

	public async Task<OperationResult> DeleteAsync(long id)
	{
		return await apiClient.DeleteAsync($"{URL}/{id}");
	}
}
