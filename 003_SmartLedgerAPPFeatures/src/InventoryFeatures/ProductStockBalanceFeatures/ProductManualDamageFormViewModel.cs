/*
 * Records a manual damage quantity against one product's stock. LoadProduct copies the selected
 * stock row into the display fields and the request. The quantity and date properties keep the
 * request in step with the form inputs. CreateDamageAsync validates the request, checks the
 * quantity against the loaded balance, and sends it through the API service. On success it
 * broadcasts a refresh message and calls CloseAction. Call LoadProduct before saving, or
 * CurrentBalance stays zero and any positive quantity fails the balance check.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;

public partial class ProductManualDamageFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;

    public ProductManualDamageFormViewModel()
    {
        // Resolved from the application's service container, and GetRequiredService throws if
        // ApiService is not registered.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        Damage.DamageDate = DateOnly.FromDateTime(DateTime.Today);
    }

    public Action? CloseAction { get; set; }

    private decimal? _damagedQtyInput;
    public decimal? DamagedQtyInput
    {
        get => _damagedQtyInput;
        set
        {
            _damagedQtyInput = value;
            // A cleared input (null) stores zero in the request while the box itself stays empty.
            Damage.DamagedQty = value ?? 0;
            OnPropertyChanged(nameof(DamagedQtyInput));
        }
    }

    public DateTimeOffset? DamageDateOffset
    {
        // Builds a midnight DateTime of unspecified kind, which the DateTimeOffset constructor
        // treats as local time.
        get => new(Damage.DamageDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            // A null value from the picker is ignored, so the previous date is kept.
            if (value.HasValue)
            {
                Damage.DamageDate = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(DamageDateOffset));
            }
        }
    }

    [ObservableProperty]
    private ProductManualDamageRequestModel _damage = new();

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private string _productCode = string.Empty;

    [ObservableProperty]
    private string _productName = string.Empty;

    [ObservableProperty]
    private string _unitName = string.Empty;

    [ObservableProperty]
    private decimal _currentBalance;

    public void LoadProduct(ProductStockBalanceResponseModel row)
    {
        if (row == null) return;
        
        Damage.ProductId = row.ProductId;
        ProductCode = row.ProductCode;
        ProductName = row.ProductName;
        UnitName = row.UnitName ?? "-";
        CurrentBalance = row.CurrentBalance;
    }

    [RelayCommand]
    private async Task CreateDamageAsync()
    {
        var context = new ValidationContext(Damage);
        // Passing true checks every validation attribute on the request, not only Required.
        bool isValid = Validator.TryValidateObject(Damage, context, null, true);

        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        // With a balance of 10, a quantity of 12 is rejected here while exactly 10 passes.
        if (Damage.DamagedQty > CurrentBalance)
        {
            ErrorMessage = "အပျက်အစီး ပမာဏသည် လက်ကျန် ပမာဏထက် ပိုများနေပါသည်";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.ProductManualDamageCreate(Damage);
            
            if (result != null && result.IsSuccess)
            {
                // Other view models listening for this message reload balances before the form
                // closes.
                WeakReferenceMessenger.Default.Send(new RefreshProductStockBalancesMessage());
                CloseAction?.Invoke();
            }
            else
            {
                // A null result or a failure without a message falls back to the default text.
                ErrorMessage = result?.Message ?? "အပျက်အစီး မှတ်တမ်းတင်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke();
    }
}
