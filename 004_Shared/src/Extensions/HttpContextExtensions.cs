/*
 * Builds a flat UserClaims view of the current user, either from an authenticated ClaimsPrincipal
 * or from a Base64-encoded cookie on the request. GetUserId parses the numeric id claim, and User
 * uses it to accept the cookie only when the cookie's UserId equals the principal's id as text.
 * Every method here returns a UserClaims object rather than null; an empty one reports
 * IsAuthenticated as false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Shared;
using Shared.ResponseResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;

namespace Shared.Extensions
{
    public static class HttpContextExtensions
    {
        public static int? GetUserId(this ClaimsPrincipal? user)
        {
            // The != true test covers a null user, a null Identity and an unauthenticated identity
            // in one check.
            if (user?.Identity?.IsAuthenticated != true)
                return null;
            var userIdClaim = user.FindFirst("UserId")?.Value;
            // TryParse fails on a missing, empty or non-numeric value such as "abc", so those
            // cases yield null instead of throwing.
            if (!int.TryParse(userIdClaim, out var userId))
                return null;

            return userId;
        }

        public static UserClaims GetClaimsPrincipal(this ClaimsPrincipal? user)
        {
            var userClaims = new UserClaims();
            if (user?.Identity?.IsAuthenticated != true)
                return userClaims;

            userClaims.UserId = user.FindFirst("UserId")?.Value;
            userClaims.Username = user.FindFirst("UserName")?.Value;
            userClaims.RoleName = user.FindFirst("RoleName")?.Value;
            userClaims.RoleCode = user.FindFirst("RoleCode")?.Value;
            userClaims.UserCode = user.FindFirst("UserCode")?.Value;
            userClaims.SystemDefinedUser = user.FindFirst("IsSystemDefinedUser")?.Value;
            userClaims.RequireToActivate = user.FindFirst("RequireToActivate")?.Value;
            userClaims.AccessToken = user.FindFirst("AccessToken")?.Value;
            userClaims.IpAddress = user.FindFirst("IpAddress")?.Value;
            userClaims.BrowserName = user.FindFirst("BrowserName")?.Value;
            // The full claim list is kept alongside the named fields, so IsAuthenticated turns
            // true for any authenticated principal with at least one claim.
            userClaims.Claims = user.Claims.ToList();

            return userClaims;
        }

        public static UserClaims User(this HttpContext? context, string cookieName = "Authorization")
        {
            var userClaims = new UserClaims();
            if (context is null)
                return userClaims;

            // Without the cookie, the empty UserClaims is returned and reads as unauthenticated.
            if (context.Request.Cookies.TryGetValue(cookieName, out var encodedCookie))
            {
                try
                {
                    // A value that is not valid Base64 makes FromBase64String throw, and the catch
                    // below turns that into the empty result.
                    var dictionary = Encoding.UTF8.GetString(Convert.FromBase64String(encodedCookie)).ToObject<Dictionary<string, string>>();
                    // The cookie carries no signature, so its claims count only for the user whose
                    // bearer token the authentication handler has already checked.
                    if (dictionary is not null && dictionary.GetValueOrDefault("UserId") == context.User.GetUserId()?.ToString())
                    {
                        userClaims.UserId = dictionary.GetValueOrDefault("UserId");
                        userClaims.Username = dictionary.GetValueOrDefault("UserName");
                        userClaims.RoleCode = dictionary.GetValueOrDefault("RoleCode");
                        userClaims.UserCode = dictionary.GetValueOrDefault("UserCode");
                        userClaims.AccessToken = dictionary.GetValueOrDefault("AccessToken");
                        userClaims.RequireToActivate = dictionary.GetValueOrDefault("RequireToActivate");
                        // Every cookie entry becomes a claim, including AccessToken, so a matching
                        // cookie with any entries makes IsAuthenticated true.
                        userClaims.Claims = dictionary.Select(kvp => new Claim(kvp.Key, kvp.Value)).ToList();
                    }
                }
                catch
                {
                    // Invalid cookie
                }
            }

            return userClaims;
        }
    }

    public class UserClaims
    {
        public string? AccessToken { get; set; }
        public string? UserId { get; set; }
        public string? SessionId { get; set; }
        public string? Username { get; set; }
        public string? UserCode { get; set; }
        public string? RoleCode { get; set; }
        public string? RoleName { get; set; }
        public string? IpAddress { get; set; }
        public string? BrowserName { get; set; }
        public string? SystemDefinedUser { get; set; }
        /// <summary>
        /// Compares against "True", the text of true.ToString(), so only that word, in whatever
        /// case EqualsIgnoreCase accepts, counts.
        /// </summary>
        public bool IsSystemDefined => SystemDefinedUser.EqualsIgnoreCase(true.ToString());
        /// <summary>
        /// Depends only on Claims being non-empty, not on UserId or AccessToken being set.
        /// </summary>
        public bool IsAuthenticated => Claims.Any();
        public string? RequireToActivate { get; set; }
        public bool IsRequireToActivate => RequireToActivate.EqualsIgnoreCase(true.ToString());
        public List<Claim> Claims { get; set; } = [];
    }
}
