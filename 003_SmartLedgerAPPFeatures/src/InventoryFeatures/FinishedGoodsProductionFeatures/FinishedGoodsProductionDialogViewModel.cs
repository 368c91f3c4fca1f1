/*
 * Backs a dialog that creates or edits a finished-goods production record, binding a request model
 * plus lookup lists of products, staff and raw-material issues. A caller runs
 * InitializeForCreateAsync or InitializeForEditAsync, which fill the dropdowns and then the
 * raw-material issue list; edit mode also copies the fetched record into Production and reloads
 * its saved consumption lines. The user moves issues into RmConsumptionList, and quantities arrive
 * as text that is parsed to decimals. SaveAsync validates, copies the lines into the request,
 * calls create or update, broadcasts a refresh message and closes through CloseAction. Every
 * loader, command and check writes the same ErrorMessage, so the last writer wins.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using Admin.App.Apis;
using Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;

public partial class FinishedGoodsProductionDialogViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    /// <summary>
    /// Set to true only while InitializeForEditAsync assigns SelectedProduct. This makes
    /// OnSelectedProductChanged skip its unawaited issue reload, because the edit path awaits that
    /// reload itself.
    /// </summary>
    private bool _suppressProductIssueLoad;

    public FinishedGoodsProductionDialogViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // Seeds today's date on the initial request. Edit mode replaces Production, so the loaded
        // date wins there.
        Production.ProductionDate = DateOnly.FromDateTime(DateTime.Today);
    }

    /// <summary>
    /// The request object sent to the API. The text, remark and date wrappers below read and write
    /// its fields and raise change notifications under their own names.
    /// </summary>
    [ObservableProperty]
    private FinishedGoodsProductionRequestModel _production = new();

    [ObservableProperty]
    private ProductLookupResponseModel? _selectedProduct;

    [ObservableProperty]
    private StaffLookupResponseModel? _selectedInspector;

    [ObservableProperty]
    private RawMaterialIssueResponseModel? _selectedRmIssue;

    [ObservableProperty]
    private string _productCode = string.Empty;

    [ObservableProperty]
    private string _productCategory = string.Empty;

    [ObservableProperty]
    private string _productUnit = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _isEditMode;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public ObservableCollection<ProductLookupResponseModel> Products { get; } = new();
    public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();
    public ObservableCollection<RawMaterialIssueResponseModel> RmIssues { get; } = new();
    /// <summary>
    /// Holds the issues the user added or the edit path loaded; SaveAsync converts these lines into
    /// Production.RmConsumptions.
    /// </summary>
    public ObservableCollection<ProductionRmConsumptionLineModel> RmConsumptionList { get; } = new();

    /// <summary>
    /// Invoked with true after a successful save and with false on cancel.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }

    public string DialogTitle => IsEditMode ? "ထုတ်ကုန် စာရင်း ပြင်ရန်" : "ထုတ်ကုန် စာရင်း ထည့်ရန်";
    /// <summary>
    /// Clamped at zero, so produced 100 and damaged 120 shows 0 rather than -20. ValidateForm still
    /// rejects that pair on save.
    /// </summary>
    public decimal NetGoodQty => Math.Max(0m, Production.ProducedQty - Production.DamagedQty);

    /// <summary>
    /// The setter parses the text, ignores values that are unchanged, and then refreshes NetGoodQty
    /// and the save command. FormatQuantity shows zero as blank and drops decimals, so an entry of
    /// 12.4 is stored as 12.4 but displayed as 12.
    /// </summary>
    public string ProducedQtyText
    {
        get => FormatQuantity(Production.ProducedQty);
        set
        {
            var parsed = ParseQuantity(value);
            if (Production.ProducedQty == parsed)
                return;

            Production.ProducedQty = parsed;
            OnPropertyChanged(nameof(ProducedQtyText));
            RaiseQuantityStateChanged();
        }
    }

    public string DamagedQtyText
    {
        get => FormatQuantity(Production.DamagedQty);
        set
        {
            var parsed = ParseQuantity(value);
            if (Production.DamagedQty == parsed)
                return;

            Production.DamagedQty = parsed;
            OnPropertyChanged(nameof(DamagedQtyText));
            RaiseQuantityStateChanged();
        }
    }

    public string WasteRemark
    {
        get => Production.WasteRemark;
        set
        {
            if (Production.WasteRemark == value)
                return;

            Production.WasteRemark = value;
            OnPropertyChanged(nameof(WasteRemark));
        }
    }

    public string Remark
    {
        get => Production.Remark;
        set
        {
            if (Production.Remark == value)
                return;

            Production.Remark = value;
            OnPropertyChanged(nameof(Remark));
        }
    }

    public DateTime ProductionDate
    {
        // Falls back to today for display only; an unset date in Production stays default until a
        // value is set.
        get => Production.ProductionDate == default(DateOnly)
            ? DateTime.Today
            : Production.ProductionDate.ToDateTime(TimeOnly.MinValue);
        set
        {
            Production.ProductionDate = DateOnly.FromDateTime(value);
            OnPropertyChanged(nameof(ProductionDate));
            OnPropertyChanged(nameof(SelectedProductionDate));
            SaveCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Nullable form for a date picker. A value goes through the ProductionDate setter, which takes
    /// the DateTime part. Null stores default, and ValidateForm treats default as a missing date.
    /// </summary>
    public DateTimeOffset? SelectedProductionDate
    {
        get => Production.ProductionDate == default ? null : new DateTimeOffset(ProductionDate);
        set
        {
            if (value.HasValue)
            {
                ProductionDate = value.Value.DateTime;
            }
            else
            {
                // Cleared directly, because the ProductionDate setter only accepts a non-nullable
                // DateTime.
                Production.ProductionDate = default;
                OnPropertyChanged(nameof(SelectedProductionDate));
                OnPropertyChanged(nameof(ProductionDate));
                SaveCommand.NotifyCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Copies the selected issue into a new line whose UsedQty starts as the whole issued quantity.
    /// Each withdrawal can appear only once.
    /// </summary>
    [RelayCommand]
    private void AddConsumption()
    {
        if (SelectedRmIssue is null)
        {
            ErrorMessage = "ကုန်ကြမ်းထုတ်ယူမှု ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            return;
        }

        // Duplicates are detected by withdrawal id, not by raw material, so two issues of the same
        // material can both be added.
        if (RmConsumptionList.Any(x => x.RmWithdrawalId == SelectedRmIssue.Id))
        {
            ErrorMessage = "ရွေးချယ်ထားသော ကုန်ကြမ်းထုတ်ယူမှု ရှိပြီးသားဖြစ်ပါသည်။";
            return;
        }

        RmConsumptionList.Add(new ProductionRmConsumptionLineModel
        {
            RmWithdrawalId = SelectedRmIssue.Id,
            IssueNo = SelectedRmIssue.IssueNo,
            RawMaterialId = SelectedRmIssue.RawMaterialId,
            RawMaterialCode = SelectedRmIssue.RawMaterialCode,
            RawMaterialName = SelectedRmIssue.RawMaterialName,
            UsedQty = SelectedRmIssue.IssuedQuantity
        });
        // Clears the picker so a second add needs a fresh selection.
        SelectedRmIssue = null;
        ErrorMessage = string.Empty;
    }

    [RelayCommand]
    private void RemoveConsumption(ProductionRmConsumptionLineModel? line)
    {
        if (line is null)
            return;

        RmConsumptionList.Remove(line);
    }

    /// <summary>
    /// Mirrors the product id (0 when cleared) and its display fields, then reloads the issues
    /// filtered by that product unless the suppression flag is set.
    /// </summary>
    partial void OnSelectedProductChanged(ProductLookupResponseModel? value)
    {
        Production.ProductId = value?.Id ?? 0;
        ProductCode = value?.ProductCode ?? string.Empty;
        ProductCategory = value?.CategoryName ?? string.Empty;
        ProductUnit = value?.UnitName ?? string.Empty;
        if (!_suppressProductIssueLoad)
        {
            // Not awaited; the loader catches its own exceptions and reports them through
            // ErrorMessage when it finishes.
            _ = LoadAvailableRawMaterialIssuesAsync(value?.Id);
        }
        SaveCommand.NotifyCanExecuteChanged();
    }

    partial void OnSelectedInspectorChanged(StaffLookupResponseModel? value)
    {
        // A null inspector clears the stored staff id.
        Production.InspectorStaffId = value?.Id;
    }

    partial void OnIsEditModeChanged(bool value)
    {
        // DialogTitle is computed, so it has to be announced by hand whenever the mode flips.
        OnPropertyChanged(nameof(DialogTitle));
    }

    public async Task InitializeForCreateAsync()
    {
        IsEditMode = false;
        await LoadDropdownsAsync();
    }

    /// <summary>
    /// Dropdowns load first because SelectedProduct and SelectedInspector are matched against
    /// Products and StaffOptions. An id that is not in those lists yields a null selection.
    /// </summary>
    public async Task InitializeForEditAsync(int productionId)
    {
        IsEditMode = true;
        await LoadDropdownsAsync();

        var result = await _apiService.GetFinishedGoodsProductionById(productionId);
        if (result?.IsSuccess != true || result.Data is null)
        {
            ErrorMessage = result?.Message ?? "ထုတ်ကုန် စာရင်း မတွေ့ပါ။";
            return;
        }

        var model = result.Data;
        // Replaces the whole request. RmConsumptions is not copied here, because SaveAsync
        // rebuilds it from RmConsumptionList.
        Production = new FinishedGoodsProductionRequestModel
        {
            Id = model.Id,
            ProductionNo = model.ProductionNo,
            ProductId = model.ProductId,
            ProductionDate = model.ProductionDate,
            ProducedQty = model.ProducedQty,
            DamagedQty = model.DamagedQty,
            InspectorStaffId = model.InspectorStaffId,
            WasteRemark = model.WasteRemark,
            Remark = model.Remark,
            ModifiedBy = model.ModifiedBy
        };

        _suppressProductIssueLoad = true;
        SelectedProduct = Products.FirstOrDefault(x => x.Id == model.ProductId);
        SelectedInspector = model.InspectorStaffId.HasValue
            ? StaffOptions.FirstOrDefault(x => x.Id == model.InspectorStaffId.Value)
            : null;
        _suppressProductIssueLoad = false;

        // The wrapper properties read from the replaced Production, so the bound fields have to be
        // told to refresh.
        OnPropertyChanged(nameof(ProducedQtyText));
        OnPropertyChanged(nameof(DamagedQtyText));
        OnPropertyChanged(nameof(ProductionDate));
        OnPropertyChanged(nameof(SelectedProductionDate));
        OnPropertyChanged(nameof(WasteRemark));
        OnPropertyChanged(nameof(Remark));
        RaiseQuantityStateChanged();
        // Replaces the unfiltered list that LoadDropdownsAsync loaded with the issues for this
        // product.
        await LoadAvailableRawMaterialIssuesAsync(model.ProductId);
        // This call has no try/catch of its own, so a thrown exception reaches the caller of
        // InitializeForEditAsync.
        await LoadConsumptionLinesAsync(model.Id);
    }

    /// <summary>
    /// Both lookups start before the await, so they run concurrently, and reading Result after
    /// WhenAll does not block. A failed result only leaves its list empty. An exception skips the
    /// issue load and sets ErrorMessage.
    /// </summary>
    private async Task LoadDropdownsAsync()
    {
        try
        {
            var productTask = _apiService.GetPurifiedWaterProductLookup();
            var staffTask = _apiService.GetStaffLookup();

            await Task.WhenAll(productTask, staffTask);

            Products.Clear();
            var productResult = productTask.Result;
            if (productResult?.IsSuccess == true && productResult.Data is not null)
            {
                foreach (var product in productTask.Result.Data!)
                {
                    Products.Add(product);
                }
            }

            StaffOptions.Clear();
            var staffResult = staffTask.Result;
            if (staffResult?.IsSuccess == true && staffResult.Data is not null)
            {
                foreach (var staff in staffTask.Result.Data!)
                {
                    StaffOptions.Add(staff);
                }
            }

            // A null product id asks for issues that are not filtered by product.
            await LoadAvailableRawMaterialIssuesAsync(null);
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
    }

    /// <summary>
    /// Lists the newest issues first. An empty but successful result sets a "none available"
    /// message, which overwrites any earlier ErrorMessage.
    /// </summary>
    private async Task LoadAvailableRawMaterialIssuesAsync(int? productId)
    {
        try
        {
            var result = await _apiService.GetAvailableFinishedGoodsProductionRawMaterialIssues(productId);
            // The list is cleared before the result is checked, so a failed call leaves it empty.
            RmIssues.Clear();

            if (result?.IsSuccess == true && result.Data is not null)
            {
                foreach (var issue in result.Data.OrderByDescending(x => x.IssueDate))
                {
                    RmIssues.Add(issue);
                }

                ErrorMessage = RmIssues.Count == 0
                    ? "ထုတ်လုပ်မှုအတွက် အသုံးပြုနိုင်သော ကုန်ကြမ်းထုတ်ယူမှု မရှိသေးပါ။"
                    : string.Empty;
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကုန်ကြမ်းထုတ်ယူမှု စာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ကုန်ကြမ်းထုတ်ယူမှု စာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
    }

    /// <summary>
    /// CanSave only checks IsSaving; field rules are enforced when the command runs, by
    /// ValidateForm.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        if (!ValidateForm())
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            // Lines with a non-positive id or quantity are dropped; ValidateForm has already
            // refused to save if any were present.
            Production.RmConsumptions = RmConsumptionList
                .Where(x => x.RawMaterialId > 0 && x.UsedQty > 0)
                .Select(x => new ProductionRmConsumptionRequestModel
                {
                    RmWithdrawalId = x.RmWithdrawalId,
                    RawMaterialId = x.RawMaterialId,
                    UsedQty = x.UsedQty,
                    Remark = x.Remark
                })
                .ToList();

            // IsEditMode decides whether the request is an update or a create.
            var result = IsEditMode
                ? await _apiService.FinishedGoodsProductionUpdate(Production)
                : await _apiService.FinishedGoodsProductionCreate(Production);

            if (result != null && result.IsSuccess)
            {
                // Notifies listening list views before the dialog closes.
                WeakReferenceMessenger.Default.Send(new RefreshFinishedGoodsProductionsMessage());
                CloseAction?.Invoke(true);
                return;
            }

            ErrorMessage = result?.Message ?? "ထုတ်ကုန် စာရင်း သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
        }
        finally
        {
            // Runs on success, failure and exception alike, so the save command never stays
            // disabled.
            IsSaving = false;
        }
    }

    /// <summary>
    /// Replaces the lines with the consumptions saved for this production. The list is cleared
    /// first, so a failure leaves it empty and sets a message.
    /// </summary>
    private async Task LoadConsumptionLinesAsync(int productionId)
    {
        var result = await _apiService.GetFinishedGoodsProductionConsumptions(productionId);
        RmConsumptionList.Clear();

        if (result?.IsSuccess != true || result.Data is null)
        {
            ErrorMessage = result?.Message ?? "ကုန်ကြမ်း သုံးစွဲမှု စာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ။";
            return;
        }

        foreach (var line in result.Data)
        {
            RmConsumptionList.Add(new ProductionRmConsumptionLineModel
            {
                RmWithdrawalId = line.RmWithdrawalId,
                IssueNo = line.IssueNo,
                RawMaterialId = line.RawMaterialId,
                RawMaterialCode = line.RawMaterialCode,
                RawMaterialName = line.RawMaterialName,
                UsedQty = line.UsedQty,
                Remark = line.Remark
            });
        }
    }

    private bool CanSave() => !IsSaving;

    /// <summary>
    /// Checks run in order and stop at the first failure. For example, produced 50 with damaged 60
    /// passes the product, date and quantity checks, then fails on damaged exceeding produced.
    /// </summary>
    private bool ValidateForm()
    {
        ErrorMessage = string.Empty;

        if (SelectedProduct is null)
        {
            ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (Production.ProductionDate == default)
        {
            ErrorMessage = "ထုတ်လုပ်သည့်ရက် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (Production.ProducedQty <= 0)
        {
            ErrorMessage = "ထုတ်လုပ် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
            return false;
        }

        if (Production.DamagedQty > Production.ProducedQty)
        {
            ErrorMessage = "ပျက်စီး ပမာဏ သည် ထုတ်လုပ် ပမာဏထက် မများရပါ။";
            return false;
        }

        if (RmConsumptionList.Any(x => x.RawMaterialId <= 0 || x.UsedQty <= 0))
        {
            ErrorMessage = "ကုန်ကြမ်း သုံးစွဲမှု ပမာဏများ စစ်ဆေးပါ။";
            return false;
        }

        return true;
    }

    /// <summary>
    /// NetGoodQty depends on both quantities, so both quantity setters call this.
    /// </summary>
    private void RaiseQuantityStateChanged()
    {
        OnPropertyChanged(nameof(NetGoodQty));
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Commas are stripped before an invariant parse, so "1,250" becomes 1250. Blank or unparseable
    /// text becomes 0, which ValidateForm rejects as a produced quantity.
    /// </summary>
    private static decimal ParseQuantity(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return 0m;

        var normalized = value.Replace(",", string.Empty).Trim();
        return decimal.TryParse(
            normalized,
            NumberStyles.Number,
            CultureInfo.InvariantCulture,
            out var parsed)
            ? parsed
            : 0m;
    }

    private static string FormatQuantity(decimal value)
    {
        // Zero shows as blank so the box looks empty rather than showing "0"; the "0" format
        // rounds to a whole number.
        return value == 0m ? string.Empty : value.ToString("0", CultureInfo.InvariantCulture);
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closes with false without saving or sending any message.
        CloseAction?.Invoke(false);
    }
}
