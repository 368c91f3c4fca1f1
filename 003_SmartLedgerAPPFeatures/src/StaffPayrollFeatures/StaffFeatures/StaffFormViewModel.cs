/*
 * Backs a staff create and edit form. It holds a StaffRequestModel that the form binds to, fills
 * position and NRC lookup lists from ApiService, and sends the model to create, update or delete
 * calls; on success these broadcast RefreshStaffMessage and invoke CloseAction. The NRC is edited
 * as four pieces (state, township, type, six-digit number), and the change handlers rebuild
 * Staff.Nrc through AssembleNrc. Picking a state also reloads its townships. For edits,
 * InitializeEditDataAsync copies a loaded record into Staff, waits for the NRC lookup started in
 * the constructor, then splits the stored NRC back into the pickers while _isParsingNrc keeps the
 * handlers quiet.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.NrcFeatures;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;

public partial class StaffFormViewModel : ViewModelBase
{
    /// <summary>
    /// The one model the form binds to and the API receives; its fields are changed in place, so
    /// wrappers that read them are re-notified by name.
    /// </summary>
    [ObservableProperty]
    private StaffRequestModel _staff = new();

    /// <summary>
    /// Set by validation and API failures, and cleared at the start of each save or delete.
    /// </summary>
    [ObservableProperty]
    private string _errorMessage = string.Empty;

    /// <summary>
    /// True while a create, update or delete call runs; reset in finally, so it returns to false
    /// even when the call throws.
    /// </summary>
    [ObservableProperty]
    private bool _isSaving;

    public ObservableCollection<PositionResponseModel> Positions { get; } = [];

    /// <summary>
    /// Selecting an item copies its PositionName into Staff.Position through
    /// OnSelectedPositionChanged.
    /// </summary>
    [ObservableProperty]
    private PositionResponseModel? _selectedPosition;

    // လိပ်စာ — တိုင်းဒေသကြီး
    public ObservableCollection<NrcStateCodeResponseModel> NrcStateCodes { get; } = [];

    /// <summary>
    /// When changed outside a parse, this clears the township list and reloads it for the state's
    /// numeric Code.
    /// </summary>
    [ObservableProperty]
    private NrcStateCodeResponseModel? _selectedStateCode;

    // မြို့နယ်
    public ObservableCollection<NrcTownshipResponseModel> TownshipList { get; } = [];

    [ObservableProperty]
    private NrcTownshipResponseModel? _selectedTownshipCode;

    // NrcType (ရွေးချယ်စရာ list)
    public ObservableCollection<NrcTypeResponseModel> NrcTypes { get; } = [];

    /// <summary>
    /// After the lookup loads, this defaults to the "(N)" entry, or to the first type if there is
    /// none.
    /// </summary>
    [ObservableProperty]
    private NrcTypeResponseModel? _selectedNrcType;

    // NRC number (6 digits only)
    [ObservableProperty]
    private string _nrcNumber = string.Empty;

    private readonly ApiService _apiService;
    private readonly SmartLedgerAPP.Services.IDialogService _dialogService;
    /// <summary>
    /// True while ParseNrcAsync moves the pickers, so the change handlers skip township reloads and
    /// AssembleNrc until the parse has finished.
    /// </summary>
    private bool _isParsingNrc;
    /// <summary>
    /// Kept so edit loading can await it; LoadNrcLookupAsync catches its own exceptions, so
    /// awaiting this does not throw on an API failure.
    /// </summary>
    private readonly Task _nrcLookupLoadTask;

    /// <summary>
    /// Services come from App.Current.Services, which lets the view model be built with no
    /// arguments. The default DOB is today minus 18 years.
    /// </summary>
    public StaffFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<SmartLedgerAPP.Services.IDialogService>();
        // The same literal IsMale checks, so the male option starts selected.
        Staff.Gender = "ကျား"; // Default
        Staff.Dob = DateOnly.FromDateTime(DateTime.Today.AddYears(-18));
        Staff.JoinDate = DateOnly.FromDateTime(DateTime.Today);

        // Not awaited; whichever finishes last, this Post block or InitializeEditDataAsync, picks
        // the position matching Staff.Position.
        _ = LoadPositionsAsync();
        _nrcLookupLoadTask = LoadNrcLookupAsync();
    }

    /// <summary>
    /// Post queues the list update without waiting, so this method can return before Positions is
    /// filled.
    /// </summary>
    private async Task LoadPositionsAsync()
    {
        try
        {
            var response = await _apiService.PositionList();
            if (response != null && response.IsSuccess && response.Data != null)
            {
                // Ensure UI update on dispatcher
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    Positions.Clear();
                    foreach (var item in response.Data)
                    {
                        Positions.Add(item);
                    }

                    // Covers edit data that arrived before the list: the stored name is matched to
                    // a list item.
                    if (!string.IsNullOrEmpty(Staff.Position))
                    {
                        SelectedPosition = Positions.FirstOrDefault(p => p.PositionName == Staff.Position);
                    }
                });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Set by the hosting window; it receives true after a successful save or delete, and false on
    /// cancel.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }

    private async Task LoadNrcLookupAsync()
    {
        try
        {
            var response = await _apiService.GetNrcLookup();
            if (response != null && response.IsSuccess && response.Data != null)
            {
                // Awaited so that when _nrcLookupLoadTask completes, both lists are filled;
                // ParseNrcAsync depends on that.
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    NrcStateCodes.Clear();
                    foreach (var item in response.Data.StateCodes)
                        NrcStateCodes.Add(item);

                    NrcTypes.Clear();
                    foreach (var item in response.Data.Types)
                        NrcTypes.Add(item);

                    // ??= keeps a type that is already chosen; otherwise it prefers "(N)", then
                    // the first item, and stays null if the list is empty.
                    SelectedNrcType ??= NrcTypes.FirstOrDefault(x => x.Code == "(N)") ?? NrcTypes.FirstOrDefault();
                });
            }
        }
        catch (Exception)
        {
        }
    }

    private async Task EnsureNrcLookupLoadedAsync()
    {
        await _nrcLookupLoadTask;
    }

    /// <summary>
    /// Trims and upper-cases the input, then requires a full match: a 1–2 digit state, letters, one
    /// letter in parentheses, and exactly six digits. For example, "12/abc(n)123456" gives "12",
    /// "ABC", "(N)", "123456". Empty or non-matching input returns null.
    /// </summary>
    private static NrcParts? ParseNrcString(string nrc)
    {
        if (string.IsNullOrWhiteSpace(nrc))
            return null;

        var match = Regex.Match(
            nrc.Trim().ToUpperInvariant(),
            @"^(?<state>\d{1,2})/(?<township>[A-Z]+)(?<type>\([A-Z]\))(?<number>\d{6})$");

        if (!match.Success)
            return null;

        return new NrcParts(
            match.Groups["state"].Value,
            match.Groups["township"].Value,
            match.Groups["type"].Value,
            match.Groups["number"].Value);
    }

    /// <summary>
    /// Replaces TownshipList for a numeric state code. An optional township code is matched
    /// case-insensitively, and no match leaves the selection null.
    /// </summary>
    private async Task LoadNrcTownshipsAsync(int stateCode, string? townshipCodeToSelect = null)
    {
        try
        {
            var response = await _apiService.GetNrcTownships(new NrcTownshipRequestModel { StateCode = stateCode });
            if (response != null && response.IsSuccess && response.Data != null)
            {
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    TownshipList.Clear();
                    foreach (var item in response.Data)
                        TownshipList.Add(item);

                    if (!string.IsNullOrWhiteSpace(townshipCodeToSelect))
                    {
                        SelectedTownshipCode = TownshipList.FirstOrDefault(x =>
                            string.Equals(x.TownshipCode, townshipCodeToSelect, StringComparison.OrdinalIgnoreCase));
                    }
                });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds "state/townshipTYPEnumber": "9", "ABC", "(N)", "123456" gives "9/ABC(N)123456", the
    /// same shape ParseNrcString accepts. If any piece is missing, or the number is not six digits,
    /// Staff.Nrc is emptied.
    /// </summary>
    private void AssembleNrc()
    {
        var state = SelectedStateCode?.CodeText;          // "9", "5", "10"
        var township = SelectedTownshipCode?.TownshipCode;
        var type = SelectedNrcType?.Code;                // "(N)", "(C)"

        Staff.Nrc = !string.IsNullOrWhiteSpace(state) &&
                    !string.IsNullOrWhiteSpace(township) &&
                    !string.IsNullOrWhiteSpace(type) &&
                    NrcNumber.Length == 6
            ? $"{state}/{township}{type}{NrcNumber}"
            : string.Empty;

        // Staff is the same instance, so raising its name makes bindings on Staff.Nrc read again.
        OnPropertyChanged(nameof(Staff));
    }

    /// <summary>
    /// The order matters: the state is chosen first, then its townships load, and only then can the
    /// township be matched. The flag stops the state handler from starting a second, unawaited
    /// township load and stops partial rebuilds of Staff.Nrc.
    /// </summary>
    private async Task ParseNrcAsync(string nrc)
    {
        var parsed = ParseNrcString(nrc);
        if (parsed is null) return;

        _isParsingNrc = true;
        try
        {
        // Select State Code on UI thread so bindings complete before we read SelectedStateCode.Code.
        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
        {
            // Matched on CodeText, the text form such as "9"; townships are loaded by the numeric
            // Code.
            SelectedStateCode = NrcStateCodes.FirstOrDefault(x => x.CodeText == parsed.StateCode);
            SelectedTownshipCode = null;
        });

        // Load Townships under that specific State Code. 
        if (SelectedStateCode != null)
        {
            // Awaited here, unlike in the state handler, so TownshipList is filled before the
            // match below.
            await LoadNrcTownshipsAsync(SelectedStateCode.Code, null);
        }

        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
        {
            SelectedTownshipCode = TownshipList.FirstOrDefault(x =>
                string.Equals(x.TownshipCode, parsed.TownshipCode, StringComparison.OrdinalIgnoreCase));
            SelectedNrcType = NrcTypes.FirstOrDefault(x =>
                string.Equals(x.Code, parsed.Type, StringComparison.OrdinalIgnoreCase));
            // This still runs OnNrcNumberChanged's digit filter; a parsed number is already six
            // digits, so it passes unchanged.
            NrcNumber = parsed.Number;
        });
        }
        finally
        {
            _isParsingNrc = false;
        }

        // One rebuild after all pieces are set; if any piece found no match, Staff.Nrc becomes
        // empty.
        AssembleNrc();
    }

    /// <summary>
    /// A radio pair over Staff.Gender. Setting false is ignored, because the other option's true
    /// setter makes the change; both names are raised so the pair stays in step.
    /// </summary>
    public bool IsMale
    {
        get => Staff.Gender == "ကျား";
        set
        {
            if (value)
            {
                Staff.Gender = "ကျား";
                OnPropertyChanged(nameof(IsMale));
                OnPropertyChanged(nameof(IsFemale));
            }
        }
    }

    public bool IsFemale
    {
        get => Staff.Gender == "မ";
        set
        {
            if (value)
            {
                Staff.Gender = "မ";
                OnPropertyChanged(nameof(IsFemale));
                OnPropertyChanged(nameof(IsMale));
            }
        }
    }

    // Helper for Avalonia DatePicker binding which uses DateTimeOffset?
    public DateTimeOffset? DobOffset
    {
        // Converts the DateOnly to midnight; a DateTime of unspecified kind gets the local offset.
        // The setter keeps only .Date and ignores null, so the previous date stays.
        get => new DateTimeOffset(Staff.Dob.ToDateTime(TimeOnly.MinValue));
        set
        {
            if (value.HasValue)
            {
                Staff.Dob = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(DobOffset));
            }
        }
    }

    public DateTimeOffset? JoinDateOffset
    {
        // Same conversion as DobOffset, applied to Staff.JoinDate.
        get => new DateTimeOffset(Staff.JoinDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            if (value.HasValue)
            {
                Staff.JoinDate = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(JoinDateOffset));
            }
        }
    }

    /// <summary>
    /// Validates first, then on success sends the refresh message and closes with true. A failed
    /// response shows the server message or fallback text, and an exception shows its message.
    /// </summary>
    [RelayCommand]
    private async Task CreateStaffAsync()
    {
        if (!ValidateForm())
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.StaffCreate(Staff);

            if (response != null && response.IsSuccess)
            {
                // Any list views registered for this message reload without holding a reference to
                // this form.
                WeakReferenceMessenger.Default.Send(new RefreshStaffMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်း စာရင်းသွင်းခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ချိတ်ဆက်မှု မအောင်မြင်ပါ: {ex.Message}";
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Same flow as CreateStaffAsync, using StaffUpdate and its own fallback text.
    /// </summary>
    [RelayCommand]
    private async Task UpdateStaffAsync()
    {
        if (!ValidateForm())
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.StaffUpdate(Staff);

            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်း ပြင်ဆင်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ချိတ်ဆက်မှု မအောင်မြင်ပါ: {ex.Message}";
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private async Task DeleteStaffAsync()
    {
        // Id 0 or below means no record is loaded, so the delete is rejected before the
        // confirmation dialog.
        if (Staff.Id <= 0)
        {
            ErrorMessage = "ဝန်ထမ်း အမှတ်စဉ် မတွေ့ပါ။";
            return;
        }

        // Declining returns without touching ErrorMessage or IsSaving.
        if (!await _dialogService.ConfirmDeleteAsync("ဝန်ထမ်း"))
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.StaffDelete(Staff.Id);

            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်း ဖျက်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ချိတ်ဆက်မှု မအောင်မြင်ပါ: {ex.Message}";
        }
        finally
        {
            IsSaving = false;
        }
    }
    /// <summary>
    /// Fetches by id and hands the record to InitializeEditDataAsync; failures only set
    /// ErrorMessage.
    /// </summary>
    public async Task LoadStaffDataAsync(int staffId)
    {
        try
        {
            var response = await _apiService.GetStaffById(staffId);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                await InitializeEditDataAsync(response.Data);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်း အချက်အလက် မတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာ ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    public async Task InitializeEditDataAsync(StaffResponseModel staff)
    {
        // Adapt copies into the existing Staff instance, so bindings to Staff stay attached; the
        // wrappers are re-notified because they read from it.
        staff.Adapt(Staff);
        OnPropertyChanged(nameof(DobOffset));
        OnPropertyChanged(nameof(JoinDateOffset));
        OnPropertyChanged(nameof(IsMale));
        OnPropertyChanged(nameof(IsFemale));

        // The lookup lists must exist before the stored NRC can be matched to them.
        await EnsureNrcLookupLoadedAsync();
        await ParseNrcAsync(staff.Nrc);

        // If positions have not arrived yet, LoadPositionsAsync makes this match when it finishes.
        if (Positions.Any())
        {
            SelectedPosition = Positions.FirstOrDefault(p => p.PositionName == Staff.Position);
        }
    }

    /// <summary>
    /// Runs the DataAnnotations checks on every property of Staff. Individual errors are not
    /// collected, so one general message is shown.
    /// </summary>
    private bool ValidateForm()
    {
        var validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(Staff);
        if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(Staff, validationContext, null, validateAllProperties: true))
        {
            ErrorMessage = "လိုအပ်သော အချက်အလက်များကို ပြည့်စုံစွာ ဖြည့်သွင်းပါ။";
            return false;
        }

        return true;
    }

    public async Task GetNextStaffCode()
    {
        try
        {
            // Asks for the next serial with prefix "ST" and writes it to Staff.StaffCode.
            var response = await _apiService.GetNextSerialCode("ST");
            
            if (response != null && response.IsSuccess && response.Data != null)
            {
                Staff.StaffCode = response.Data;
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်း အမှတ် ရယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke(false);
    }

    partial void OnSelectedPositionChanged(PositionResponseModel? value)
    {
        // A cleared selection stores an empty string.
        Staff.Position = value?.PositionName ?? string.Empty;
    }

    /// <summary>
    /// For user changes, this clears the townships and the selection, then loads townships without
    /// waiting, so AssembleNrc empties Staff.Nrc until a township is picked.
    /// </summary>
    partial void OnSelectedStateCodeChanged(NrcStateCodeResponseModel? value)
    {
        if (_isParsingNrc) return;

        TownshipList.Clear();
        SelectedTownshipCode = null;
        
        if (value != null)
        {
            _ = LoadNrcTownshipsAsync(value.Code); // Fetch towns for this state code
        }

        AssembleNrc();
    }

    partial void OnSelectedTownshipCodeChanged(NrcTownshipResponseModel? value)
    {
        if (_isParsingNrc) return;
        AssembleNrc();
    }

    partial void OnSelectedNrcTypeChanged(NrcTypeResponseModel? value)
    {
        if (_isParsingNrc) return;
        AssembleNrc();
    }

    partial void OnNrcNumberChanged(string value)
    {
        // Keeps the first six digits, so "12a34567" becomes "123456" and null becomes "". Writing
        // the value back re-enters this handler with clean input, and that second pass runs
        // AssembleNrc, hence the return.
        string digits = new string((value ?? string.Empty).Where(char.IsDigit).Take(6).ToArray());
        if (digits != value)
        {
            NrcNumber = digits; // Will re-trigger this partial method with the valid 'digits'
            return;
        }

        if (_isParsingNrc) return;
        AssembleNrc();
    }

    /// <summary>
    /// The four captured groups of a parsed NRC, in the order ParseNrcString fills them.
    /// </summary>
    private record NrcParts(string StateCode, string TownshipCode, string Type, string Number);
}
