/*
 * Implements IBook as one Data.Client call per method under books. BookPost bodies are posted to
 * add and put to edit. Reads return BookResult objects for a single id, for all books, or for one
 * publisher's books. Deletion and single reads share the books/{id} path and differ only in the
 * client method used.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos
{
    public class ClientBook : IBook
    {
        Data.Client data;
        const string URL = "books";

        public ClientBook(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(BookPost book)
        {
            return await data.PostAsync(URL, book);
        }

        public async Task<OperationResult> DeleteAsync(int id)
        {
            return await data.DeleteAsync($"{URL}/{id}");
        }

        public async Task<OperationResult> EditAsync(BookPost book)
        {
            return await data.PutAsync(URL, book);
        }

        public async Task<BookResult> GetBookAsync(int id)
        {
            return await data.GetAsync<BookResult>($"{URL}/{id}");
        }

        public async Task<IEnumerable<BookResult>> GetBooksAsync()
        {
            return await data.GetAsync<IEnumerable<BookResult>>(URL);
        }

        public async Task<IEnumerable<BookResult>> GetBooksAsync(int publisherId)
        {
            // The publisher id is an int, so it goes into the query unescaped: 12 gives
            // books/by-publisher?publisherId=12.
            return await data.GetAsync<IEnumerable<BookResult>>($"{URL}/by-publisher?publisherId={publisherId}");
        }
    }
}
