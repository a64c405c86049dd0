/*
 * Checks the HTTP client against a handler that answers every request with one fixed status and
 * body. The tests cover how the client builds the URL and key header, which verb each call sends,
 * how string and byte-array results are read, and what a failed call gives back. Each test builds
 * its own client with Make, then inspects the requests the handler recorded.
 */
using System.Net;
using KadSchooling.Dtos;
using KadSchooling.Models;
using MercuryClient.Data;

namespace Mercury.Tests;

public class ClientTests
{
    /// <summary>
    /// Returns the handler as well, so a test can read back what was sent; each client gets a State
    /// of its own.
    /// </summary>
    static (Client, FakeHandler) Make(HttpStatusCode status, string body)
    {
        var handler = new FakeHandler(_ => (status, body));
        return (new Client(new HttpClient(handler), new State()), handler);
    }

    [Fact]
    public async Task Url_is_base_plus_api_and_the_key_header_is_replaced_not_piled_up()
    {
        var (client, handler) = Make(HttpStatusCode.OK, "[]");

        await client.GetAsync<List<Exam>>("exams/local-data");
        await client.GetAsync<List<Exam>>("exams/local-data");

        // The second request is the one checked, so a header added on every call would show up
        // here as two values.
        var request = handler.Sent[1].Request;
        Assert.Equal(Settings.BaseUrl + "/api/exams/local-data", request.RequestUri!.ToString());
        Assert.Equal([Settings.ApiKey], request.Headers.GetValues("ApiKey"));
    }

    [Fact]
    public async Task Get_sends_GET_while_byte_array_gets_and_puts_send_POST()
    {
        // Every call gets the same quoted base64 body. Only the byte-array call's result is
        // checked, and it decodes to 1, 2, 3.
        var (client, handler) = Make(HttpStatusCode.OK, "\"AQID\"");

        await client.GetAsync<List<Exam>>("exams");
        var bytes = await client.GetAsync<byte[]>("pdf", new { Id = 1 });
        await client.GetAsPutAsync<OperationResult>("exams/put", new { Id = 1 });

        Assert.Equal(["GET", "POST", "POST"], handler.Sent.Select(x => x.Request.Method.Method));
        // A call given a body object sends it as camel-case JSON, so Id goes out as "id".
        Assert.Equal("{\"id\":1}", handler.Sent[1].Body);
        Assert.Equal(new byte[] { 1, 2, 3 }, bytes);
    }

    [Fact]
    public async Task A_string_result_is_the_raw_body_with_its_quotes()
    {
        var (client, _) = Make(HttpStatusCode.OK, "\"secret\"");

        Assert.Equal("\"secret\"", await client.GetAsync<string>("students/pwd?id=1"));
        Assert.Equal("\"secret\"", await client.GetAsPutAsync<string>("students/enrol-html"));
    }

    [Fact]
    public async Task A_base64_body_is_decoded_with_quotes_and_spaces_stripped()
    {
        // The leading space, the quotes and the trailing newline must all be removed before
        // decoding, or the base64 read fails.
        var (client, _) = Make(HttpStatusCode.OK, " \"aGk=\"\n");

        Assert.Equal("hi"u8.ToArray(), await client.GetAsPutAsync<byte[]>("reports/pdf", new { }));
    }

    [Fact]
    public async Task A_failed_call_gives_default_or_a_failed_result()
    {
        var (client, _) = Make(HttpStatusCode.InternalServerError, "<html>error</html>");

        // A 500 with an HTML body: typed reads fall back to their default, which is false for bool
        // and null for the rest.
        Assert.False(await client.GetAsync<bool>("students/exists?id=1"));
        Assert.Null(await client.GetAsync<List<Exam>>("exams"));
        Assert.Null(await client.GetAsPutAsync<OperationResult>("exams/put", new { }));
        foreach (var result in new[] { await client.PostAsync("exams", new { }), await client.PutAsync("exams/put", new { }) })
        {
            Assert.False(result!.IsSuccess);
            // The message is the JSON reader's error on the HTML's leading '<', so the body is
            // parsed whatever the status.
            Assert.StartsWith("'<' is an invalid start of a value.", result.Message);
        }
    }

    [Fact]
    public async Task Delete_sends_a_POST_with_no_body_and_reads_the_result()
    {
        var (client, handler) = Make(HttpStatusCode.OK, "{\"isSuccess\":true,\"message\":\"gone\"}");

        var result = await client.DeleteAsync("exams/4");

        Assert.Equal(HttpMethod.Post, handler.Sent[0].Request.Method);
        // No content is attached, so the handler records a null body.
        Assert.Null(handler.Sent[0].Body);
        Assert.True(result!.IsSuccess);
        Assert.Equal("gone", result.Message);
    }
}
