/*
 * Signs a newly added user into the main window, opens My profile from the header and checks that
 * saving details updates the header's name. It then uploads a picture through the API, as the file
 * picker cannot run headless, and reloads. Two bad password attempts are checked before a
 * confirmed change. Last, it goes back to the shell and signs in with the new password.
 */
using Admin.App.Apis;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.Features.UserProfileFeatures;
using static Desktop.Tests.AppSession;

namespace Desktop.Tests;

/// <summary>My profile, opened from the header, against the API on 127.0.0.1.</summary>
public class UserProfileTests
{
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task My_profile_opens_from_the_header_saves_details_picture_and_password_and_goes_back()
    {
        var (username, password) = await ApiServer.AddUserAsync("Profile User");
        ShowMainWindow();
        await SignInAsync(username, password);
        var shell = Shell;
        var header = shell.Header;
        Assert.Equal("Profile User", header.DisplayName);

        header.OpenProfileCommand.Execute(null);
        var profile = Assert.IsType<UserProfileViewModel>(Navigation.CurrentView);
        // The profile loads asynchronously, so the test waits for the username to arrive before
        // editing.
        await WaitUntil(() => profile.Username == username);

        profile.Name = "Renamed User";
        profile.Phone = "09 555 0100";
        await profile.SaveProfileCommand.ExecuteAsync(null);
        Assert.Equal(string.Empty, profile.ErrorMessage);
        Assert.Equal("Renamed User", header.DisplayName);

        // The picture as ChangePhoto sends the picked file (the file picker itself needs a desktop window).
        var apiService = App.Current.Services.GetRequiredService<ApiService>();
        // An empty 8 × 8 bitmap encoded as PNG in memory is enough for the upload.
        using (var png = new MemoryStream(SKImage.FromBitmap(new SKBitmap(8, 8)).Encode(SKEncodedImageFormat.Png, 100).ToArray()))
        {
            var upload = await apiService.UploadUserProfileImage(profile.UserId, png, "me.png", "image/png");
            Assert.True(upload.IsSuccess, upload.Message);
        }
        // Reloading lets both the profile and the header pick up the uploaded image.
        await profile.LoadProfileCommand.ExecuteAsync(null);
        await WaitUntil(() => profile.ProfileImageSource != null && header.ProfileImage != null);

        profile.CurrentPassword = "wrong";
        profile.NewPassword = profile.ConfirmNewPassword = "new-pass-1";
        await profile.UpdatePasswordCommand.ExecuteAsync(null);
        Assert.Equal("Current password is incorrect.", profile.ErrorMessage);

        profile.CurrentPassword = password;
        // The current password is now right, so only the mismatch between new and confirm is left
        // to report.
        profile.ConfirmNewPassword = "new-pass-2";
        await profile.UpdatePasswordCommand.ExecuteAsync(null);
        Assert.Equal("New password and confirm password do not match.", profile.ErrorMessage);

        profile.ConfirmNewPassword = "new-pass-1";
        // The successful change raises a confirmation dialog, answered ahead of time.
        AnswerNextDialog(confirm: true);
        await profile.UpdatePasswordCommand.ExecuteAsync(null);
        Assert.Equal(string.Empty, profile.ErrorMessage);

        profile.BackCommand.Execute(null);
        Assert.Same(shell, Navigation.CurrentView);

        // Clearing the token drops the session so the next sign-in must use the new password; the
        // final clear leaves no session behind.
        TokenStore.Clear();
        await SignInAsync(username, "new-pass-1");
        Assert.IsType<LoggedInShellViewModel>(Navigation.CurrentView);
        TokenStore.Clear();
    }
}
