/*
 * Builds the dashboard's figures for one year and month from fixed sample tables. Amounts are
 * derived from the period, so the same month always shows the same numbers. The constructor loads
 * the requested period (the current month by default) and subscribes to period-change messages;
 * each message rebuilds every chart, stat card and transaction list. Navigating to the view
 * redirects to login when no token is stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SmartLedgerAPP.Features.Reusable.Charts;
using SmartLedgerAPP.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace SmartLedgerAPP.Features.Dashboard;

public partial class DashboardViewModel : ViewModelBase
{
    private readonly INavigationService _navigation;
    private static readonly (string Township, double Base)[] DummyTownships =
    {
        ("နစ်ကရင်", 1_300_000), ("သံဖြူဇရပ်", 5_200_000), ("လမိုင်း", 3_600_000),
        ("အနင်း", 4_200_000), ("ရေး", 3_400_000), ("မော်ကနင်", 6_000_000),
        ("သောင်ပြင်", 6_500_000), ("ကတိုးဆိတ်", 3_700_000), ("ကော့ဒွတ်", 4_300_000)
    };

    private static readonly (string Expense, double Base, string Color)[] DummyExpenseTypes =
    {
        ("စက်ရုံအထွေထွေ အသုံးစရိတ်",   70000, "accent"),
        ("ကားပြင်ဆင် စရိတ်",         10000, "success"),
        ("အပြင် အထွေထွေ အသုံးစရိတ်",  5000,  "text-muted"),
        ("ဒီဇယ်",                      145000, "warning"),
        ("စက်ရုံ မီးဖိုး",            50000, "danger"),
        ("တန်ဆာခ",                     20000, "accent-strong"),
        ("လစာငွေ",                     20000, "info")
    };
    public bool IsTransactionsEmpty => RecentTransactions.Count == 0;

    private static readonly (int Day, string Type, string Prefix, string Customer, decimal Total)[] DummyTransactions =
{
    (22, "အဝယ်", "PO", "ဘူးခွံ 10000", 500000m),
    (20, "အရောင်း", "INV", "ရေသန့် 200", 300000m),
    (16, "အသုံးစရိတ်", "EXP", "စက်ရုံမီးဖိုး", 100000m),
    (14, "အရောင်း", "INV", "ရေသန့် 150", 225000m),
    (12, "အဝယ်", "PO", "ဘူးအဖုံး 5000", 150000m),
    (10, "အသုံးစရိတ်", "EXP", "ဒီဇယ်", 80000m)
};
    public DashboardViewModel(INavigationService navigation)
        : this(navigation, DateTime.Today.Year, DateTime.Today.Month)
    {
    }

    public DashboardViewModel(INavigationService navigation, int year, int month)
    {
        _navigation = navigation;
        // The handler receives the view model as vm instead of capturing this, so the weak
        // registration does not keep the instance alive.
        WeakReferenceMessenger.Default.Register<DashboardViewModel, DashboardPeriodChangedMessage>(this, (vm, message) =>
        {
            vm.LoadDummyData(message.Year, message.Month);
        });
        LoadDummyData(year, month);
    }
   
    public override void OnNavigatedTo() => CheckSession();

    private void LoadDummyData(int year, int month)
    {
        var monthStart = new DateTime(year, month, 1);
        var today = DateTime.Today;
        // For a month that starts after today, the charts and transactions come out empty and
        // every stat card amount is zero.
        var isFuture = monthStart > today;

        // Calculate the date this period covers
        DateTime periodDate;
        // The current month is reported as of today; past and future months are reported as of
        // their last day.
        if (year == today.Year && month == today.Month)
        {
            periodDate = today;
        }
        else
        {
            var monthEnd = monthStart.AddMonths(1).AddDays(-1);
            periodDate = monthEnd;
        }

        // The seed is unique per year-month pair; for example, May 2024 gives 2024*12+5 = 24293.
        var seed = year * 12 + month;

        TownshipSalesChart = isFuture ? new List<ChartPoint>() :
            DummyTownships.Select((t, i) =>
                new ChartPoint(t.Township, GenerateDummyAmount(t.Base, i)))
            .ToList();

        ExpenseBreakdownChart = isFuture ? new List<ChartPoint>() :
            DummyExpenseTypes.Select((e, i) =>
                new ChartPoint(e.Expense, GenerateDummyAmount(e.Base, i + 20), e.Color))
            .ToList();

        var totalSales = TownshipSalesChart.Sum(p => p.Value);
        var totalExpense = ExpenseBreakdownChart.Sum(p => p.Value);
        StatCards = new List<DashboardStatCard>
        {
            new("အရောင်း",   $"ကျပ် {totalSales:N2}",                    periodDate),
            new("မြို့နယ်",  $"{TownshipSalesChart.Count(p => p.Value > 0)} မြို့နယ်", periodDate),
            new("အသုံးစရိတ်", $"ကျပ် {totalExpense:N2}",                periodDate),
            new("အမြတ်ငွေ",  $"ကျပ် {totalSales - totalExpense:N2}",     periodDate),
        };

        RecentTransactions = DummyTransactions
               .Where(_ => !isFuture)
               .Select((t, i) =>
                   new DashboardTransactionLog(
                       new DateTime(year, month,
                           Math.Min(t.Day, DateTime.DaysInMonth(year, month))),
                       t.Type,
                       $"{t.Prefix}_{month:00}{i + 1:000}",
                       t.Customer,
                       (decimal)GenerateDummyAmount((double)t.Total, i + 40)))
               .Where(t => t.Date <= today)
               .ToList();

        double GenerateDummyAmount(double baseValue, int i)
        {
            if (isFuture)
            {
                return 0;
            }

            // The factor runs from 0.60 to 1.39, and the result is rounded to whole thousands. For
            // example, with seed 24293 and i = 0, 898841 % 80 = 41, so 1,300,000 × 1.01 gives
            // 1,313,000.
            return Math.Round(baseValue * (0.6 + (seed * 37 + i * 53) % 80 / 100.0) / 1000) * 1000;
        }
    }
    private void CheckSession()
    {
        // A missing or empty token sends the user to login.
        if (string.IsNullOrEmpty(TokenStore.Token))
            _navigation.NavigateTo<LoginViewModel>();
    }



    // ── Observable Properties (Raw Data) ──

    [ObservableProperty] private IReadOnlyList<DashboardStatCard> statCards = Array.Empty<DashboardStatCard>();
    [ObservableProperty] private IReadOnlyList<ChartPoint> townshipSalesChart = Array.Empty<ChartPoint>();
    [ObservableProperty] private IReadOnlyList<ChartPoint> expenseBreakdownChart = Array.Empty<ChartPoint>();
    [ObservableProperty] private IReadOnlyList<DashboardTransactionLog> recentTransactions = Array.Empty<DashboardTransactionLog>();

    /// <summary>
    /// Without this hook, bindings to IsTransactionsEmpty would not refresh when the list is
    /// replaced.
    /// </summary>
    partial void OnRecentTransactionsChanged(IReadOnlyList<DashboardTransactionLog> value)
    {
        OnPropertyChanged(nameof(IsTransactionsEmpty));
    }
}
