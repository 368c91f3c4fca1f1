using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Extensions;

namespace Shared.Base
{
    /// <summary>
    /// Base of the API controllers. Every action is a POST whose JSON body is the envelope
    /// { "Data": &lt;payload&gt; }; GetData returns the payload (a model, or a bare number or string).
    /// Execute answers with the Result as the body and the HTTP status its Type implies.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ServiceFilter(typeof(DecryptRequestFilter))]
    public abstract class BaseController : ControllerBase, IAsyncActionFilter
    {
        private const string RequestBodyKey = "BaseController.RequestBody";
        private readonly IOptionsMonitor<CustomSettingModel> _setting;

        protected BaseController(IOptionsMonitor<CustomSettingModel> setting)
        {
            _setting = setting;
        }

        /// <summary>The signed-in caller's "UserId" claim, 0 without one.</summary>
        protected long CurrentUserId => User.GetUserId() ?? 0;

        [NonAction]
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // The bound body (the action's "request" argument) is kept for GetData.
            var body = context.ActionArguments.Values.FirstOrDefault(v => v is System.Text.Json.JsonElement);
            if (body is System.Text.Json.JsonElement element)
                HttpContext.Items[RequestBodyKey] = element.GetRawText();
            await next();
        }

        protected T GetData<T>()
        {
            if (HttpContext.Items[RequestBodyKey] is not string json || string.IsNullOrWhiteSpace(json))
                return default!;

            var token = JToken.Parse(json);
            if (token is JObject envelope && envelope.Count == 1 && envelope.GetValue("Data", StringComparison.OrdinalIgnoreCase) is { } data)
                token = data;
            if (token.Type == JTokenType.Null)
                return default!;
            return token.ToObject<T>()!;
        }

        protected IActionResult Execute<T>(Result<T> result)
        {
            var status = result.Type switch
            {
                EnumRespType.Success => StatusCodes.Status200OK,
                EnumRespType.NotFound => StatusCodes.Status404NotFound,
                EnumRespType.Unauthorized => StatusCodes.Status401Unauthorized,
                EnumRespType.Forbidden => StatusCodes.Status403Forbidden,
                EnumRespType.SystemError or EnumRespType.Error => StatusCodes.Status500InternalServerError,
                _ => result.IsSuccess ? StatusCodes.Status200OK : StatusCodes.Status400BadRequest,
            };
            object body = _setting.CurrentValue.EnableEncryption
                ? new EncryptedResponseModel { Data = EncryptionHelper.Encrypt(JsonConvert.SerializeObject(result)) }
                : result;
            return StatusCode(status, body);
        }
    }
}
