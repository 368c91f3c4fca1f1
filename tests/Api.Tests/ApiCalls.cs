using System.Net;
using System.Text;
using Newtonsoft.Json;
using Shared;

namespace Api.Tests;

/// <summary>
/// Keeps the status code and raw body next to the parsed Result, so tests can still assert on
/// replies whose body is not a Result.
/// </summary>
public class ApiReply<T>
{
    public HttpStatusCode Status { get; init; }
    /// <summary>The Result in the body, whatever the status (null when the body is not a Result).</summary>
    public Result<T>? Result { get; init; }
    public string Body { get; init; } = "";
    /// <summary>
    /// Filled only from the delta form of Retry-After; the date form gives null. The cast truncates
    /// fractions, so 1.9 s becomes 1.
    /// </summary>
    public int? RetryAfterSeconds { get; init; }

    public override string ToString() => $"{(int)Status} {Body}";
}

public static class ApiCalls
{
    /// <summary>POSTs the envelope { "Data": payload } that BaseController.GetData reads.</summary>
    public static async Task<ApiReply<T>> PostAsync<T>(this HttpClient client, string endpoint, object? payload)
    {
        // A null payload is sent as {"Data":null}, not as an empty body.
        var json = JsonConvert.SerializeObject(new { Data = payload });
        using var response = await client.PostAsync(endpoint, new StringContent(json, Encoding.UTF8, "application/json"));
        return await response.ReadReplyAsync<T>();
    }

    public static async Task<ApiReply<T>> ReadReplyAsync<T>(this HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        Result<T>? result = null;
        // A body that is not JSON leaves Result null instead of failing the test here. An empty
        // body also gives null.
        try { result = JsonConvert.DeserializeObject<Result<T>>(body); } catch (JsonException) { }
        return new ApiReply<T>
        {
            Status = response.StatusCode,
            Result = result,
            Body = body,
            RetryAfterSeconds = (int?)response.Headers.RetryAfter?.Delta?.TotalSeconds,
        };
    }
}
