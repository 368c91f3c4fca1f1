/*
 * Maps a user-agent string to "Name - version" text by checking browser tokens in a fixed order,
 * then taking the version that follows the first matching marker up to the next space.
 */
namespace Shared.Extensions
{
    public static class BrowserDetector
    {
        public static string ParseUserAgent(this string userAgent)
        {
            if (string.IsNullOrWhiteSpace(userAgent))
                return "Unknown - -";

            // Edge is checked first because its user agent also carries Chrome/ and Safari/.
            if (userAgent.Contains("Edg/"))
                return Extract("Edge", userAgent, "Edg/");

            if (userAgent.Contains("Chrome/") && !userAgent.Contains("OPR/"))
                return Extract("Chrome", userAgent, "Chrome/");

            if (userAgent.Contains("Firefox/"))
                return Extract("Firefox", userAgent, "Firefox/");

            // Safari's version sits after Version/, not Safari/, so with no Version/ token the
            // result is "Safari - -".
            if (userAgent.Contains("Safari/") && !userAgent.Contains("Chrome/"))
                return Extract("Safari", userAgent, "Version/");

            if (userAgent.Contains("OPR/"))
                return Extract("Opera", userAgent, "OPR/");

            return "Unknown";
        }

        private static string Extract(string name, string userAgent, string marker)
        {
            var idx = userAgent.IndexOf(marker);
            if (idx == -1)
                return $"{name} - -";

            idx += marker.Length;
            var end = userAgent.IndexOf(" ", idx);
            var version = end != -1 ? userAgent[idx..end] : userAgent[idx..];

            return $"{name} - {version}";
        }

    }
}
