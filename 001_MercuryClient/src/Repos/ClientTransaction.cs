/*
 * Reads and records book transactions under the "transactions" route of the shared Data.Client,
 * implementing ITransaction. Reads come in three families: all transactions, by copy and by
 * borrower. Each family has a dated overload that adds opening and closing query values formatted
 * by Client.GetJsonDate. A single transaction is fetched by its id in the path, and new ones are
 * posted as a BookTransactionPost to the route root.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;
using MercuryClient.Data;

namespace MercuryClient.Repos
{
    public class ClientTransaction : ITransaction
    {
        private Data.Client _client;

        private const string URL = "transactions";

        public ClientTransaction(Data.Client client)
        {
            _client = client;
        }

        public async Task<BookTransactionResult> GetTransactionAsync(long id)
        {
            return await _client.GetAsync<BookTransactionResult>($"{URL}/{id}");
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsAsync()
        {
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>(URL);
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsAsync(DateTime opening, DateTime closing)
        {
            // The pieces join into transactions/dated?opening=<date>&closing=<date>, and both
            // bounds are always sent.
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>
                ($"{URL}/dated?" +
                $"opening={Client.GetJsonDate(opening)}&" +
                $"closing={Client.GetJsonDate(closing)}");
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsByCopyAsync(string copyId)
        {
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>
                ($"{URL}/by-copy?copyId={copyId}");
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsByCopyAsync
            (string copyId, DateTime opening, DateTime closing)
        {
            // For copyId C7 this gives
            // transactions/dated-by-copy?copyId=C7&opening=...&closing=..., with the & that ends
            // each piece joining it to the next value.
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>
                ($"{URL}/dated-by-copy?copyId={copyId}&" +
                $"opening={Client.GetJsonDate(opening)}&" +
                $"closing={Client.GetJsonDate(closing)}");
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsByBorrowerAsync(string borrowerId)
        {
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>
                ($"{URL}/by-borrower?borrowerId={borrowerId}");
        }

        public async Task<IEnumerable<BookTransactionResult>> GetTransactionsByBorrowerAsync
            (string borrowerId, DateTime opening, DateTime closing)
        {
            return await _client.GetAsync<IEnumerable<BookTransactionResult>>
                ($"{URL}/dated-by-borrower?borrowerId={borrowerId}&" +
                $"opening={Client.GetJsonDate(opening)}&" +
                $"closing={Client.GetJsonDate(closing)}");
        }

        /// <summary>
        /// This posts to the bare route, the same path GetTransactionsAsync reads from, and returns
        /// the OperationResult from Data.Client without checking it.
        /// </summary>
        public async Task<OperationResult> PostAsync(BookTransactionPost transaction)
        {
            return await _client.PostAsync(URL, transaction);
        }
    }
}
