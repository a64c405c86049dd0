/*
 * Maps enrollment operations onto the enrollment endpoints through Client and holds no state of
 * its own; all writes, including processing, are sent as POST and return the server's
 * OperationResult.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using KadSchooling.PostDtos;

namespace MercuryClient.Data;
public class ClientApplication : IEnrollment
{
    const string url = "enrollment";// should be controller name
    Client _client;
    public ClientApplication(Client client)
    {
        _client = client;
    }

    public async Task<OperationResult?> AddAsync(EnrollmentApplicationPost application)
    {
        return await _client.PostAsync(url, application);
    }

    public async Task<IEnumerable<ApplicationDto>?> GetAllAsync()
    {
        return await _client.GetAsync<IEnumerable<ApplicationDto>>(url);
    }

    public async Task<IEnumerable<ApplicationDto>?> GetAllAsync(StatusOfApplication status)
    {
        // The status enum is formatted into the query string by its name.
        return await _client.GetAsync<IEnumerable<ApplicationDto>>($"{url}/applications-by-status?status={status}");
    }

    public async Task<EnrollmentApplication?> GetApplicationAsync(long id)
    {
        return await _client.GetAsync<EnrollmentApplication>($"{url}/{id}");
    }

    public async Task<OperationResult?> ProcessAsync(EnrollmentApplicationPost application)
    {
        // Processing posts to enrollment/put rather than to the base route used by AddAsync.
        return await _client.PutAsync("enrollment/put", application);
    }
}
