/*
 * Forwards queries to the "queries" endpoint: ExecuteAsync sends a QueryDto body and reads back an
 * int, and SelectAsync puts the command text and database into the URL.
 */
using KadSchooling.Interfaces;
using KadSchooling.Dtos;
using KadSchooling.ResultDtos;
using KadSchooling.Models.Enums;

namespace MercuryClient.Repos;

public class ClientQueries : IDb
{
	MercuryClient.Data.Client apiClient;

	private const string url = "queries";

	public ClientQueries(MercuryClient.Data.Client client)
	{
		apiClient = client;
	}

	public async Task<int> ExecuteAsync(QueryDto query)
	{
		return await apiClient.
			GetAsPutAsync<int>(url, query);
	}

	/// <summary>
	/// A null cmdText is sent as empty; other text is escaped, so "a b" becomes "a%20b", and the
	/// database enum appears by name.
	/// </summary>
	public async Task<QueryResult?> SelectAsync(string cmdText, Database database)
	{
		return await apiClient.
			GetAsync<QueryResult>($"{url}?cmdText={Uri.EscapeDataString(cmdText ?? string.Empty)}&database={database}");
	}
}
