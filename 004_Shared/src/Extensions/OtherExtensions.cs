/*
 * Extension helpers for enum conversion, string trimming and formatting, Myanmar digits and time
 * zone, date and time parsing and printing, and sorting, searching and paging of IQueryable
 * sources. The query helpers all take a PageSettingModel, so a caller can chain them: Search or
 * SearchLikeMethod narrows the rows, Sort orders them from a column-name string, and
 * ToPageResponse counts and pages the result into a Result<PagingResponse<T>>. RequireToActivate
 * and TimeAgo read the current time through ToMyanmarDateTime, which is UTC shifted to
 * Asia/Yangon. The numeric parsers return -1 instead of throwing.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using System.Collections;
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Shared.Models;
using TimeZoneConverter;

namespace Shared.Extensions
{
    public static class OtherExtensions
    {
        /// <summary>
        /// Enum.GetName returns null when id matches no member of T; it does not throw.
        /// </summary>
        public static string GetName<T>(this int id) where T : Enum {

            return Enum.GetName(typeof(T), id);
        
        }

        /// <summary>
        /// Enum.ToObject does no range check, so a number with no named member still converts, e.g.
        /// 99 becomes (T)99.
        /// </summary>
        public static T ToEnum<T>(this int value) where T : Enum
        {

            return (T)Enum.ToObject(typeof(T), value);
        
        }

        /// <summary>
        /// Parsing ignores case and also accepts numeric text; IsDefined then rejects numbers with
        /// no named member, so "2" returns the member whose value is 2 if there is one, while "99",
        /// unknown names and null all return defaultValue.
        /// </summary>
        public static T ToEnum<T>(this string name, T defaultValue) where T : struct, Enum
        {
            if (Enum.TryParse(name, true, out T result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Null, empty and all-whitespace strings come back unchanged, so null stays null and is
        /// not turned into an empty string.
        /// </summary>
        public static string TrimString(this string str)
        {
            return string.IsNullOrWhiteSpace(str) ? str : str.Trim();
        }

        /// <summary>
        /// Fills {0}-style placeholders such as those in ConstantResponseCode; a placeholder with
        /// no matching argument makes string.Format throw FormatException.
        /// </summary>
        public static string Format(this string str, params object[] args)
        {
            return string.Format(str, args);
        }

        /// <summary>
        /// Lower-casing uses the current culture; null and whitespace-only input is returned as
        /// given.
        /// </summary>
        public static string TrimAndLower(this string str)
        {
            return string.IsNullOrWhiteSpace(str) ? str : str.Trim().ToLower();
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison; two nulls compare equal, and null against any
        /// string gives false.
        /// </summary>
        public static bool EqualsIgnoreCase(this string str1, string str2)
        {
            return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes a raw row offset, unlike ToPageResponse, which computes the offset from a page
        /// number.
        /// </summary>
        public static List<T> ToPagination<T>(this IQueryable<T> query, int skipCount, int pageSize)
        {
            return query.Skip(skipCount).Take(pageSize).ToList();
        }

        /// <summary>
        /// Because this is an extension method, it can be called on a null reference without
        /// throwing.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string str) {

            if (str == null) return true;

            return string.IsNullOrWhiteSpace(str);
        
        }

        /// <summary>
        /// Null gives an empty string; a value gives year-month-day with hyphens.
        /// </summary>
        public static string ToDateString(this DateTime? date)
        {
            if (!date.HasValue) return string.Empty;
            return date?.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Uses slashes and a 24-hour clock, so a time of 2:05:09 in the afternoon prints as
        /// 14:05:09.
        /// </summary>
        public static string ToDateTimeString(this DateTime? date)
        {
            if (!date.HasValue) return string.Empty;
            return date?.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static string ToDateTimeString(this DateTime date)
        {
            return date.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static string ToDateString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Formats day-month-year with hyphens, then swaps each ASCII digit for the matching
        /// Myanmar digit; the hyphens stay.
        /// </summary>
        public static string ToMyanmarDateString(this DateTime date)
        {
            return ToMyanmarNumber(date.ToString("dd-MM-yyyy"));
        }

        /// <summary>
        /// Each Replace maps one ASCII digit to the Myanmar digit of the same value. The
        /// replacements are not ASCII digits, so no later step rewrites an earlier one and the
        /// order of the calls does not matter. Characters that are not digits pass through
        /// unchanged.
        /// </summary>
        public static string ToMyanmarNumber(this string number)
        {
            if (IsNullOrWhiteSpace(number)) return number;

            return number.Replace("0", "၀")
                .Replace("1", "၁")
                .Replace("2", "၂")
                .Replace("3", "၃")
                .Replace("4", "၄")
                .Replace("5", "၅")
                .Replace("6", "၆")
                .Replace("7", "၇")
                .Replace("8", "၈")
                .Replace("9", "၉");
        }

        /// <summary>
        /// Inverse of ToMyanmarNumber; a string that mixes both digit sets comes out with ASCII
        /// digits only.
        /// </summary>
        public static string ToEnglishNumber(this string number)
        {
            if (string.IsNullOrWhiteSpace(number)) return number;
            
            return number.Replace("၀", "0")
                .Replace("၁", "1")
                .Replace("၂", "2")
                .Replace("၃", "3")
                .Replace("၄", "4")
                .Replace("၅", "5")
                .Replace("၆", "6")
                .Replace("၇", "7")
                .Replace("၈", "8")
                .Replace("၉", "9");
        }

        /// <summary>
        /// Adds the span to today's midnight so it can be formatted as 12-hour clock time, e.g.
        /// 13:30 gives "01:30 PM" under an AM/PM culture; a span of a day or more wraps to its time
        /// of day.
        /// </summary>
        public static string GetTime(this TimeSpan time)
        {
            var t = DateTime.Today.Add(time);
            return t.ToString("hh:mm tt");
        }

        /// <summary>
        /// Null gives an empty string; a value is formatted as in the non-nullable overload.
        /// </summary>
        public static string GetTime(this TimeSpan? time)
        {
            if(!time.HasValue) return string.Empty;
            var t = DateTime.Today.Add(time.Value);
            return t.ToString("hh:mm tt");
        }

        /// <summary>
        /// Compares calendar years only, with the current year taken in Myanmar time: a date two
        /// years back gives true, last year gives false, and null gives false because the lifted
        /// comparison with null is false.
        /// </summary>
        public static bool RequireToActivate(this DateTime? date)
        {
            var year = DateTime.UtcNow.ToMyanmarDateTime().Year;
            return year - date?.Year > 1;
        }


        /// <summary>
        /// Convert.ToInt32 throws OverflowException for members of long- or uint-based enums whose
        /// values lie outside the int range.
        /// </summary>
        public static int ToInt(this Enum enumVal) => Convert.ToInt32(enumVal);

        /// <summary>
        /// Builds Dynamic LINQ ordering text of the form "column direction", e.g. SortColumn " Name
        /// " with direction "desc" gives "Name desc". An empty SortColumn leaves the order
        /// unchanged, and an unknown column makes OrderBy throw, which the catch rethrows.
        /// </summary>
        public static IQueryable<T> Sort<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            try
            {
                if (query == null || pageSetting == null) return query;

                if (!string.IsNullOrEmpty(pageSetting.SortColumn))
                {
                    query = query.OrderBy($"{pageSetting.SortColumn.Trim()} {pageSetting.SortColumnDirection}");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return query;
        }

        /// <summary>
        /// A call with only two arguments binds to this overload, because C# prefers the candidate
        /// that needs no default argument over the one with optional allowedColumns.
        /// </summary>
        public static IQueryable<T> Search<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            try
            {
                if (pageSetting == null || pageSetting.SearchValue == null || query == null || pageSetting.SearchValue.IsNullOrWhiteSpace()) return query;

                var searchValue = pageSetting.SearchValue.Trim();

                // Only public instance string properties are searched; properties of any other
                // type are ignored here.
                var stringProperties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.PropertyType == typeof(string))
                    .ToList();

                // AsEnumerable pulls every row into memory before filtering, and AsQueryable only
                // wraps that in-memory result, so any later Sort or paging also runs in memory.
                query = query.AsEnumerable()
                             .Where(model => stringProperties.Any(prop =>
                             {
                                 var value = prop.GetValue(model) as string;
                                 // Case-insensitive substring test; a row matches when any one of
                                 // its string properties contains the trimmed search value.
                                 return value != null && value.IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) >= 0;
                             }))
                             .AsQueryable();
            }
            catch (Exception)
            {
                throw;
            }
            return query;
        }

        /// <summary>
        /// Builds x =&gt; p1.Contains(v) || p2.Contains(v) ... as an expression tree, so a query
        /// provider can translate the filter instead of running it in memory.
        /// </summary>
        public static IQueryable<T> Search<T>(this IQueryable<T> query, PageSettingModel pageSetting, IEnumerable<string>? allowedColumns = null)
        {
            if (query == null || pageSetting == null || string.IsNullOrWhiteSpace(pageSetting.SearchValue))
                return query;

            var searchValue = pageSetting.SearchValue.Trim();
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression? combinedExpression = null;

            var containsMethod = typeof(string).GetMethod("Contains", new[] { typeof(string) });
            var toStringMethod = typeof(object).GetMethod("ToString")!;

            List<PropertyInfo> properties = new();


            if (!string.IsNullOrWhiteSpace(pageSetting.SearchColumn))
            {
                // Case 1: Search on specific column
                var prop = typeof(T).GetProperty(pageSetting.SearchColumn, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // An unknown SearchColumn leaves the list empty, so the method returns the query
                // unfiltered; allowedColumns is ignored in this branch.
                if (prop != null)
                    properties.Add(prop);
            }
            else
            {
                var allProps = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

                // Case 2: Search all, but limited to allowedColumns if provided
                if (allowedColumns != null && allowedColumns.Any())
                {
                    // Allowed columns may be of any type; the loop below handles the ones that are
                    // not strings.
                    properties = allProps
                        .Where(p => allowedColumns.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                        .ToList();
                }
                else
                {
                    properties = allProps
                        .Where(p => p.PropertyType == typeof(string))
                        .ToList();
                }
            }

            foreach (var prop in properties)
            {
                Expression propertyExpression = Expression.Property(parameter, prop);

                // Reference-type properties other than string are skipped. Value-type properties
                // are converted with ToString before Contains, so a number 1250 matches the search
                // "25".
                if (prop.PropertyType != typeof(string))
                {
                    if (prop.PropertyType.IsClass) continue;
                    propertyExpression = Expression.Call(propertyExpression, toStringMethod);
                }

                var searchConstant = Expression.Constant(searchValue, typeof(string));
                // Uses string.Contains(string); whether case matters depends on where the query
                // runs: ordinal in memory, and the column collation in a database.
                var containsExpression = Expression.Call(propertyExpression, containsMethod!, searchConstant);

                combinedExpression = combinedExpression == null
                    ? containsExpression
                    : Expression.OrElse(combinedExpression, containsExpression);
            }

            // When no property can be searched, the query is returned unfiltered rather than as an
            // empty result.
            if (combinedExpression == null)
                return query;

            var lambda = Expression.Lambda<Func<T, bool>>(combinedExpression, parameter);
            return query.Where(lambda);
        }

        /// <summary>
        /// Combines string properties with OR as Search does, but each test is EF.Functions.Like,
        /// which becomes SQL LIKE when an EF Core provider translates the query.
        /// </summary>
        public static IQueryable<T> SearchLikeMethod<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            if (pageSetting is null || pageSetting.SearchValue.IsNullOrWhiteSpace()) return query;
            // Wrapping the value in % matches it anywhere in the column; a % or _ typed by the
            // user also acts as a LIKE wildcard, e.g. "a_c" matches "abc".
            var searchValue = $"%{pageSetting.SearchValue.Trim()}%";

            var parameter = Expression.Parameter(typeof(T), "x");
            Expression? combinedExpression = null;

            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string));

            foreach (var prop in properties)
            {
                var propertyExpression = Expression.Property(parameter, prop);

                var efFunctionsLike = Expression.Call(
                    typeof(DbFunctionsExtensions).GetMethod("Like", new[] { typeof(DbFunctions), typeof(string), typeof(string) })!,
                    Expression.Property(null, typeof(EF), "Functions"),
                    propertyExpression,
                    Expression.Constant(searchValue)
                );

                combinedExpression = combinedExpression == null
                    ? efFunctionsLike
                    : Expression.OrElse(combinedExpression, efFunctionsLike);
            }

            if (combinedExpression == null)
                return query;

            var lambda = Expression.Lambda<Func<T, bool>>(combinedExpression, parameter);
            return query.Where(lambda);
        }

        /// <summary>
        /// Counts before paging, so TotalCount covers every filtered row, and the count and the
        /// page are two separate executions of the query. PageNo is 1-based: PageNo 3 with PageSize
        /// 10 skips 20 rows and takes 10.
        /// </summary>
        public static Result<PagingResponse<T>> ToPageResponse<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            try
            {
                // A null setting falls back to the defaults of PageSettingModel.
                if(pageSetting == null) pageSetting = new PageSettingModel();

                var totalCount = query.Count();
                var data = query.Skip((pageSetting.PageNo - 1) * pageSetting.PageSize).Take(pageSetting.PageSize).ToList();
                return Result<PagingResponse<T>>.Success(new PagingResponse<T>
                {
                    DataList = data,
                    TotalCount = totalCount
                }, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string ToJsonString(this object obj)
        {
            // Serializes with Newtonsoft.Json default settings and no indentation.
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        /// <summary>
        /// The suffix is added after cutting, so the result can be three characters longer than
        /// maxLength, e.g. "abcdef" with 4 gives "abcd..."; null and empty values are returned as
        /// given.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length > maxLength)
                return value.Substring(0, maxLength) + "...";

            return value;
        }

        /// <summary>
        /// True for 401, 403 and 419; false for every other code.
        /// </summary>
        public static bool UnauthorizedResponse(this int statusCode) {

            switch (statusCode)
            {
                case 401:
                case 403:
                case 419:
                    return true;
                default:
                    return false;
            }
        
        }

        /// <summary>
        /// Parsing uses the invariant culture and tries the formats in order, so the earlier format
        /// wins when several fit. For example, "03/04" with a year reads day-first through
        /// d/M/yyyy. The month-first formats apply only when the second number is over 12, as in
        /// "12/25". Null or unmatched text gives null.
        /// </summary>
        public static DateTime? ToDateTimeWithFormat(this string text) {

            string[] dateFormats = {
                "d/M/yyyy",
                "dd/MM/yyyy",
                "M/d/yyyy",
                "yyyyMMdd",
                "MM/dd/yyyy",
                "yyyy-MM-dd",
                "dd-MM-yyyy",
                "yyyyMMdd",
                "yyyyMMddHHmmss"
            };

            if (DateTime.TryParseExact(text, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }
            return null;
        }

        /// <summary>
        /// The text is parsed as a DateTime in the invariant culture and reduced to its time of
        /// day, so "1:30PM" gives 13:30 and "0930" gives 09:30; unmatched text gives null.
        /// </summary>
        public static TimeSpan? ToTimeSpanWithFormat(this string text)
        {
            string[] timeFormats = {
                "h:mmtt",
                "HHmm",
                "hh:mm tt",
                "HH:mm",
                "h:mm tt",
                "hh:mm:ss",
                "HH:mm:ss"
            };

            if (DateTime.TryParseExact(text, timeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            {
                return time.TimeOfDay;
            }
            return null;
        }

        /// <summary>
        /// Returns -1 for null or unparsable text, which cannot be told apart from a genuine "-1";
        /// parsing uses the current culture.
        /// </summary>
        public static int ToInt(this string str)
        {
            if (str == null) return -1;
            if (!int.TryParse(str, out int out_int)) return -1;
            return out_int;
        }

        /// <summary>
        /// Same -1 convention as ToInt, for long values.
        /// </summary>
        public static long ToLong(this string str)
        {
            if (str == null) return -1;
            if (!long.TryParse(str, out long long_out)) return -1;
            return long_out;
        }

        /// <summary>
        /// Same -1 convention; the decimal separator follows the current culture, so "1.5" gives -1
        /// under a culture that uses a comma as the separator.
        /// </summary>
        public static decimal ToDecimal(this string str)
        {
            if (str == null) return -1;
            if (!decimal.TryParse(str, out decimal decimal_out)) return -1;
            return decimal_out;
        }

        /// <summary>
        /// Treats the input as UTC and shifts it to Asia/Yangon, with TZConvert resolving the IANA
        /// id on any OS. A DateTime whose Kind is Local makes ConvertTimeFromUtc throw
        /// ArgumentException.
        /// </summary>
        public static DateTime ToMyanmarDateTime(this DateTime dateTime) {

            return TimeZoneInfo.ConvertTimeFromUtc(dateTime, TZConvert.GetTimeZoneInfo("Asia/Yangon"));
        
        }

        /// <summary>
        /// Pads to numberLength digits but never shortens, e.g. "PO" with 42 gives "PO-000042" and
        /// with 1234567 gives "PO-1234567".
        /// </summary>
        public static string CreateSerialNumber(this string prefix, long lastNumber, int numberLength = 6) {

            var formatNumber = lastNumber.ToString().PadLeft(numberLength, '0');

            return prefix + "-" + formatNumber;
        }

        public static string TimeAgo(this DateTime dateTime)
        {
            // dateTime must already be in Myanmar local time, because it is subtracted from the
            // current Myanmar time.
            TimeSpan time = ToMyanmarDateTime(DateTime.UtcNow) - dateTime;

            // Each branch prints only the largest whole unit: 90 minutes has TotalHours 1.5, so it
            // reaches the hour branch and prints "1 hour", while 30 hours prints "1 day".
            if (time.TotalSeconds < 60)
            {
                return $"{time.Seconds} second{(time.Seconds != 1 ? "s" : "")}";
            }

            if (time.TotalMinutes < 60)
            {
                return $"{time.Minutes} minute{(time.Minutes != 1 ? "s" : "")}";
            }

            if (time.TotalHours < 24)
            {
                return $"{time.Hours} hour{(time.Hours != 1 ? "s" : "")}";
            }

            return $"{time.Days} day{(time.Days != 1 ? "s" : "")}";
        }

        public static string ToCamelCase(this string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return str;

            // Spaces, underscores and hyphens split the words. The first word is lower-cased, and
            // each later word gets an upper-case first letter, e.g. "first_NAME" gives
            // "firstName". Input made only of separators, such as "--", gives an empty string.
            var words = str.Trim().Split(new[] { ' ', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return string.Empty;

            var result = words[0].ToLower();
            for (int i = 1; i < words.Length; i++)
            {
                var word = words[i];
                if (word.Length > 0)
                {
                    result += char.ToUpper(word[0]) + word.Substring(1).ToLower();
                }
            }

            return result;
        }

        public static async Task<string> ToBase64String(this IBrowserFile file)
        {
            try
            {
                // Passing file.Size as the limit lets the whole file be read past the default
                // maximum of OpenReadStream; the full content is held in memory before encoding.
                using (var stream = file.OpenReadStream(file.Size))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream);
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Normalizes a phone number by removing any non-digit characters and a single leading zero.
        /// </summary>
        /// <param name="rawPhone">The raw phone number to normalize.</param>
        /// <returns>Normalized digit-only phone string.</returns>
        public static string NormalizePhone(this string rawPhone)
        {
            // Example: "(09) 123-456" keeps the digits "09123456" and drops one zero to give
            // "9123456", while "009" loses only its first zero; blank input gives an empty string,
            // not null.
            if (string.IsNullOrWhiteSpace(rawPhone)) return string.Empty;

            var digitsOnly = new string(rawPhone.Where(char.IsDigit).ToArray());
            return digitsOnly.StartsWith("0") ? digitsOnly.Substring(1) : digitsOnly;
        }

    }
}
