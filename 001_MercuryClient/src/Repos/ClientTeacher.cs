/*
 * Manages teacher data in a similar way to the student repository. A State cache holds all
 * teachers and is filled from the "teachers" endpoint, and a LocalDb holds the signed-in teacher.
 * Server calls cover authentication, passwords, numbers and scores. Add, edit and delete go to the
 * server and, on success, clear and reload the cached list.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientTeacher : ITeacher
{
	MercuryClient.Data.Client apiClient;
	MercuryClient.Data.LocalDb<TeacherDto> localDb;
	State state;
	private const string url = "teachers";


	public ClientTeacher(Data.Client client, Data.LocalDb<TeacherDto> localDb, State State)
	{
		apiClient = client;
		this.localDb = localDb;
		state = State;
	}

	public async Task<bool> AuthenticateAsync(string id, string password)
	{
		return await apiClient.GetAsPutAsync<bool>($"{url}/authenticate", new { id, password });
	}

	public async Task<Teacher?> GetTeacherAsync(string id)
	{
		return await apiClient.GetAsync<Teacher?>("teachers/" + id);
	}

	/// <summary>
	/// Reads from LocalDb by id, not from the server, so only teachers stored locally are found.
	/// </summary>
	public async Task<TeacherDto?> GetTeacherDtoAsync(string id)
	{
		return await localDb.GetAsync(id);
	}

	public async Task<OperationResult> EditAsync(TeacherPost teacher)
	{
		OperationResult edited = await apiClient.PutAsync("teachers/put", teacher);

		if (edited.IsSuccess)
		{
			state.Teachers = null;

			state.Teachers = await GetAllAsync();
		}

		return edited;
	}

	/// <summary>
	/// state.Teacher must be set beforehand, because it is cast to TeacherDto and saved.
	/// </summary>
	public async Task LogInAsync()
	{
		await localDb.SaveAsync((TeacherDto)state.Teacher!);
	}

	public async Task LogOutAsync()
	{
		await localDb.RemoveAsync();
	}

	public async Task<TeacherDto?> GetLocalAsync(string? id = null)
	{
		// Password on the returned object is replaced by the result of Extensions.Decrypt; when no
		// record is stored, null is returned.
		TeacherDto? teacher = await localDb.GetValueAsync();

		if (teacher is not null)
		{
			teacher.Password = Extensions.Decrypt(teacher.Password!);
		}

		return teacher;
	}

	public async Task RefreshDataAsync()
	{
		await localDb.RefreshAsync();
	}

	public async Task<OperationResult> AddAsync(TeacherPost teacher)
	{
		OperationResult added = await apiClient.PostAsync(url, teacher);

		if (added.IsSuccess)
		{
			state.Teachers = null;

			state.Teachers = await GetAllAsync();
		}

		return added;
	}

	public async Task<OperationResult> DeleteAsync(string id)
	{
		// Deletion is a bodiless POST to "teachers/delete/{id}"; on success the cache is cleared
		// so that GetAllAsync fetches the list again.
		OperationResult deleted = await apiClient.PostAsync("teachers/delete/" + id);

		if (deleted.IsSuccess)
		{
			state.Teachers = null;

			state.Teachers = await GetAllAsync();
		}

		return deleted;
	}

	/// <summary>
	/// The ??= stores the first server response in State, so later calls reuse it until a write
	/// clears it.
	/// </summary>
	public async Task<IEnumerable<TeacherDto>> GetAllAsync()
	{
		return state.Teachers ??= await apiClient.GetAsync<IEnumerable<TeacherDto>>(url);
	}

	public async Task<string> GetNewNumberAsync()
	{
		return await apiClient.GetAsync<string>("teachers/new-number");
	}

	public async Task<double> GetScoreAsync(string teacherId)
	{
		return await apiClient.GetAsync<double>("teachers/score?teacherId=" + teacherId);
	}

	public async Task<string> GetPasswordAsync(string id)
	{
		return await apiClient.GetAsync<string>("teachers/pwd?id=" + id);
	}
}
