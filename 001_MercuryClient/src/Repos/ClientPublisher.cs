/*
 * Maps publisher create, read, update and delete onto the "publishers" resource of the shared API
 * client. Reads deserialize into Publisher models, writes return the server's OperationResult, and
 * nothing is cached locally.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;

namespace MercuryClient.Repos;

public class ClientPublisher(MercuryClient.Data.Client client) : IPublisher
{
	Data.Client apiClient = client;

	private const string URL = "publishers";

	public async Task<OperationResult> AddAsync(Publisher publisher)
	{
		return await apiClient.PostAsync(URL, publisher);
	}

	/// <summary>
	/// The id forms the last path segment, so id 7 deletes "publishers/7".
	/// </summary>
	public async Task<OperationResult> DeleteAsync(int id)
	{
		return await apiClient.DeleteAsync($"{URL}/{id}");
	}

	public async Task<OperationResult> EditAsync(Publisher publisher)
	{
		return await apiClient.PutAsync(URL, publisher);
	}

	public async Task<Publisher?> GetPublisherAsync(int id)
	{
		return await apiClient.GetAsync<Publisher>($"{URL}/{id}");
	}

	public async Task<IEnumerable<Publisher>> GetPublishersAsync()
	{
		return await apiClient.GetAsync<IEnumerable<Publisher>>(URL);
	}
}
