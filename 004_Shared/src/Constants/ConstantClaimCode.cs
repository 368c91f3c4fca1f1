/*
 * Names the claim types under which user identity, role, access token, permission cache key and
 * account flags are stored. Code that writes claims and code that reads them share these
 * constants, so changing a value changes which claim gets found.
 */
namespace Shared.Constants
{
    public class ConstantClaimCode
    {
        public const string UserId = "UserId";
        public const string UserCode = "UserCode";
        public const string RoleCode = "RoleCode";
        public const string ExternalRole = "ExternalRole";
        public const string UserName = "UserName";
        public const string RoleName = "RoleName";
        public const string FullName = "FullName";
        public const string AccessToken = "AccessToken";
        public const string IsSystemDefinedUser = "IsSystemDefinedUser";
        public const string PermissionCacheId = "PermissionCacheId";
        public const string RequireToActivate = "RequireToActivate";
        public const string AllowedFlow = "AllowedFlow";
        public const string IsRestrictedAccess = "IsRestrictedAccess";
    }
}
