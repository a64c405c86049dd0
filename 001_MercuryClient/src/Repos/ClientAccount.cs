/*
 * Reads data for one account id by passing relative paths under accounts to the shared
 * Data.Client. It returns a balance wrapped in an OperationResult, a list of statement entries, or
 * a statement PDF as a string. The id is URI-escaped, so spaces or ampersands cannot break the
 * query.
 */
namespace MercuryClient.Repos
{
    public class ClientAccount : KadSchooling.Interfaces.IAccount
    {
        Data.Client data;
        const string url = "accounts";

        public ClientAccount(Data.Client client)
        {
            data = client;
        }

        public async Task<KadSchooling.Models.OperationResult> GetBalanceAsync(string accountId)
        {
            return await data.GetAsync<KadSchooling.Models.OperationResult>($"accounts/balance?accountId={Uri.EscapeDataString(accountId)}");
        }

        public async Task<IEnumerable<KadSchooling.Dtos.StatementEntry>> GetStatementEntriesAsync(string accountId)
        {
            return await data.GetAsync<IEnumerable<KadSchooling.Dtos.StatementEntry>>($"accounts/statement?accountId={Uri.EscapeDataString(accountId)}");
        }

        public async Task<string?> GetStatementPdfAsync(string accountId)
        {
            return await data.GetAsync<string>($"accounts/statement-pdf?accountId={Uri.EscapeDataString(accountId)}");
        }
    }
}
