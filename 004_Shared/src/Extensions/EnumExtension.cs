/*
 * Reads DescriptionAttribute text from enum members and builds a list of every member of an enum
 * type with its name, value and that display text, ready for filling pick lists.
 */
using Shared.ResponseResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Shared.Extensions
{
    public class EnumItemModel<T>
    {
        public T? EnumValue { get; set; }
        public string Value { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
    }

    public static class EnumExtensions
    {
        #region Display Name on Enums
        public static string GetDescription(this Enum value)
        {
            // Values with no declared member of that name, such as combined flags or an undefined
            // number, have no field and fall back to ToString.
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }

            var attr = field.GetCustomAttribute<DescriptionAttribute>();
            if (attr == null)
            {
                return value.ToString();
            }

            return attr.Description;
        }

        public static List<EnumItemModel<T>> ToList<T>() where T : struct, Enum
        {
            // Items come in Enum.GetValues order, which is sorted by underlying value.
            return Enum.GetValues(typeof(T))
                .Cast<T>()
                .Select(e => new EnumItemModel<T>
                {
                    Value = e.ToString(),
                    EnumValue = e,
                    DisplayName = e.GetDescription()
                }).ToList();
        }
        #endregion
    }
}
