using Newtonsoft.Json;
using TimeZoneConverter;

namespace Shared
{
    public static class DevCode
    {
        private static readonly TimeZoneInfo MyanmarTimeZone = TZConvert.GetTimeZoneInfo("Asia/Yangon");

        /// <summary>
        /// Wall-clock time in Myanmar (Asia/Yangon); every stored date and expiry uses this clock.
        /// </summary>
        public static DateTime CurrentMyanmarDateTime => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, MyanmarTimeZone);

        public static T? ToObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
