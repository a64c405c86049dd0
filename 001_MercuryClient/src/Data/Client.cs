/*
 * Wraps a shared HttpClient so that each call goes to the state's base URL under /api/, with a
 * fresh ApiKey header set just before it is sent. Results are read as JSON. String targets are
 * instead read as raw text, and byte[] targets are read as a quoted base64 text body. Put, delete
 * and GetAsPutAsync calls all travel as HTTP POST. Failure handling differs: GetAsPutAsync and
 * GetAsync return default on any exception, PostAsync returns a failed OperationResult, and
 * DeleteAsync lets exceptions reach the caller.
 */
using KadSchooling.Dtos;
using KadSchooling.Models;
using Newtonsoft.Json;
using System.Net.Http.Json;

namespace MercuryClient.Data;
public class Client
{
    /// <summary>
    /// Shared HttpClient whose default headers AddHeaders rewrites before each request, so the
    /// ApiKey header applies to every request made through it.
    /// </summary>
    HttpClient _client;
    State _state;

    public Client(HttpClient client, State State)
    {
        _client = client;
        _state = State;
    }

    /// <summary>
    /// Sends a POST even though the name says put. On any exception, including a non-JSON body, the
    /// message goes to the console and the result is default(T), so callers cannot tell a failure
    /// from an empty reply.
    /// </summary>
    public async Task<T?> GetAsPutAsync<T>(string path, object? model = null)
    {
        try
        {
            // The path is relative to /api/; for example "enrollment" becomes BaseUrl +
            // "/api/enrollment".
            path = _state.BaseUrl + "/api/" + path;

            AddHeaders();

            var response = await _client.PostAsJsonAsync(path, model);
            if (response != null && response.Content != null)
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)(await response.Content.ReadAsStringAsync());
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // The body is expected to be a JSON string holding base64 text, so its quotes
                    // are stripped before decoding; text that is not valid base64 throws and lands
                    // in the catch.
                    return (T)(object)Convert.FromBase64String(body.Replace("\"", "").Trim());
                }
                return
                    await response.Content.ReadFromJsonAsync<T>();

            }
            return default(T);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            return default(T);
        }
    }
    public Task<OperationResult?> PutAsync(string path, object model)
    {
        return this.PostAsync(path, model);
    }
    /// <summary>
    /// On a network or parse failure, writes the message to the console and returns a failed result
    /// that carries it.
    /// </summary>
    public async Task<OperationResult?> PostAsync(string path, object? model = null)
    {
        try
        {
            path = _state.BaseUrl + "/api/" + path;

            AddHeaders();

            var response = await _client.PostAsJsonAsync(path, model);
            if (response != null && response.Content != null)
            {
                return
                    await response.Content.ReadFromJsonAsync<OperationResult>();

            }
            // Reached only when the response or its content is null; unlike the catch branch, this
            // yields null rather than a failed result.
            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            return new OperationResult { IsSuccess = false, Message = ex.Message };
        }
    }
    



    public async Task<T?> GetAsync<T>(string path, object? model = null)
    {
        path = _state.BaseUrl + "/api/" + path;

        AddHeaders();
        try
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)await this._client.GetStringAsync(path);
            }
            if (typeof(T) == typeof(byte[]))
            {
                // A byte[] request is sent as a POST carrying the model, not a GET; the body is
                // then decoded as base64 the same way as in GetAsPutAsync.
                var response = await _client.PostAsJsonAsync(path, model);
                if (response != null)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    return (T)(object)Convert.FromBase64String(body.Replace("\"", "").Trim());
                }
            }
            // GetFromJsonAsync throws on a non-success status code, which the catch turns into
            // default.
            return
                await this._client.GetFromJsonAsync<T>(path);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return default;
        }

    }










    public static string GetJsonDate(DateTime dateTime)
    {
        var format = new JsonSerializerSettings { DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ" };
        // The serialized value is a JSON string, so its surrounding quotes are removed to give the
        // bare formatted text.
        return JsonConvert.SerializeObject(dateTime, format).Replace("\"", "");
    }
    public async Task<OperationResult?> DeleteAsync(string path)
    {
        path = _state.BaseUrl + "/api/" + path;

        AddHeaders();

        // Deletion is a POST with no body to the given path; there is no try block here, so
        // network and parse errors propagate to the caller.
        var response = await _client.PostAsync(path, null);
        if (response != null && response.Content != null)
             
        {
            return
            await response.Content.ReadFromJsonAsync<OperationResult>();
        }
            return null;
    }
    void AddHeaders()
    {
        // The existing value is removed first because Add would otherwise append a second ApiKey
        // value to the shared headers.
        if (_client.DefaultRequestHeaders.Contains("ApiKey"))
        {
            _client.DefaultRequestHeaders.Remove("ApiKey");
        }
        this._client.DefaultRequestHeaders.Add("ApiKey", KadSchooling.Dtos.Extensions.SetApiKey());
    }
    public class Env
    {
        public bool IsDev { get; set; }
    }
}
