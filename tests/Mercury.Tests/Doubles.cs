/*
 * Test doubles: an HTTP handler that records each request and answers with the test's text, and an
 * IJSRuntime that serves the three localStorage calls from a dictionary.
 */
using System.Net;
using System.Text;
using Microsoft.JSInterop;

namespace Mercury.Tests;

/// <summary>Answers every request with the text the test gives and keeps what was sent.</summary>
public class FakeHandler(Func<HttpRequestMessage, (HttpStatusCode, string)> answer) : HttpMessageHandler
{
    /// <summary>
    /// Filled in the order requests are sent; Body is null when a request had no content.
    /// </summary>
    public List<(HttpRequestMessage Request, string? Body)> Sent { get; } = [];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The content is read as text here, so tests can compare the sent JSON as a string.
        Sent.Add((request, request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        var (status, body) = answer(request);
        // Every answer is labelled UTF-8 JSON, whatever the status.
        return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
    }
}

/// <summary>localStorage held in a dictionary, for LocalDb.</summary>
public class FakeStorage : IJSRuntime
{
    public Dictionary<string, string> Items { get; } = [];

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
    {
        object? result = null;
        switch (identifier)
        {
            case "localStorage.getItem":
                // A missing key gives null, as browser local storage does.
                result = Items.GetValueOrDefault((string)args![0]!);
                break;
            case "localStorage.setItem":
                Items[(string)args![0]!] = (string)args[1]!;
                break;
            case "localStorage.removeItem":
                Items.Remove((string)args![0]!);
                break;
        }
        // setItem, removeItem and any unknown identifier give a null result.
        return ValueTask.FromResult((TValue)result!);
    }

    /// <summary>
    /// The token is ignored.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => InvokeAsync<TValue>(identifier, args);
}
