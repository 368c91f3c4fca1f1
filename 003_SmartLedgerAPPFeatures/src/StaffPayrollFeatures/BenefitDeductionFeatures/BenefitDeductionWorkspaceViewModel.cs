/*
 * Lets the user record, edit and list benefit and deduction lines for one staff member, and shows
 * that staff member's running totals. The constructor fills the staff fields and the month and
 * year pickers, then starts a load without awaiting it. SubmitAsync checks the form, builds one
 * request and sends it to the create or update call depending on EditingId. After success it calls
 * ReloadLinesAndTotalsAsync, which is also called by search and by the list filter toggles. The
 * generated change hooks at the end keep the paired toggles from both being on, set defaults and
 * raise NetTotal changes.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;

public partial class BenefitDeductionWorkspaceViewModel : ViewModelBase
{
    /// <summary>
    /// Resolved from the application's service container in the constructor, so an ApiService
    /// registration must exist before this view model is created.
    /// </summary>
    private readonly ApiService _apiService;

    [ObservableProperty] private int _staffId;
    [ObservableProperty] private string _staffCode = string.Empty;
    [ObservableProperty] private string _staffName = string.Empty;
    [ObservableProperty] private string _position = string.Empty;

    /// <summary>
    /// Benefit and deduction form a pair. The change hooks further down only clear the other flag
    /// when one is turned on; turning a flag off does not turn its partner on.
    /// </summary>
    [ObservableProperty]
    private bool _isBenefitSelected = true;

    [ObservableProperty]
    private bool _isDeductionSelected;

    /// <summary>
    /// The form's daily or monthly mode decides whether the request carries EntryDate alone or also
    /// TargetMonth. Switching mode also resets IsSettled through the change hooks.
    /// </summary>
    [ObservableProperty]
    private bool _isFormDaily = true;

    [ObservableProperty]
    private bool _isFormMonthly;

    /// <summary>
    /// Zero means a new entry, and any other value is the id of the line being edited. SubmitAsync
    /// uses it to choose between update and create, and OnEditingIdChanged swaps the button label.
    /// </summary>
    [ObservableProperty] private int _editingId;
    [ObservableProperty] private string _submitButtonText = "စာရင်းသွင်းမည်";

    /// <summary>
    /// Month options for the MONTHLY selection form.
    /// </summary>
    public ObservableCollection<string> MonthOptions { get; } = new();

    /// <summary>
    /// Year options for the MONTHLY selection form.
    /// </summary>
    public ObservableCollection<int> YearOptions { get; } = new();

    [ObservableProperty] private string _itemName = string.Empty;
    [ObservableProperty] private string _amountText = string.Empty;
    [ObservableProperty] private bool _isSettled = true;
    [ObservableProperty] private string _remark = string.Empty;
    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private string _successMessage = string.Empty;
    [ObservableProperty] private DateTime? _entryDate = DateTime.Today;
    [ObservableProperty] private string? _selectedMonthName;
    [ObservableProperty] private int _selectedYear;

    /// <summary>
    /// This filter only affects which lines are requested. Turning either option on reloads the
    /// list at once.
    /// </summary>
    [ObservableProperty]
    private bool _isListDaily = true;

    [ObservableProperty]
    private bool _isListMonthly;

    [ObservableProperty] private string _listSearchText = string.Empty;
    [ObservableProperty] private string _dateColumnHeader = "ရက်စွဲ";

    public ObservableCollection<StaffBenefitDeductionLineResponseModel> Lines { get; } = new();

    [ObservableProperty] private bool _isLoadingLines;
    [ObservableProperty] private bool _isLinesEmpty;

    [ObservableProperty] private string _linesEmptyMessage = "မှတ်တမ်း မရှိသေးပါ။";

    /// <summary>
    /// These four values come from the totals call and are not filtered by the list's frequency or
    /// search text.
    /// </summary>
    [ObservableProperty] private decimal _benefitDailyTotal;
    [ObservableProperty] private decimal _benefitMonthlyTotal;
    [ObservableProperty] private decimal _deductionDailyTotal;
    [ObservableProperty] private decimal _deductionMonthlyTotal;

    /// <summary>
    /// For example, benefits of 100 daily and 50 monthly, minus deductions of 30 and 20, give 100.
    /// </summary>
    public decimal NetTotal => BenefitDailyTotal + BenefitMonthlyTotal - (DeductionDailyTotal + DeductionMonthlyTotal);

    /// <summary>Invoked by the back command to close the workspace.</summary>
    public Action? CloseAction { get; set; }

    public BenefitDeductionWorkspaceViewModel(StaffBenefitDeductionStaffSummaryResponseModel staff)
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        StaffId = staff.StaffId;
        StaffCode = staff.StaffCode;
        StaffName = staff.StaffName;
        Position = staff.Position;

        // Month names come from the invariant culture, in calendar order, so list position plus
        // one is the month number that SubmitAsync relies on.
        for (var month = 1; month <= 12; month++)
        {
            MonthOptions.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month));
        }

        var currentYear = DateTime.Today.Year;
        // Five years, from two before the current year to two after it.
        for (var year = currentYear - 2; year <= currentYear + 2; year++)
        {
            YearOptions.Add(year);
        }

        SelectedYear = currentYear;
        SelectedMonthName = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(DateTime.Today.Month);

        // Not awaited. ReloadLinesAndTotalsAsync catches its own exceptions and shows them through
        // ErrorMessage.
        _ = ReloadLinesAndTotalsAsync();
    }

    [RelayCommand]
    private void SelectBenefit()
    {
        IsBenefitSelected = true;
        IsDeductionSelected = false;
    }

    [RelayCommand]
    private void SelectDeduction()
    {
        IsDeductionSelected = true;
        IsBenefitSelected = false;
    }

    [RelayCommand]
    private void Back()
    {
        CloseAction?.Invoke();
    }

    /// <summary>
    /// Loads an existing line into the editor form for update.
    /// </summary>
    [RelayCommand]
    private void SelectLine(StaffBenefitDeductionLineResponseModel? line)
    {
        if (line is null)
        {
            return;
        }

        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        // Setting a nonzero id switches the form into edit mode and relabels the submit button
        // through OnEditingIdChanged.
        EditingId = line.Id;

        // Any Type other than "DEDUCTION", including null, is loaded as a benefit.
        if (line.Type == "DEDUCTION")
        {
            SelectDeduction();
        }
        else
        {
            SelectBenefit();
        }

        if (line.PayoutFrequency == "MONTHLY_CLEARING")
        {
            IsFormMonthly = true;
            // If TargetMonth is missing or not in "yyyy-MM" form, the month and year pickers keep
            // their previous values.
            if (!string.IsNullOrEmpty(line.TargetMonth)
                && DateTime.TryParseExact(line.TargetMonth, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var target))
            {
                SelectedYear = target.Year;
                SelectedMonthName = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(target.Month);
            }
        }
        else
        {
            // Turning the daily form on sets IsSettled to true through its change hook. That value
            // is overwritten further down.
            IsFormDaily = true;
            EntryDate = line.EntryDate.ToDateTime(TimeOnly.MinValue);
        }

        ItemName = line.ItemName;
        AmountText = line.Amount.ToString(CultureInfo.InvariantCulture);
        Remark = line.Remark ?? string.Empty;
        // This has to come after the frequency toggle, because toggling IsFormDaily or
        // IsFormMonthly resets IsSettled. Setting it earlier would lose the line's stored value.
        IsSettled = line.IsSettled;
    }

    [RelayCommand]
    private async Task SearchLinesAsync()
    {
        await ReloadLinesAndTotalsAsync();
    }

    [RelayCommand]
    private async Task SubmitAsync()
    {
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        if (string.IsNullOrWhiteSpace(ItemName))
        {
            ErrorMessage = "အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return;
        }

        // The invariant culture with NumberStyles.Number accepts group separators, so "1,250.50"
        // parses as 1250.50. Zero, negative and unparsable input all produce the same error.
        if (!decimal.TryParse(AmountText, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
        {
            ErrorMessage = "ပမာဏသည် ၀ ထက် ကြီးရပါမည်။";
            return;
        }

        // Blank remarks are sent as null. Both the item name and the remark are trimmed.
        var request = new StaffBenefitDeductionRequestModel
        {
            Id = EditingId,
            StaffId = StaffId,
            Type = IsBenefitSelected ? "BENEFIT" : "DEDUCTION",
            PayoutFrequency = IsFormDaily ? "DAILY_CLEARING" : "MONTHLY_CLEARING",
            ItemName = ItemName.Trim(),
            Amount = amount,
            IsSettled = IsSettled,
            Remark = string.IsNullOrWhiteSpace(Remark) ? null : Remark.Trim()
        };

        if (IsFormDaily)
        {
            // If no date is picked, the daily form falls back to today.
            var entryDate = EntryDate?.Date ?? DateTime.Today;
            request.EntryDate = DateOnly.FromDateTime(entryDate);
        }
        else
        {
            // An unset or unknown month name gives IndexOf -1, so monthIndex becomes 0 and the
            // error branch runs. "March" gives index 2, so monthIndex becomes 3.
            var monthIndex = MonthOptions.IndexOf(SelectedMonthName ?? string.Empty) + 1;
            if (monthIndex <= 0)
            {
                ErrorMessage = "ရှင်းတမ်း လ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                return;
            }

            // TargetMonth is zero-padded, for example "0987-03", and the entry date becomes the
            // first day of that month.
            request.TargetMonth = $"{SelectedYear:D4}-{monthIndex:D2}";
            request.EntryDate = new DateOnly(SelectedYear, monthIndex, 1);
        }

        try
        {
            var isEditing = EditingId != 0;
            Result<StaffBenefitDeductionLineResponseModel> result;
            if (isEditing)
            {
                result = await _apiService.StaffBenefitDeductionUpdate(request);
            }
            else
            {
                result = await _apiService.StaffBenefitDeductionCreate(request);
            }

            // On failure the form keeps everything the user typed so it can be corrected and sent
            // again.
            if (!result.IsSuccess)
            {
                ErrorMessage = result.Message ?? "စာရင်းသွင်းရန် မအောင်မြင်ပါ။";
                return;
            }

            SuccessMessage = result.Message ?? (isEditing ? "ပြင်ဆင်ပြီးပါပြီ။" : "စာရင်းသွင်းပြီးပါပြီ။");

            // After success the form clears its text fields and leaves edit mode, but keeps the
            // type, frequency and date selections.
            EditingId = 0;
            ItemName = string.Empty;
            AmountText = string.Empty;
            Remark = string.Empty;
            // Brings IsSettled back to the default for the current form mode: true for daily,
            // false for monthly.
            IsSettled = IsFormDaily;

            await ReloadLinesAndTotalsAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    /// <summary>
    /// Lines and totals are fetched one after the other. The finally block always ends loading and
    /// recomputes the empty-state flag and message, whatever happened.
    /// </summary>
    private async Task ReloadLinesAndTotalsAsync()
    {
        var loadFailed = false;
        try
        {
            IsLoadingLines = true;

            // The list request uses the list's own daily or monthly filter, not the form's mode.
            var frequency = IsListDaily ? "DAILY_CLEARING" : "MONTHLY_CLEARING";
            var linesResult = await _apiService.StaffBenefitDeductionGetLines(new StaffBenefitDeductionLineListRequestModel
            {
                StaffId = StaffId,
                PayoutFrequency = frequency,
                SearchKeyword = ListSearchText
            });

            // The list is cleared before the result is checked, so a failed load leaves it empty
            // rather than stale.
            Lines.Clear();
            if (linesResult is { IsSuccess: true, Data: not null })
            {
                foreach (var line in linesResult.Data)
                {
                    Lines.Add(line);
                }
            }
            else
            {
                loadFailed = true;
            }

            // The totals request carries only StaffId. If it fails, the previous totals stay on
            // screen without setting loadFailed.
            var totalsResult = await _apiService.StaffBenefitDeductionGetTotals(new StaffBenefitDeductionTotalsRequestModel
            {
                StaffId = StaffId
            });

            if (totalsResult is { IsSuccess: true, Data: not null })
            {
                BenefitDailyTotal = totalsResult.Data.BenefitDailyTotal;
                BenefitMonthlyTotal = totalsResult.Data.BenefitMonthlyTotal;
                DeductionDailyTotal = totalsResult.Data.DeductionDailyTotal;
                DeductionMonthlyTotal = totalsResult.Data.DeductionMonthlyTotal;
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            loadFailed = true;
        }
        finally
        {
            IsLoadingLines = false;
            // The message depends on whether the load failed and on the current search text.
            LinesEmptyMessage = Features.Reusable.DataList.ListStateMessages.For(loadFailed, ListSearchText);
            IsLinesEmpty = Lines.Count == 0;
        }
    }

    partial void OnIsBenefitSelectedChanged(bool value)
    {
        if (value)
        {
            IsDeductionSelected = false;
        }
    }

    partial void OnIsDeductionSelectedChanged(bool value)
    {
        if (value)
        {
            IsBenefitSelected = false;
        }
    }

    /// <summary>
    /// A daily entry defaults to settled. The monthly hook below defaults to unsettled.
    /// </summary>
    partial void OnIsFormDailyChanged(bool value)
    {
        if (value)
        {
            IsFormMonthly = false;
            IsSettled = true;
        }
    }

    partial void OnIsFormMonthlyChanged(bool value)
    {
        if (value)
        {
            IsFormDaily = false;
            IsSettled = false;
        }
    }

    partial void OnEditingIdChanged(int value)
    {
        SubmitButtonText = value == 0 ? "စာရင်းသွင်းမည်" : "ပြင်ဆင်မည်";
    }

    /// <summary>
    /// Each list toggle also sets the date column's header text and starts an unawaited reload. The
    /// reload runs only for the flag being turned on, so one switch causes one reload.
    /// </summary>
    partial void OnIsListDailyChanged(bool value)
    {
        if (value)
        {
            IsListMonthly = false;
            DateColumnHeader = "ရက်စွဲ";
            _ = ReloadLinesAndTotalsAsync();
        }
    }

    partial void OnIsListMonthlyChanged(bool value)
    {
        if (value)
        {
            IsListDaily = false;
            DateColumnHeader = "ရှင်းတမ်း လ";
            _ = ReloadLinesAndTotalsAsync();
        }
    }

    /// <summary>
    /// NetTotal has no backing field, so each of the four total hooks raises its change
    /// notification so bound views can refresh it.
    /// </summary>
    partial void OnBenefitDailyTotalChanged(decimal value)
    {
        OnPropertyChanged(nameof(NetTotal));
    }

    partial void OnBenefitMonthlyTotalChanged(decimal value)
    {
        OnPropertyChanged(nameof(NetTotal));
    }

    partial void OnDeductionDailyTotalChanged(decimal value)
    {
        OnPropertyChanged(nameof(NetTotal));
    }

    partial void OnDeductionMonthlyTotalChanged(decimal value)
    {
        OnPropertyChanged(nameof(NetTotal));
    }
}
