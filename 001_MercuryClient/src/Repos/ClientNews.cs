/*
 * Handles newsletters. GetAllAsync fetches from news/local-data on every call, and the lookup by
 * id and the newest-four list filter that fresh list in memory. Successful adds and deletes store
 * a reloaded list in State.News, but the reads here go to the server each time. Single newsletters
 * and their image galleries come from their own routes.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos;

public class ClientNews : INew
{
    private readonly Client _client;
    private readonly State _state;
    private const string url = "news";

    public ClientNews(Client client, State state)
    {
        _client = client;
        _state = state;
    }

    public async Task<OperationResult> AddAsync(NewsletterPost post)
    {
        var added = await _client.PostAsync(url, post);
        // The reload happens only on success with a model. The cached list is cleared and then
        // replaced by a fresh fetch.
        if (added.IsSuccess && added.Model is not null)
        {
            // to trigger the loading of the news
            _state.News = null;
            _state.News = await GetAllAsync();
        }

        return added;
    }

    public async Task<OperationResult> DeleteAsync(long id)
    {
        var deleted = await _client.PostAsync($"{url}/{id}", null);
        // Deletion reloads the list on IsSuccess alone, without checking Model.
        if (deleted.IsSuccess)
        {
            // to trigger the loading of the news
            _state.News = null;
            _state.News = await GetAllAsync();
        }

        return deleted;
    }

    public async Task<OperationResult> EditImagesAsync(IEnumerable<ImagePost> images)
    {
        // The image list goes as one PUT body to news/put, with a single OperationResult for the
        // batch.
        return await _client.PutAsync("news/put", images);
    }

    public async Task<IEnumerable<NewsDto>> GetAllAsync()
    {
        return await GetLocalNewsAsync();
    }

    public async Task<Newsletter> GetNewsAsync(long id)
    {
        return await _client.GetAsync<Newsletter>($"{url}/{id}");
    }


    public async Task<IEnumerable<NewsDto>> GetLocalNewsAsync()
    {
        return await _client.GetAsync<IEnumerable<NewsDto>>("news/local-data");
    }

    public async Task<NewsDto> GetNewsDtoAsync(long id)
    {
        var news = await GetAllAsync();
        // An unknown id yields a new empty NewsDto rather than null.
        return news?.FirstOrDefault(x => x.Id == id) ?? new NewsDto();
    }

    public async Task<IEnumerable<NewsDto>> GetTopFourAsync()
    {
        var news = await GetAllAsync();
        // Items are sorted by PostDate, newest first. With seven items the latest four are
        // returned; with two items, both are returned.
        return news?.OrderByDescending(x=>x.PostDate).Take(4) ?? Array.Empty<NewsDto>();
    }

    public async Task<IEnumerable<Image>> GetImagesAsync(long id)
    {
        return await _client.GetAsync<IEnumerable<Image>>($"{url}/gallery?id={id}");
    }
}
