using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MySqlConnector;
using Newtonsoft.Json;
using Shared;

namespace Domain.Filters;

/// <summary>
/// Catches <see cref="MySqlException"/> error 1062 (Duplicate entry) anywhere in a request's
/// exception chain (including DbUpdateException wrapping, via InnerException walk) and turns it
/// into a 400 response carrying <c>DuplicateRecordError</c> with a Myanmar message. The database's
/// unique indexes do the real enforcement; this only translates what they reject into a readable message.
///
/// Registered globally via <c>MvcOptions.Filters</c> (see <c>FeatureManager.AddAuth</c>), so every
/// controller action gets it.
/// </summary>
public class DuplicateKeyExceptionFilter : IExceptionFilter
{
    /// <summary>
    /// A single user-facing Myanmar message for every uniqueness conflict.
    /// </summary>
    private const string DuplicateMessage =
        "ထည့်သွင်းသော အချက်အလက်သည် ရှိပြီးသား ဖြစ်နေပါသည်။ ပြန်လည်စစ်ဆေးပြီး ထပ်မံကြိုးစားပါ။";

    private readonly CustomSettingModel _setting;
    private readonly ILogger<DuplicateKeyExceptionFilter> _logger;

    public DuplicateKeyExceptionFilter(IOptionsMonitor<CustomSettingModel> setting, ILogger<DuplicateKeyExceptionFilter> logger)
    {
        // The value is read once when the filter is constructed; a settings change applies only to
        // filter instances created later.
        _setting = setting.CurrentValue;
        _logger = logger;
    }

    public void OnException(ExceptionContext context)
    {
        // Filters run in order, so an earlier handler that already marked the exception handled is
        // left alone. Non-duplicate errors fall through to normal handling.
        if (context.ExceptionHandled || !IsDuplicateKey(context.Exception)) return;

        _logger.LogWarning(context.Exception, "Duplicate key violation on {Path}", context.HttpContext.Request.Path);

        var result = Result<object>.DuplicateRecordError(DuplicateMessage, null);

        // The response body is encrypted when encryption is enabled in the settings.
        var data = _setting.EnableEncryption
            ? (object)new Shared.Base.EncryptedResponseModel
            {
                Data = EncryptionHelper.Encrypt(JsonConvert.SerializeObject(result))
            }
            : result;

        // Returns 400 instead of 500, so a duplicate is reported as a problem with the client's
        // input.
        context.Result = new BadRequestObjectResult(data);
        context.ExceptionHandled = true;
    }

    private static bool IsDuplicateKey(Exception exception)
    {
        // Walks the whole InnerException chain, because EF Core wraps the MySQL error in
        // DbUpdateException, sometimes more than one level deep.
        for (Exception? ex = exception; ex != null; ex = ex.InnerException)
        {
            // DuplicateKeyEntry (1062) is MySQL's duplicate-entry code. Other constraint errors, such
            // as a foreign-key failure, are not caught here.
            if (ex is MySqlException mySqlException && mySqlException.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
            {
                return true;
            }
        }
        return false;
    }
}
