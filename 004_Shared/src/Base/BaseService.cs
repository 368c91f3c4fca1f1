/*
 * Gives request-scoped data from the current HttpContext: the caller's user id from claims, the
 * bearer token from the Authorization header, and the Accept-Language value. It also writes a
 * token into an HttpOnly cookie. Each member reads the context through the accessor when it is
 * used. Outside a request the getters return null and the cookie write does nothing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Shared.Extensions;
using System.Linq.Expressions;
using System.Security.Claims;

namespace Shared.Base
{
    public class BaseService(IHttpContextAccessor httpContextAccessor) : IBaseService
    {
        #region Properties
        private ClaimsPrincipal? User => httpContextAccessor.HttpContext?.User;
        private HttpRequest? Request => httpContextAccessor.HttpContext?.Request;
        public DateTime CurrentMyanmarDateTime => DevCode.CurrentMyanmarDateTime;
        public int? UserId => User?.GetUserId();
        public string? AccessToken
        {
            get
            {
                // Only the first Authorization value is read, and a missing header gives null.
                var authorization = Request?.Headers["Authorization"].FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(authorization) &&
                    authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    // The prefix match ignores case, so "bearer abc " becomes "abc".
                    return authorization["Bearer ".Length..].Trim();
                }

                return null;
            }
        }

        public void WriteTokenInHttpOnlyCookie(string cookieName, string token, DateTime expireTime)
        {
            // SameSite None is paired with Secure, because browsers reject SameSite=None cookies
            // that are not Secure.
            httpContextAccessor.HttpContext?.Response.Cookies.Append(cookieName, token, new CookieOptions
            {
                HttpOnly = true,
                Expires = expireTime,
                IsEssential = true,
                Secure = true,
                SameSite = SameSiteMode.None,
            });
        }

        public string? AcceptLanguage => Request?.Headers["Accept-Language"].FirstOrDefault();
        #endregion Properties
    }
}
