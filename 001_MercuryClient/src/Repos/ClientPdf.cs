/*
 * Sends a Pdf model to the "pdf" route through GetAsPutAsync and returns the reply as raw bytes.
 */
using KadSchooling.Models;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientPdf
{
    private readonly Client _client;

    public ClientPdf(Client client)
    {
        _client = client;
    }

    public async Task<byte[]> SaveAsync(Pdf pdf)
    {
        return await _client.GetAsPutAsync<byte[]>("pdf", pdf);
    }
}
