using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace Shared
{
    /// <summary>
    /// When EnableEncryption is on, turns the body { "Data": "&lt;cipher&gt;" } into { "Data": &lt;payload&gt; }
    /// before model binding, so GetData reads the plain payload.
    /// </summary>
    public class DecryptRequestFilter(IOptionsMonitor<CustomSettingModel> setting) : IAsyncResourceFilter
    {
        public async Task OnResourceExecutionAsync(ResourceExecutingContext context, ResourceExecutionDelegate next)
        {
            var request = context.HttpContext.Request;
            // A missing ContentLength, as with chunked bodies, counts as non-empty through ?? 1.
            // Only an explicit zero length skips the rewrite.
            if (setting.CurrentValue.EnableEncryption && (request.ContentLength ?? 1) > 0 && request.HasJsonContentType())
            {
                // Disposing the reader also disposes the original body stream. That is why the
                // body is always replaced below, even when nothing was decrypted.
                using var reader = new StreamReader(request.Body, Encoding.UTF8);
                var body = await reader.ReadToEndAsync();
                // Only a string "Data" is decrypted. Any other JSON is passed on unchanged, and a
                // body that is not JSON makes JToken.Parse throw.
                if (JToken.Parse(body) is JObject envelope && envelope.GetValue("Data", StringComparison.OrdinalIgnoreCase) is JValue { Type: JTokenType.String } cipher)
                {
                    // The decrypted text must itself be JSON, or Parse throws. Other properties of
                    // the envelope are dropped.
                    var plain = new JObject { ["Data"] = JToken.Parse(EncryptionHelper.Decrypt((string)cipher!)) };
                    body = plain.ToString(Newtonsoft.Json.Formatting.None);
                }
                // The original stream is already consumed, so later model binding reads this
                // in-memory copy. ContentLength is set to match its byte count.
                var bytes = Encoding.UTF8.GetBytes(body);
                request.Body = new MemoryStream(bytes);
                request.ContentLength = bytes.Length;
            }
            await next();
        }
    }
}
