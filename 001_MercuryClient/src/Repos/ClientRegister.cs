/*
 * Wraps the attendance-register endpoints under "registers" on the shared API client. Writes
 * return the server's OperationResult. Reads deserialize into register results, student lists or
 * flags, with lookups by id, by student and day, by day, by student, or by class over a date
 * range. Nothing is cached here, so each call is a fresh request.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientRegister(MercuryClient.Data.Client client) : IRegister
{
	Data.Client apiClient = client;

	private const string url = "registers";

	public async Task<OperationResult> AddAsync(RegisterPost register)
	{
		return await apiClient.PostAsync(url, register);
	}

	/// <summary>
	/// Deletion is sent as a bodiless POST to "registers/{id}" rather than through the client's
	/// DeleteAsync.
	/// </summary>
	public async Task<OperationResult> DeleteAsync(long id)
	{
		return await apiClient.PostAsync($"{url}/{id}", null);
	}

	public async Task<OperationResult> EditAsync(RegisterPost register)
	{
		return await apiClient.PutAsync("registers/put", register);
	}

	public async Task<bool> ExistsAsync(long day, string studentId)
	{
		return await apiClient.GetAsync<bool>($"{url}/exists?day={day}&studentId={studentId}");
	}

	public async Task<IEnumerable<StudentDto>?> GetAbsentsAsync()
	{
		return await apiClient.GetAsync<IEnumerable<StudentDto>?>("registers/absent-students");
	}

	public async Task<IEnumerable<RegisterResult>?> GetAllAsync()
	{
		return await apiClient.GetAsync<IEnumerable<RegisterResult>?>(url);
	}

	public async Task<RegisterResult?> GetRegisterAsync(long id)
	{
		return await apiClient.
			GetAsync<RegisterResult?>($"{url}/{id}");
	}

	public async Task<RegisterResult?> GetRegisterAsync(string studentId, long dayId)
	{
		return await apiClient.
			GetAsync<RegisterResult?>($"{url}/student-register?studentId={studentId}&dayId={dayId}");
	}

	public async Task<IEnumerable<RegisterResult>?> GetRegistersAsync(long dayId)
	{
		return await apiClient.
			GetAsync<IEnumerable<RegisterResult>>($"{url}/day-registers?dayId={dayId}");
	}

	public async Task<IEnumerable<RegisterResult>?> GetRegistersAsync(string studentId)
	{
		return await apiClient.GetAsync<IEnumerable<RegisterResult>?>("registers/student-registers?studentId=" + studentId);
	}

	public async Task<bool> IsTodayMarkedAsync(string teacherId)
	{
		return await apiClient.GetAsync<bool>("registers/is-today-marked?teacherId=" + teacherId);
	}

	/// <summary>
	/// Sends the class and day in the query string with no body, and returns the server's
	/// OperationResult as it is.
	/// </summary>
	public async Task<OperationResult> MarkAllPresentAsync(string classId, long dayId)
	{
		return await apiClient.PostAsync($"{url}/mark-all-present?classId={classId}&dayId={dayId}");
	}

	/// <summary>
	/// Both bounds are formatted with Client.GetJsonDate before they go into the query string. The
	/// dates therefore reach the server in that helper's format rather than through DateTime's
	/// culture-dependent ToString.
	/// </summary>
	public async Task<IEnumerable<RegisterResult>?> GetRegistersAsync(string classId, DateTime opening, DateTime closing)
	{
		string start = Data.Client.GetJsonDate(opening);

		string end = Data.Client.GetJsonDate(closing);

		return await apiClient.GetAsync<IEnumerable<RegisterResult>>($"{url}/period-registers?classId={classId}&opening={start}&closing={end}");
	}
}
