/*
 * Contract for request-scoped values (user id, bearer token, language, current date-time) and for
 * writing token cookies.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using System.Linq.Expressions;

namespace Shared.Base
{
    public interface IBaseService
    {
        string? AcceptLanguage { get; }
        string? AccessToken { get; }
        int? UserId { get; }
        DateTime CurrentMyanmarDateTime { get; }
        void WriteTokenInHttpOnlyCookie(string cookieName, string token, DateTime expireTime);
    }
}
