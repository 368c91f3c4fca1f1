using Shared.Extensions;

namespace Shared.Tests;

/// <summary>
/// The Asia/Yangon conversion behind every stored date (DevCode.CurrentMyanmarDateTime).
/// </summary>
public class MyanmarTimeTests
{
    [Fact]
    public void A_Utc_Time_Converts_To_Yangon_Time()
    {
        var utc = new DateTime(2024, 1, 31, 20, 0, 0, DateTimeKind.Utc);

        Assert.Equal(new DateTime(2024, 2, 1, 2, 30, 0), utc.ToMyanmarDateTime());
    }
}
