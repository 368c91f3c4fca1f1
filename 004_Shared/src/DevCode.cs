using Newtonsoft.Json;
using Shared.Extensions;

namespace Shared
{
    public static class DevCode
    {
        /// <summary>
        /// Wall-clock time in Myanmar (Asia/Yangon); every stored date and expiry uses this clock.
        /// </summary>
        public static DateTime CurrentMyanmarDateTime => DateTime.UtcNow.ToMyanmarDateTime();

        public static T? ToObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
