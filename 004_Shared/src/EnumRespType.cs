/*
 * Classifies a response outcome as success, warning, or one of several error kinds.
 */
namespace Shared
{
    public enum EnumRespType
    {
        None,
        Success,
        Error,
        ValidationError,
        SystemError,
        NotFound,
        DuplicateRecord,
        InvalidData,
        BadRequest,

        Warning,
        Unauthorized,
        Forbidden
    }
}
