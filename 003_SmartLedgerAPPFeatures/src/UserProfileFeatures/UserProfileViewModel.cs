/*
 * Backs a user profile screen: it loads the profile for the id held in TokenStore when the screen
 * is navigated to, validates and saves edits, uploads a photo picked from disk, and changes the
 * password, each through ApiService calls exposed as toolkit-generated commands. Successful
 * profile responses flow through ApplyProfile, which copies the fields into the bound properties
 * and into the static TokenStore, then resolves the image and broadcasts a change message. Images
 * are looked for on local disk first through a list of candidate folders, and otherwise downloaded
 * as bytes from the API. ErrorMessage and SuccessMessage carry the outcome of the latest command.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.UserProfileFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace SmartLedgerAPP.Features.UserProfileFeatures;

public partial class UserProfileViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly INavigationService _navigation;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Accepts 7 to 15 characters made only of digits, plus, hyphen and whitespace, with no rule on
    /// digit count or placement; "+1 555-0100" (11 characters) passes, while "555-CALL" fails on
    /// the letters.
    /// </summary>
    private static readonly Regex PhonePattern = new(@"^[0-9+\-\s]{7,15}$", RegexOptions.Compiled);
    private static readonly Regex EmailPattern = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Each [ObservableProperty] field gets a generated public property, such as UserId, that
    /// raises change notifications for the view's bindings.
    /// </summary>
    [ObservableProperty] private long _userId;
    [ObservableProperty] private string _username = string.Empty;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _position = string.Empty;
    [ObservableProperty] private string _email = string.Empty;
    [ObservableProperty] private string _phone = string.Empty;
    [ObservableProperty] private string _address = string.Empty;
    [ObservableProperty] private string _profileImagePath = string.Empty;
    [ObservableProperty] private Bitmap? _profileImageSource;

    /// <summary>
    /// Password inputs read only by UpdatePasswordAsync and cleared after a successful change.
    /// </summary>
    [ObservableProperty] private string _currentPassword = string.Empty;
    [ObservableProperty] private string _newPassword = string.Empty;
    [ObservableProperty] private string _confirmNewPassword = string.Empty;

    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private string _successMessage = string.Empty;
    [ObservableProperty] private bool _isBusy;

    /// <summary>
    /// Lets the view model be created without arguments by pulling the three services from the
    /// application's service provider; GetRequiredService throws if any of them is unregistered.
    /// </summary>
    public UserProfileViewModel()
        : this(
            App.Current.Services.GetRequiredService<ApiService>(),
            App.Current.Services.GetRequiredService<INavigationService>(),
            App.Current.Services.GetRequiredService<IDialogService>())
    {
    }

    public UserProfileViewModel(ApiService apiService, INavigationService navigation, IDialogService dialogService)
    {
        _apiService = apiService;
        _navigation = navigation;
        _dialogService = dialogService;
    }

    /// <summary>
    /// The load task is discarded, so navigation does not wait for the profile request.
    /// </summary>
    public override void OnNavigatedTo()
    {
        _ = LoadProfileAsync();
    }

    [RelayCommand]
    private async Task LoadProfileAsync()
    {
        // Falls back to id 1 when TokenStore holds no positive id, so the request always carries
        // an id.
        UserId = TokenStore.UserId > 0 ? TokenStore.UserId : 1;
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        Result<UserProfileResponseModel> result = await _apiService.GetUserProfile(UserId);
        if (result != null && result.IsSuccess && result.Data != null)
        {
            ApplyProfile(result.Data);
            return;
        }

        // A null result, a failed result or missing Data all end here; the fixed fallback text is
        // used only when the result or its Message is null.
        ErrorMessage = result?.Message ?? "\u1021\u101E\u102F\u1036\u1038\u1015\u103C\u102F\u101E\u1030 \u1021\u1001\u103B\u1000\u103A\u1021\u101C\u1000\u103A \u101B\u101A\u1030\u1001\u103C\u1004\u103A\u1038 \u1019\u1021\u1031\u102C\u1004\u103A\u1019\u103C\u1004\u103A\u1015\u102B\u104B";
    }

    [RelayCommand]
    private async Task SaveProfileAsync()
    {
        // IsBusy is cleared in the finally block, so it also resets on the early validation
        // returns and if the API call throws.
        IsBusy = true;
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        try
        {
            // Blank email and phone skip validation and are sent as they are; only non-blank
            // values must match the patterns.
            if (!string.IsNullOrWhiteSpace(Email) && !EmailPattern.IsMatch(Email))
            {
                ErrorMessage = "\u1021\u102E\u1038\u1019\u1031\u1038\u101C\u103A \u101B\u102D\u102F\u1000\u103A\u1011\u100A\u1037\u103A\u1019\u103E\u102F \u1015\u102F\u1036\u1005\u1036 \u1019\u103E\u102C\u1038\u101A\u103D\u1004\u103A\u1038\u1014\u1031\u1015\u102B\u101E\u100A\u103A\u104B (\u1025\u1015\u1019\u102C - example@domain.com)";
                return;
            }

            if (!string.IsNullOrWhiteSpace(Phone) && !PhonePattern.IsMatch(Phone))
            {
                ErrorMessage = "\u1016\u102F\u1014\u103A\u1038\u1014\u1036\u1015\u102B\u1010\u103A \u101B\u102D\u102F\u1000\u103A\u1011\u100A\u1037\u103A\u1019\u103E\u102F \u1015\u102F\u1036\u1005\u1036 \u1019\u103E\u102C\u1038\u101A\u103D\u1004\u103A\u1038\u1014\u1031\u1015\u102B\u101E\u100A\u103A\u104B (\u1002\u100F\u1014\u103A\u1038\u1019\u103B\u102C\u1038\u101E\u102C \u1011\u100A\u1037\u103A\u1015\u102B)";
                return;
            }

            // Every editable field is sent, including ProfileImagePath as last applied, so
            // unchanged fields are resubmitted rather than omitted.
            UpdateProfileRequestModel request = new()
            {
                UserId = UserId,
                Name = Name,
                Position = Position,
                Email = Email,
                Phone = Phone,
                Address = Address,
                ProfileImagePath = ProfileImagePath
            };

            Result<UserProfileResponseModel> result = await _apiService.UpdateUserProfile(request);
            if (result != null && result.IsSuccess && result.Data != null)
            {
                // The bound fields then reflect what the server returned rather than what was
                // typed.
                ApplyProfile(result.Data);
                SuccessMessage = "\u1021\u1001\u103B\u1000\u103A\u1021\u101C\u1000\u103A\u1019\u103B\u102C\u1038 \u101E\u102D\u1019\u103A\u1038\u1006\u100A\u103A\u1038\u1015\u103C\u102E\u1038\u1015\u102B\u1015\u103C\u102E\u104B";
                return;
            }

            ErrorMessage = result?.Message ?? "\u1021\u1001\u103B\u1000\u103A\u1021\u101C\u1000\u103A \u101E\u102D\u1019\u103A\u1038\u1006\u100A\u103A\u1038\u1001\u103C\u1004\u103A\u1038 \u1019\u1021\u1031\u102C\u1004\u103A\u1019\u103C\u1004\u103A\u1015\u102B\u104B";
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task ChangePhotoAsync()
    {
        // The file picker comes from the main window's StorageProvider, so a classic desktop
        // lifetime with a main window is required; other lifetimes get an error message instead.
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop ||
            desktop.MainWindow is null)
        {
            ErrorMessage = "\u1016\u102D\u102F\u1004\u103A\u101B\u103D\u1031\u1038\u1001\u103B\u101A\u103A\u101B\u1014\u103A window \u1019\u1010\u103D\u1031\u1037\u1015\u102B\u104B";
            return;
        }

        IStorageProvider storageProvider = desktop.MainWindow.StorageProvider;
        IReadOnlyList<IStorageFile> files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Profile \u1015\u102F\u1036 \u101B\u103D\u1031\u1038\u1001\u103B\u101A\u103A\u1015\u102B",
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType("Image Files")
                {
                    Patterns = ["*.png", "*.jpg", "*.jpeg"],
                    MimeTypes = ["image/png", "image/jpeg"]
                }
            ]
        });

        // Cancelling the picker yields an empty list and ends the command without any message.
        if (files.Count == 0)
        {
            return;
        }

        IStorageFile file = files[0];
        // await using keeps the stream open for the whole upload and disposes it once
        // UploadUserProfileImage has completed or thrown.
        await using Stream stream = await file.OpenReadAsync();
        // The content type comes from the local path's extension: "photo.PNG" gives image/png,
        // while .jpg, .jpeg or a file with no local path gives image/jpeg.
        Result<UserProfileResponseModel> result = await _apiService.UploadUserProfileImage(
            UserId,
            stream,
            file.Name,
            file.TryGetLocalPath()?.EndsWith(".png", StringComparison.OrdinalIgnoreCase) == true ? "image/png" : "image/jpeg");

        if (result != null && result.IsSuccess && result.Data != null)
        {
            ApplyProfile(result.Data);
            // Runs after ApplyProfile has already loaded the image from the server's path, then
            // loads again from the picked file's local path.
            LoadBitmap(file.TryGetLocalPath());
            SuccessMessage = "Profile \u1015\u102F\u1036 \u1015\u103C\u1031\u102C\u1004\u103A\u1038\u1015\u103C\u102E\u1038\u1015\u102B\u1015\u103C\u102E\u104B";
            return;
        }

        ErrorMessage = result?.Message ?? "Profile \u1015\u102F\u1036\u1010\u1004\u103A\u1001\u103C\u1004\u103A\u1038 \u1019\u1021\u1031\u102C\u1004\u103A\u1019\u103C\u1004\u103A\u1015\u102B\u104B";
    }

    [RelayCommand]
    private async Task UpdatePasswordAsync()
    {
        IsBusy = true;
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        try
        {
            Result<UserProfileResponseModel> result = await _apiService.UpdateUserPassword(new UpdatePasswordRequestModel
            {
                UserId = UserId,
                CurrentPassword = CurrentPassword,
                NewPassword = NewPassword,
                ConfirmNewPassword = ConfirmNewPassword
            });

            if (result.IsSuccess)
            {
                // Clearing the three password fields on success keeps the entered passwords out of
                // the bound properties.
                CurrentPassword = string.Empty;
                NewPassword = string.Empty;
                ConfirmNewPassword = string.Empty;
                SuccessMessage = "\u1005\u1000\u102C\u1038\u101D\u103E\u1000\u103A \u1015\u103C\u1031\u102C\u1004\u103A\u1038\u1015\u103C\u102E\u1038\u1015\u102B\u1015\u103C\u102E\u104B";
                // The dialog is awaited inside the try block, so IsBusy stays true until the user
                // closes it.
                await _dialogService.ShowDialogAsync("\u1021\u1031\u102C\u1004\u103A\u1019\u103C\u1004\u103A\u1015\u102B\u101E\u100A\u103A", SuccessMessage, EnumDialogType.Success);
            }
            else
            {
                ErrorMessage = result.Message;
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Back()
    {
        _navigation.GoBack();
    }

    /// <summary>
    /// Central sink for every successful profile response: updates the bound properties, mirrors
    /// the profile into TokenStore, reloads the image, then notifies listeners.
    /// </summary>
    private void ApplyProfile(UserProfileResponseModel profile)
    {
        UserId = profile.Id;
        Username = profile.Username;
        Name = profile.Name;
        Position = profile.Position;
        Email = profile.Email;
        Phone = profile.Phone;
        Address = profile.Address;
        ProfileImagePath = profile.ProfileImagePath;

        TokenStore.UserId = profile.Id;
        TokenStore.Username = profile.Username;
        // DisplayName falls back to Username when Name is blank, and TokenStore.Position falls
        // back to "ADMIN" when blank, while the view model's own Position property keeps the blank
        // value.
        TokenStore.DisplayName = string.IsNullOrWhiteSpace(profile.Name) ? profile.Username : profile.Name;
        TokenStore.Position = string.IsNullOrWhiteSpace(profile.Position) ? "ADMIN" : profile.Position;
        TokenStore.ProfileImagePath = profile.ProfileImagePath;

        LoadBitmap(profile.ProfileImagePath);
        // Sent on the default messenger so any recipients registered for UserProfileChangedMessage
        // can react to the new profile.
        WeakReferenceMessenger.Default.Send(new UserProfileChangedMessage());
    }

    /// <summary>
    /// A blank path clears the image; a path found on disk is decoded directly; anything else is
    /// downloaded from the API in the background.
    /// </summary>
    private void LoadBitmap(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            ProfileImageSource = null;
            return;
        }

        string? localPath = ResolveLocalProfileImagePath(path);
        if (string.IsNullOrWhiteSpace(localPath))
        {
            // The current image stays in place until the download posts a new one.
            _ = LoadBitmapFromApiAsync(path);
            return;
        }

        // A file that exists but fails to decode is ignored, leaving the previous
        // ProfileImageSource in place.
        try
        {
            ProfileImageSource = new Bitmap(localPath);
        }
        catch
        {
        }
    }

    private async Task LoadBitmapFromApiAsync(string profileImagePath)
    {
        try
        {
            byte[]? bytes = await _apiService.GetUserProfileImageBytes(profileImagePath);
            if (bytes is null || bytes.Length == 0)
            {
                return;
            }

            using MemoryStream stream = new(bytes);
            Bitmap bitmap = new(stream);
            // The assignment is posted to the UI thread, so the bound property changes there
            // whatever thread the await resumed on; empty or failed downloads leave the image
            // unchanged.
            Dispatcher.UIThread.Post(() => ProfileImageSource = bitmap);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the path itself if it exists, null for an absolute path that does not exist, and
    /// otherwise the first existing candidate built from the relative path.
    /// </summary>
    private static string? ResolveLocalProfileImagePath(string path)
    {
        if (File.Exists(path))
        {
            return path;
        }

        if (Path.IsPathRooted(path))
        {
            return null;
        }

        // Forward slashes from the server are converted to the platform separator, so
        // "uploads/a.png" becomes "uploads\a.png" on Windows before being combined.
        string relativePath = path.Replace('/', Path.DirectorySeparatorChar);
        foreach (string candidate in GetProfileImagePathCandidates(relativePath))
        {
            if (File.Exists(candidate))
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>
    /// Yields candidates lazily, so the caller stops probing at the first existing file: the base
    /// directory, the current directory, then for each of up to 8 levels starting at the base
    /// directory the path directly, under App_Data/UserProfileImages, under an API project's
    /// App_Data/UserProfileImages, and under Uploads, for at most 2 + 8 × 4 = 34 candidates.
    /// </summary>
    private static IEnumerable<string> GetProfileImagePathCandidates(string relativePath)
    {
        yield return Path.Combine(AppContext.BaseDirectory, relativePath);
        yield return Path.Combine(Directory.GetCurrentDirectory(), relativePath);

        DirectoryInfo? directory = new(AppContext.BaseDirectory);
        // For a base directory ".../Proj/bin/Debug", i = 0 is Debug, i = 1 is bin and i = 2 is
        // Proj; the loop ends early when Parent becomes null at the filesystem root.
        for (int i = 0; directory is not null && i < 8; i++)
        {
            yield return Path.Combine(directory.FullName, relativePath);
            yield return Path.Combine(directory.FullName, "App_Data", "UserProfileImages", relativePath);
            yield return Path.Combine(directory.FullName, "SmartLedgerAPI", "App_Data", "UserProfileImages", relativePath);
            yield return Path.Combine(directory.FullName, "Uploads", relativePath);
            directory = directory.Parent;
        }
    }
}
