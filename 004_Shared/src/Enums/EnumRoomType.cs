/*
 * Room kinds from Single to Presidential, valued 0 through 7.
 */
namespace Shared.Enums;

public enum EnumRoomType
{
    Single,
    Double,
    Queen,
    King,
    Twin,
    Suite,
    Studio,
    Presidential
}
