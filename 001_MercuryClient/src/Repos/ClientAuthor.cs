/*
 * Performs author create, read, update and delete by sending Author models to the shared
 * Data.Client under authors. It posts to add, puts to edit, and deletes and gets by int id at
 * authors/{id}. The full list comes from authors itself. Each method makes one call and returns
 * its result unchanged.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;

namespace MercuryClient.Repos
{
    public class ClientAuthor : IAuthor
    {
        Data.Client data;
        const string URL = "authors";

        public ClientAuthor(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(Author author)
        {
            return await data.PostAsync(URL, author);
        }

        public async Task<OperationResult> DeleteAsync(int id)
        {
            return await data.DeleteAsync($"{URL}/{id}");
        }

        public async Task<OperationResult> EditAsync(Author author)
        {
            return await data.PutAsync(URL, author);
        }

        public async Task<Author> GetAuthorAsync(int id)
        {
            return await data.GetAsync<Author>($"{URL}/{id}");
        }

        public async Task<IEnumerable<Author>> GetAuthorsAsync()
        {
            return await data.GetAsync<IEnumerable<Author>>(URL);
        }
    }
}
