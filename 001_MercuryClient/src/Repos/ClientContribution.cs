/*
 * Manages contributions through the shared Data.Client under contributions. It sends
 * ContributionPost bodies to add (post) and edit (put) and reads back ContributionResult objects.
 * Reads return one contribution by id, the full list, or the lists for one author or one book,
 * each through a query on its own sub-path. Every method makes one call and returns the client's
 * result as is.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientContribution : IContribution
    {
        Data.Client data;
        const string URL = "contributions";

        public ClientContribution(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(ContributionPost dto)
        {
            return await data.PostAsync(URL, dto);
        }

        public async Task<OperationResult> DeleteAsync(int id)
        {
            return await data.DeleteAsync($"{URL}/{id}");
        }

        public async Task<OperationResult> EditAsync(ContributionPost dto)
        {
            return await data.PutAsync(URL, dto);
        }

        public async Task<ContributionResult> GetContributionAsync(int id)
        {
            return await data.GetAsync<ContributionResult>($"{URL}/{id}");
        }

        public async Task<IEnumerable<ContributionResult>> GetContributionsAsync()
        {
            return await data.GetAsync<IEnumerable<ContributionResult>>(URL);
        }

        public async Task<IEnumerable<ContributionResult>> GetContributionsByAuthorAsync(int authorId)
        {
            // Int ids need no escaping: authorId 3 gives contributions/by-author?authorId=3.
            return await data.GetAsync<IEnumerable<ContributionResult>>($"{URL}/by-author?authorId={authorId}");
        }

        public async Task<IEnumerable<ContributionResult>> GetContributionsByBookAsync(int bookId)
        {
            return await data.GetAsync<IEnumerable<ContributionResult>>($"{URL}/by-book?bookId={bookId}");
        }
    }
}
