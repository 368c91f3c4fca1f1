using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Shared.Base;
using Shared.Enums;

namespace Shared.Services.ApiServices
{
    /// <summary>
    /// The client side of the API contract: the payload goes as { "Data": payload } (encrypted when
    /// CustomSettingModel.EnableEncryption is on) through the named client "IHttpClientFactory",
    /// and the reply body is read as the Result whatever the HTTP status. Network failures are not
    /// caught: they reach the caller.
    /// </summary>
    public class HttpClientService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly CustomSettingModel _setting;

        public HttpClientService(IHttpClientFactory httpClientFactory, IOptions<CustomSettingModel> setting)
        {
            _httpClientFactory = httpClientFactory;
            _setting = setting.Value;
        }

        public async Task<Result<T>> Execute<T>(EnumHttpMethod method, string endpoint, object payload)
        {
            var body = _setting.EnableEncryption
                ? JsonConvert.SerializeObject(new RequestEnvelope<string>(EncryptionHelper.Encrypt(JsonConvert.SerializeObject(payload))))
                : JsonConvert.SerializeObject(new RequestEnvelope<object>(payload));

            var client = _httpClientFactory.CreateClient("IHttpClientFactory");
            using var request = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), endpoint)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            };
            using var response = await client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();

            Result<T>? result = null;
            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    if (_setting.EnableEncryption)
                        text = EncryptionHelper.Decrypt(JsonConvert.DeserializeObject<EncryptedResponseModel>(text)!.Data);
                    result = JsonConvert.DeserializeObject<Result<T>>(text);
                }
                catch (Exception ex) when (ex is JsonException or FormatException or CryptographicException or ArgumentNullException)
                {
                    // Not a Result (e.g. a proxy's error page): answered from the status below.
                }
            }

            return result ?? (response.StatusCode == HttpStatusCode.Unauthorized
                ? Result<T>.UnauthorizedError("Unauthorized.")
                : Result<T>.SystemError($"The server answered {(int)response.StatusCode} {response.ReasonPhrase} without a result."));
        }
    }
}
