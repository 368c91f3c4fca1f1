/*
 * Checks exchange-rate create and update rules over date ranges through the API, and that the NRC
 * lookup endpoints agree with one another. Rates come from the Rate helper, and each test uses its
 * own currency from Unique so its rows stay apart from others.
 */
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Domain.Features.MasterSetupFeatures.NrcFeatures;
using Shared;
using Xunit;

namespace Api.Tests;

/// <summary>Exchange rates and the NRC reference lookups.</summary>
[Collection("api")]
public class RateAndNrcTests : MasterSetupTestBase
{
    public RateAndNrcTests(ApiFixture fixture) : base(fixture) { }

    /// <summary>
    /// Every rate converts to MMK at 2100; dates are parsed from ISO strings, and leaving end out
    /// makes an open rate with a null EndDate.
    /// </summary>
    private static ExchangeRateRequestModel Rate(string from, string start, string? end = null) => new()
    {
        CurrencyFrom = from, CurrencyTo = "MMK", Rate = 2100,
        StartDate = DateOnly.Parse(start), EndDate = end is null ? null : DateOnly.Parse(end)
    };

    [Fact]
    public async Task Exchange_rate_round_trip()
    {
        var currency = Unique("X");
        await RoundTrip<ExchangeRateResponseModel>("ExchangeRate", currency, Rate(currency, "2024-01-01"),
            r => new ExchangeRateRequestModel { Id = r.Id, CurrencyFrom = r.CurrencyFrom, CurrencyTo = r.CurrencyTo, Rate = 2500, StartDate = r.StartDate },
            r => r.Rate == 2500);
    }

    [Fact]
    public async Task Exchange_rates_refuse_overlap_and_a_new_open_rate_closes_the_previous()
    {
        var currency = Unique("X");
        await Ok<ExchangeRateResponseModel>("api/ExchangeRate/Create", Rate(currency, "2024-01-01"));
        // This range ends on the open rate's start day, so sharing a single day already counts as
        // overlap.
        await Refused<ExchangeRateResponseModel>("api/ExchangeRate/Create", Rate(currency, "2023-12-01", "2024-01-01"), EnumRespType.DuplicateRecord);
        // A start after the end is a validation failure, not an overlap.
        await Refused<ExchangeRateResponseModel>("api/ExchangeRate/Create", Rate(currency, "2024-03-01", "2024-02-01"), EnumRespType.ValidationError);

        await Ok<ExchangeRateResponseModel>("api/ExchangeRate/Create", Rate(currency, "2024-03-10"));
        var rates = (await Find<ExchangeRateResponseModel>("ExchangeRate", currency)).OrderBy(x => x.StartDate).ToList();
        // Opening a rate from 2024-03-10 closed the earlier open rate on 2024-03-09, the day
        // before, leaving only the new rate open.
        Assert.Equal([new DateOnly(2024, 3, 9), null], rates.Select(x => x.EndDate));

        // An update to an open end, after the open rate, would leave two open rates.
        await Ok<ExchangeRateResponseModel>("api/ExchangeRate/Create", Rate(currency, "2023-06-01", "2023-06-30"));
        var moved = Rate(currency, "2024-06-01");
        // The June 2023 rate is the only one starting in 2023, because the 2023-12-01 create above
        // was refused.
        moved.Id = (await Find<ExchangeRateResponseModel>("ExchangeRate", currency)).Single(x => x.StartDate.Year == 2023).Id;
        await Refused<ExchangeRateResponseModel>("api/ExchangeRate/Update", moved, EnumRespType.DuplicateRecord);
    }

    [Fact]
    public async Task Nrc_lookups_serve_the_reference_data()
    {
        var lookup = (await Ok<NrcLookupResponseModel>("api/Nrc/lookup", new { }))!;
        // The three types come back in this order.
        Assert.Equal(["(N)", "(P)", "(E)"], lookup.Types.Select(x => x.Code));
        var state = lookup.StateCodes.First().Code;
        // The states endpoint lists the same codes, in the same order, as the combined lookup.
        Assert.Equal(lookup.StateCodes.Select(x => x.Code), (await Ok<List<NrcStateCodeResponseModel>>("api/Nrc/states", new { }))!.Select(x => x.Code));
        Assert.Equal(3, (await Ok<List<NrcTypeResponseModel>>("api/Nrc/types", new { }))!.Count);

        var townships = await Ok<List<NrcTownshipResponseModel>>("api/Nrc/townships", new NrcTownshipRequestModel { StateCode = state });
        Assert.NotEmpty(townships!);
        // Every township returned must belong to the requested state.
        Assert.All(townships!, x => Assert.Equal(state, x.StateCode));
    }
}
