/*
 * Backs a form for creating, editing and deleting one agent record, holding it in the shared Agent
 * model that every command reads and writes. The constructor resolves the API and dialog services
 * from the app container and sets default town and status values. For a new record,
 * InitializeForCreateAsync loads the village list and then asks the server for the next code. For
 * an existing record, the village list should be loaded before LoadAgentDataAsync so that the
 * saved village can be found in it. Each command validates, calls the API, broadcasts
 * RefreshAgentSetupsMessage on success and closes the form through CloseAction.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures;

public partial class AgentSetupFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;
    private const string DefaultTown = "မြူရရ";

    /// <summary>
    /// Accepts 7 to 15 characters made only of digits, '+', '-' or whitespace, so "+95 9 123 4567"
    /// (14 characters) passes but "09-12ab" fails.
    /// </summary>
    private static readonly Regex PhonePattern = new Regex("^[0-9+\\-\\s]{7,15}$", RegexOptions.Compiled);

    [ObservableProperty]
    private AgentSetupRequestModel _agent = new AgentSetupRequestModel();

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private ObservableCollection<TownshipListResponseModel> _villageList = new();

    [ObservableProperty]
    private TownshipListResponseModel? _selectedVillage;

    [ObservableProperty]
    private string? _selectedAgentType;

    [ObservableProperty]
    private string? _selectedStatus;

    public ObservableCollection<string> AgentTypeList { get; } = new()
    {
        "Individual",
        "Retail",
        "Distributor"
    };

    public ObservableCollection<string> StatusList { get; } = new()
    {
        "Active",
        "Inactive"
    };

    /// <summary>
    /// Set by whoever hosts the form; commands invoke it only when it is non-null, so without it
    /// the form stays open.
    /// </summary>
    public Action? CloseAction { get; set; }

    public AgentSetupFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        Agent.Town = DefaultTown;
        Agent.Status = "Active";
        SelectedStatus = "Active";
    }

    public async Task InitializeAsync()
    {
        await LoadVillagesAsync();
    }

    public async Task InitializeForCreateAsync()
    {
        await InitializeAsync();
        await LoadNextAgentCodeAsync();
    }

    /// <summary>
    /// Asks the server for the next serial code under the "AGT" prefix and writes it into
    /// Agent.AgentCode. On a failed result it shows the server's message, or a fixed message if
    /// there is none.
    /// </summary>
    private async Task LoadNextAgentCodeAsync()
    {
        try
        {
            var result = await _apiService.GetNextSerialCode("AGT");
            if (result != null && result.IsSuccess && result.Data != null)
            {
                Agent.AgentCode = result.Data;
                // Only a field inside the same Agent instance changed, so the Agent property
                // itself never fired; raising it here makes bindings re-read the new code.
                OnPropertyChanged(nameof(Agent));
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကိုယ်စားလှယ် ကုတ် ထုတ်ယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ကိုယ်စားလှယ် ကုတ် ထုတ်ယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Replaces the list contents in place so bound controls keep the same collection. Any
    /// exception is swallowed, leaving the previous items and no error text.
    /// </summary>
    private async Task LoadVillagesAsync()
    {
        try
        {
            var result = await _apiService.TownshipListList();
            if (result != null && result.IsSuccess && result.Data != null)
            {
                VillageList.Clear();
                foreach (var item in result.Data)
                {
                    VillageList.Add(item);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    [RelayCommand]
    private async Task CreateAgentSetupAsync()
    {
        // With validateAllProperties true, every data-annotation rule on the model is checked, not
        // only required fields. The phone format is checked only after these rules pass.
        var validationContext = new ValidationContext(Agent);
        var validationResults = new System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult>();
        bool isValid = Validator.TryValidateObject(Agent, validationContext, validationResults, validateAllProperties: true);

        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }
        if (!ValidatePhone())
            return;

        // IsSaving stays true for the whole API call and is reset in finally, so it clears on
        // success, failure and exceptions alike.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.AgentSetupCreate(Agent);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshAgentSetupsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကိုယ်စားလှယ်အသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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

    /// <summary>
    /// Follows the same steps as the create command but sends the record to the update endpoint,
    /// relying on Agent.Id that LoadAgentDataAsync filled in.
    /// </summary>
    [RelayCommand]
    private async Task UpdateAgentSetupAsync()
    {
        var validationContext = new ValidationContext(Agent);
        var validationResults = new System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult>();
        bool isValid = Validator.TryValidateObject(Agent, validationContext, validationResults, validateAllProperties: true);

        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }
        if (!ValidatePhone())
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.AgentSetupUpdate(Agent);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshAgentSetupsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကိုယ်စားလှယ် ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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

    private bool ValidatePhone()
    {
        // A blank or whitespace phone number is allowed; only a non-empty value is trimmed and
        // matched against PhonePattern.
        if (!string.IsNullOrWhiteSpace(Agent.Phone) && !PhonePattern.IsMatch(Agent.Phone.Trim()))
        {
            ErrorMessage = "ဖုန်းနံပါတ် ရိုက်ထည့်မှု ပုံစံ မှားယွင်းနေပါသည်။ (ဂဏန်းများသာ ထည့်ပါ)";
            return false;
        }
        return true;
    }

    [RelayCommand]
    private async Task DeleteAgentSetupAsync()
    {
        // A record whose Id is zero or negative has never been loaded from the server, so it is
        // rejected before any confirmation dialog is shown.
        if (Agent == null || Agent.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ကိုယ်စားလှယ် ID ရှာမတွေ့ပါ။";
            return;
        }

        // If the user declines the confirmation, the method returns without touching IsSaving or
        // ErrorMessage.
        if (!await _dialogService.ConfirmDeleteAsync("ကိုယ်စားလှယ်"))
        {
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.AgentSetupDelete(Agent.Id);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshAgentSetupsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကိုယ်စားလှယ် ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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

    /// <summary>
    /// Copies the fetched fields one by one into the existing Agent instance instead of replacing
    /// it. Missing town and status values fall back to the same defaults the constructor uses.
    /// </summary>
    public async Task LoadAgentDataAsync(int agentId)
    {
        try
        {
            var result = await _apiService.GetAgentSetupById(agentId);
            if (result != null && result.IsSuccess && result.Data != null)
            {
                var data = result.Data;
                Agent.Id = data.Id;
                Agent.AgentCode = data.AgentCode;
                Agent.AgentName = data.AgentName;
                Agent.AgentType = data.AgentType;
                Agent.Phone = data.Phone;
                Agent.ContactPerson = data.ContactPerson;
                Agent.VillageId = data.VillageId;
                Agent.Town = data.Town ?? DefaultTown;
                Agent.PaymentTerm = data.PaymentTerm;
                Agent.Status = data.Status ?? "Active";
                Agent.Address = data.Address;
                Agent.Remark = data.Remark;

                // Matching ignores case, and the setter's change handler writes the list's
                // spelling back into the model, so a stored "retail" becomes "Retail". When
                // nothing matches, the selection is null.
                SelectedAgentType = AgentTypeList.FirstOrDefault(t => string.Equals(t, data.AgentType, StringComparison.OrdinalIgnoreCase));
                SelectedStatus = StatusList.FirstOrDefault(s => string.Equals(s, data.Status, StringComparison.OrdinalIgnoreCase)) ?? "Active";

                if (data.VillageId.HasValue)
                {
                    // The match uses only the villages already in VillageList; if that list is
                    // empty, no village is shown as selected.
                    SelectedVillage = VillageList.FirstOrDefault(v => v.Id == data.VillageId.Value);
                }
            }
            else
            {
                ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke();
    }

    /// <summary>
    /// Keeps Agent.VillageId in step with the picker; clearing the selection sets the id to null.
    /// </summary>
    partial void OnSelectedVillageChanged(TownshipListResponseModel? value)
    {
        Agent.VillageId = value?.Id;
    }

    partial void OnSelectedAgentTypeChanged(string? value)
    {
        Agent.AgentType = value;
    }

    /// <summary>
    /// A cleared status selection is stored as "Active", so the model's status never becomes null
    /// through the picker.
    /// </summary>
    partial void OnSelectedStatusChanged(string? value)
    {
        Agent.Status = value ?? "Active";
    }
}
