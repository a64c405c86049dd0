/*
 * Serves subjects from the State cache and fills it from the server's "subjects/local-data"
 * endpoint on first use. Add and edit go to the server and, on success, clear and refill the
 * cache.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientSubject : ISubject
{
	State state;
	Data.Client apiClient;

	private const string url = "subjects";

	public ClientSubject(State state, Data.Client client)
	{
		this.state = state;
		apiClient = client;
	}

	public async Task<OperationResult> AddAsync(Subject subject)
	{
		OperationResult added = await apiClient.PostAsync(url, subject);

		if (added.IsSuccess)
		{
			// Nulling first makes the ??= in GetAllAsync fetch again instead of returning the old
			// list.
			state.Subjects = null;

			state.Subjects = await GetAllAsync();
		}

		return added;
	}

	public async Task<OperationResult> EditAsync(Subject subject)
	{
		OperationResult edited = await apiClient.PutAsync("subjects/put", subject);

		if (edited.IsSuccess)
		{
			state.Subjects = null;

			state.Subjects = await GetAllAsync();
		}

		return edited;
	}

	public async Task<IEnumerable<Subject>> GetAllAsync()
	{
		return state.Subjects ??= await GetLocalSubjectsAsync();
	}

	/// <summary>
	/// Fills the cache if needed, then searches it in order; an unknown id yields null.
	/// </summary>
	public async Task<Subject?> GetAsync(string id)
	{
		state.Subjects ??= await GetAllAsync();

		return state.Subjects?.FirstOrDefault(x => x.Id == id);
	}

	public async Task<IEnumerable<Subject>?> GetLocalSubjectsAsync()
	{
		return await apiClient.GetAsync<IEnumerable<Subject>?>("subjects/local-data");
	}

	/// <summary>
	/// Delegates to GetAsync, so this lookup also uses the cache.
	/// </summary>
	public async Task<Subject?> GetSubjectAsync(string id)
	{
		return await GetAsync(id);
	}
}
