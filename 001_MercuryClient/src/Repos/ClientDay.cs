/*
 * Implements IDay as a thin wrapper over the shared Client. Each call becomes one request against
 * the "days" routes, and the deserialized reply is returned unchanged. The class keeps no state
 * beyond the injected client, so its methods can be called in any order.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientDay : IDay
{
    private readonly Client _client;
    private const string url = "days";

    public ClientDay(Client client)
    {
        _client = client;
    }

    public async Task<OperationResult> AddAsync(Day day)
    {
        return await _client.PostAsync(url, day);
    }

    public async Task<IEnumerable<OperationResult>> AddBulkAsync(IEnumerable<Day> days)
    {
        // The bulk route is written out in full rather than built from url. The batch goes through
        // GetAsPutAsync, and the reply is read as a collection of OperationResult values.
        return await _client.GetAsPutAsync<IEnumerable<OperationResult>>("days/bulk-post", days);
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        // Deletion is a POST to days/{id} with a null body, not a DELETE request.
        return await _client.PostAsync($"{url}/{id}", null);
    }

    public async Task<IEnumerable<Day>> GetAllAsync(bool forMarking = false)
    {
        // The bool is formatted by string interpolation, so the query carries "True" or "False",
        // as in days?forMarking=False.
        return await _client.GetAsync<IEnumerable<Day>>($"{url}?forMarking={forMarking}");
    }

    public async Task<Day> GetDayAsync(long id)
    {
        return await _client.GetAsync<Day>($"{url}/{id}");
    }

    public async Task<Day> GetDayAsync(DateTime date)
    {
        // Client.GetJsonDate turns the date into a string, which is appended to the query as it
        // is.
        var sDate = Client.GetJsonDate(date);
        return await _client.GetAsync<Day>($"days/date-day?date=" + sDate);
    }

    public async Task<int> GetNormalDaysAsync()
    {
        return await _client.GetAsync<int>("days/total-normal-days");
    }

    public async Task<int> GetTotalDaysAsync()
    {
        return await _client.GetAsync<int>("days/total-days");
    }

    public async Task<int> GetTotalHolidaysAsync()
    {
        return await _client.GetAsync<int>("days/total-holidays");
    }
}
