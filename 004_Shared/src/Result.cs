namespace Shared
{
    /// <summary>
    /// Envelope every service returns: IsSuccess and Type tell the outcome, Data carries the payload.
    /// Public setters keep it readable by both System.Text.Json and Newtonsoft on the client.
    /// </summary>
    public class Result<T>
    {
        public bool IsSuccess { get; set; }
        public T? Data { get; set; }
        public string Message { get; set; } = string.Empty;
        public EnumRespType Type { get; set; }

        /// <summary>
        /// For Result&lt;string&gt;, a single-argument Success("x") binds to the message overload
        /// below, which sets Message and leaves Data null. Pass a message too, to make "x" the
        /// data.
        /// </summary>
        public static Result<T> Success(T data, string message = "Success") => Create(true, EnumRespType.Success, message, data);
        public static Result<T> Success(string message) => Create(true, EnumRespType.Success, message, default);
        /// <summary>
        /// Every failure factory sets IsSuccess to false, and data is optional. Only the two
        /// Success overloads produce IsSuccess true.
        /// </summary>
        public static Result<T> ValidationError(string message, T? data = default) => Create(false, EnumRespType.ValidationError, message, data);
        public static Result<T> NotFoundError(string message, T? data = default) => Create(false, EnumRespType.NotFound, message, data);
        public static Result<T> BadRequestError(string message, T? data = default) => Create(false, EnumRespType.BadRequest, message, data);
        public static Result<T> DuplicateRecordError(string message, T? data = default) => Create(false, EnumRespType.DuplicateRecord, message, data);
        public static Result<T> SystemError(string message, T? data = default) => Create(false, EnumRespType.SystemError, message, data);
        public static Result<T> UnauthorizedError(string message, T? data = default) => Create(false, EnumRespType.Unauthorized, message, data);
        public static Result<T> ForbiddenError(string message, T? data = default) => Create(false, EnumRespType.Forbidden, message, data);
        public static Result<T> Error(string message, T? data = default) => Create(false, EnumRespType.Error, message, data);

        /// <summary>
        /// The single place that builds a Result, so IsSuccess and Type always agree: true goes
        /// only with EnumRespType.Success.
        /// </summary>
        private static Result<T> Create(bool isSuccess, EnumRespType type, string message, T? data) =>
            new() { IsSuccess = isSuccess, Type = type, Message = message, Data = data };
    }
}
