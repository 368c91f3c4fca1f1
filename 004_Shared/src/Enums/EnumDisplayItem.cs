/*
 * Pairs a value of any type with display text that defaults to empty.
 */
namespace Shared.Enums
{
    public class EnumDisplayItem<T>
    {
        public T Value { get; set; }
        public string DisplayName { get; set; } = string.Empty;
    }
}
