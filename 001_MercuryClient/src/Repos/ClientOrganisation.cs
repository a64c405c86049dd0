/*
 * Reads and updates the single organisation record and its images through the shared Client, with
 * no caching.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using MercuryClient.Data;
using Image = KadSchooling.Models.Image;

namespace MercuryClient.Repos;

public class ClientOrganisation : IOrganisation
{
    private readonly Client _client;
    private const string url = "organisation";
    public ClientOrganisation(Client client)
    {
        _client = client;
    }

    public async Task<Organisation> GetOrganisationAsync()
    {
        // The plain organisation route takes no id, so one record is fetched.
        return await _client.GetAsync<Organisation>(url);
    }

    public async Task<OperationResult> EditAsync(Organisation organisation)
    {
        return await _client.PutAsync("organisation/put", organisation);
    }

    public async Task<IEnumerable<Image>> GetImagesAsync()
    {
        return await _client.GetAsync<IEnumerable<Image>>($"organisation/images");
    }

    public async Task<OperationResult> EditImagesAsync(IEnumerable<Image> images)
    {
        // Images are read and written on the same organisation/images route: GetAsync reads them
        // and PutAsync sends the list.
        return await _client.PutAsync($"organisation/images", images);
    }
}
