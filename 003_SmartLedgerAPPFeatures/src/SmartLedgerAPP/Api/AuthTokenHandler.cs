using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Domain.Features.AuthFeatures;
using Newtonsoft.Json;
using Shared;
using SmartLedgerAPP.Features.Auth;

namespace SmartLedgerAPP.Api;

// Attaches the session bearer token to every outgoing /api call and, on a 401, renews the access token
// via the refresh token and replays the original request.
public class AuthTokenHandler : DelegatingHandler
{
  // Only one refresh at a time: the first 401 renews the token and replays; overlapping calls wait on the
  // lock and re-check (the token may already have been renewed) instead of rotating the refresh token twice.
  private static readonly SemaphoreSlim RefreshLock = new(1, 1);

  protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
  {
    if (IsAuthEndpoint(request))          // login/refresh themselves: never carry a token, never auto-retry
      return await base.SendAsync(request, cancellationToken);

    // The replay below needs the body to exist twice - buffer it now.
    if (request.Content is not null)
      await request.Content.LoadIntoBufferAsync();

    // Captured before sending so RefreshAsync can tell whether another request renewed the token
    // while this one was in flight.
    var tokenUsed = TokenStore.Token;
    SetBearer(request, tokenUsed);
    var response = await base.SendAsync(request, cancellationToken);

    if (response.StatusCode != HttpStatusCode.Unauthorized || string.IsNullOrWhiteSpace(TokenStore.RefreshToken))
      return response;

    if (!await RefreshAsync(request.RequestUri, tokenUsed, cancellationToken))
      return response;                    // refresh impossible/rejected: surface the original 401

    // The 401 is dropped here because the replay's response takes its place.
    response.Dispose();
    var retry = CloneRequest(request);
    // Read again from the store to pick up the renewed token.
    SetBearer(retry, TokenStore.Token);
    // The replay's response is returned as-is; a second 401 is not refreshed again, so each call
    // renews at most once.
    return await base.SendAsync(retry, cancellationToken);
  }

  // True once TokenStore carries a fresh access token (renewed here, or by another in-flight request).
  private async Task<bool> RefreshAsync(Uri? anyApiUri, string? tokenUsed, CancellationToken cancellationToken)
  {
    // Acquired outside the try: if cancellation fires while waiting, nothing is held and the
    // finally must not release.
    await RefreshLock.WaitAsync(cancellationToken);
    try
    {
      // A changed token counts as a renewal only while IsAuthenticated holds; otherwise this
      // request goes on to refresh itself.
      if (TokenStore.Token != tokenUsed && TokenStore.IsAuthenticated)
        return true;                      // another request already renewed the session

      var refreshToken = TokenStore.RefreshToken;
      if (string.IsNullOrWhiteSpace(refreshToken))
        return false;

      var body = JsonConvert.SerializeObject(new RequestEnvelope<RefreshTokenRequestModel>(new RefreshTokenRequestModel { RefreshToken = refreshToken }));
      // The leading "/" makes the path resolve from the host root, so only scheme, host and port
      // of the request URI are kept.
      using var refreshRequest = new HttpRequestMessage(HttpMethod.Post, new Uri(anyApiUri!, "/" + ApiEndpoints.RefreshToken))
      {
        Content = new StringContent(body, Encoding.UTF8, "application/json")
      };

      // Inner handler send (SendAsync would loop into this override again).
      HttpResponseMessage refreshResponse;
      try { refreshResponse = await base.SendAsync(refreshRequest, cancellationToken); }
      catch (HttpRequestException) { return false; }   // backend unreachable: keep the session, just don't retry

      using (refreshResponse)
      {
        var result = JsonConvert.DeserializeObject<Result<LoginResponseModel>>(await refreshResponse.Content.ReadAsStringAsync(cancellationToken));
        if (refreshResponse.IsSuccessStatusCode && result is { IsSuccess: true, Data: not null })
        {
          TokenStore.Apply(result.Data);  // rotated pair replaces both
          return true;
        }
        if (refreshResponse.StatusCode == HttpStatusCode.Unauthorized)
          TokenStore.EndSession();        // refresh token rejected/revoked: end the session
        return false;                     // other failures: keep the session, just don't retry
      }
    }
    finally
    {
      // Released on every exit, including exceptions and cancellation, or every later refresh
      // would wait forever.
      RefreshLock.Release();
    }
  }

  private static bool IsAuthEndpoint(HttpRequestMessage request) =>
    request.RequestUri?.AbsolutePath.StartsWith("/api/auth/", StringComparison.OrdinalIgnoreCase) ?? false;

  private static void SetBearer(HttpRequestMessage request, string? token) =>
    request.Headers.Authorization = string.IsNullOrWhiteSpace(token) ? null : new AuthenticationHeaderValue("Bearer", token);

  // HttpRequestMessage can only be sent once, so the replay gets a shallow copy carrying the buffered body.
  private static HttpRequestMessage CloneRequest(HttpRequestMessage request)
  {
    var clone = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content, Version = request.Version };
    foreach (var h in request.Headers)
      clone.Headers.TryAddWithoutValidation(h.Key, h.Value);
    return clone;
  }
}
