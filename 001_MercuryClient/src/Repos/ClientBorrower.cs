/*
 * Manages borrower records through the shared Data.Client under borrowers and checks a borrower's
 * id and password. Adds post whole Borrower objects and edits put them. Single reads and deletes
 * address borrowers/{id}, and the list comes from borrowers itself.
 */
using KadSchooling.Interfaces;
using KadSchooling.Models;

namespace MercuryClient.Repos
{
    public class ClientBorrower : IBorrower
    {
        Data.Client data;
        const string URL = "borrowers";

        public ClientBorrower(Data.Client client)
        {
            data = client;
        }

        public async Task<OperationResult> AddAsync(Borrower borrower)
        {
            return await data.PostAsync(URL, borrower);
        }

        public async Task<bool> AuthenticateAsync(string id, string password)
        {
            // Sends an anonymous object with properties named id and password to
            // borrowers/authenticate via GetAsPutAsync, and returns the bool it yields.
            return await data.GetAsPutAsync<bool>($"{URL}/authenticate", new { id, password });
        }

        public async Task<OperationResult> DeleteAsync(string id)
        {
            return await data.DeleteAsync($"borrowers/{id}");
        }

        public async Task<OperationResult> EditAsync(Borrower borrower)
        {
            return await data.PutAsync(URL, borrower);
        }

        public async Task<Borrower?> GetBorrowerAsync(string id)
        {
            return await data.GetAsync<Borrower>($"borrowers/{id}");
        }

        public async Task<IEnumerable<Borrower>> GetBorrowersAsync()
        {
            return await data.GetAsync<IEnumerable<Borrower>>(URL);
        }
    }
}
