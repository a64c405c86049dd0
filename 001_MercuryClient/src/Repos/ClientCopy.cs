/*
 * Manages book copies through the shared Data.Client under copies. Adding posts a CopyPost and
 * editing puts one. Copies are deleted and read singly by string id at copies/{id}. Lists come
 * back for all copies, one borrower, one book or one author. GetCopyAsync is typed to allow null
 * when the client returns no copy.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientCopy : ICopy
    {
        Data.Client data;
        const string URL = "copies";

        public ClientCopy(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(CopyPost copy)
        {
            return await data.PostAsync(URL, copy);
        }

        public async Task<OperationResult> DeleteAsync(string id)
        {
            return await data.DeleteAsync($"copies/{id}");
        }

        public async Task<OperationResult> EditAsync(CopyPost copy)
        {
            return await data.PutAsync(URL, copy);
        }

        public async Task<IEnumerable<CopyResult>> GetBorrowerCopiesAsync(
            string borrowerId)
        {
            // Only the borrower id is URI-escaped here; book and author ids are ints placed into
            // the query as numbers.
            return await data.GetAsync<IEnumerable<CopyResult>>($"copies/by-borrower?borrowerId={Uri.EscapeDataString(borrowerId)}");
        }

        public async Task<CopyResult?> GetCopyAsync(string id)
        {
            return await data.GetAsync<CopyResult>($"copies/{id}");
        }

        public async Task<IEnumerable<CopyResult>> GetCopiesAsync()
        {
            return await data.GetAsync<IEnumerable<CopyResult>>(URL);
        }

        public async Task<IEnumerable<CopyResult>> GetCopiesByBookAsync(int bookId)
        {
            return await data.GetAsync<IEnumerable<CopyResult>>($"{URL}/by-book?bookId={bookId}");
        }

        public async Task<IEnumerable<CopyResult>> GetCopiesByAuthorAsync(int authorId)
        {
            return await data.GetAsync<IEnumerable<CopyResult>>($"{URL}/by-author?authorId={authorId}");
        }
    }
}
