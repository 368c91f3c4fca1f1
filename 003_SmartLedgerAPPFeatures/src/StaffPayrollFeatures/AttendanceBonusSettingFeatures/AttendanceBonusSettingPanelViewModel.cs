/*
 * Drives a panel that lists attendance bonus rules fetched from ApiService and exposes loading,
 * empty and error state for the view to bind to. LoadAsync fills Rules; it runs when the panel is
 * built, when a RefreshAttendanceBonusSettingsMessage arrives, and after a successful delete. The
 * add and edit commands open modal dialogs over the desktop main window with a shared form view
 * model. Nothing in this panel reloads after those dialogs close, so the list changes only through
 * the refresh message.
 */
using Admin.App.Apis;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures
{
    // Message that asks the rule panel to reload its rules
    public record RefreshAttendanceBonusSettingsMessage;

    public partial class AttendanceBonusSettingPanelViewModel : ViewModelBase, IRecipient<RefreshAttendanceBonusSettingsMessage>
    {
        /// <summary>
        /// Both services are resolved from the application's service container in the constructor
        /// rather than injected.
        /// </summary>
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private bool _isEmpty;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Holds a fallback text until the first load replaces it through ListStateMessages.For.
        /// </summary>
        [ObservableProperty]
        private string _emptyMessage = "မှတ်တမ်း မရှိသေးပါ။";

        public ObservableCollection<AttendanceBonusSettingResponseModel> Rules { get; } = new();

        public AttendanceBonusSettingPanelViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

            // The default messenger keeps only a weak reference, so registration alone does not
            // keep this view model alive.
            WeakReferenceMessenger.Default.Register(this);
            // The load is started without awaiting, so construction finishes before any data
            // arrives.
            LoadAsync();
        }

        public void Receive(RefreshAttendanceBonusSettingsMessage message)
        {
            LoadAsync();
        }

        private async Task LoadAsync()
        {
            try
            {
                IsLoading = true;
                ErrorMessage = string.Empty;

                var result = await _apiService.AttendanceBonusSettingList();
                // Clearing after the await keeps the old rows visible while the request is in
                // flight; on failure the list ends up empty.
                Rules.Clear();

                if (result is not null && result.IsSuccess && result.Data is not null)
                {
                    foreach (var item in result.Data)
                    {
                        Rules.Add(item);
                    }
                }
                else
                {
                    // A null result or a failed result without a message falls back to a fixed
                    // text.
                    ErrorMessage = result?.Message ?? "စာရင်း ရယူ၍မရပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
            finally
            {
                IsLoading = false;
                // The empty text depends on whether an error was recorded, so it distinguishes a
                // failed load from a genuinely empty rule list.
                EmptyMessage = ListStateMessages.For(
                    loadFailed: !string.IsNullOrEmpty(ErrorMessage),
                    appliedSearch: null);
                IsEmpty = Rules.Count == 0;
            }
        }

        [RelayCommand]
        private async Task OpenAddDialogAsync()
        {
            var dialog = new AttendanceBonusSettingCreateView();
            var dialogViewModel = new AttendanceBonusSettingFormViewModel();
            dialog.DataContext = dialogViewModel;

            // The dialog is shown only under a classic desktop lifetime; in any other lifetime the
            // command returns without showing anything.
            if (Avalonia.Application.Current?.ApplicationLifetime
                is IClassicDesktopStyleApplicationLifetime desktop)
            {
                await dialog.ShowDialog(desktop.MainWindow!);
            }
        }

        [RelayCommand]
        private async Task OpenEditDialogAsync(AttendanceBonusSettingResponseModel? clickedRule)
        {
            if (clickedRule == null) return;

            var dialog = new AttendanceBonusSettingEditView();
            var dialogViewModel = new AttendanceBonusSettingFormViewModel();

            // Loading the rule before setting DataContext means the view binds to an already
            // filled form.
            await dialogViewModel.LoadSettingDataAsync(clickedRule.Id);

            dialog.DataContext = dialogViewModel;

            if (Avalonia.Application.Current?.ApplicationLifetime
                is IClassicDesktopStyleApplicationLifetime desktop)
            {
                await dialog.ShowDialog(desktop.MainWindow!);
            }
        }

        [RelayCommand]
        private async Task DeleteAsync(AttendanceBonusSettingResponseModel? rule)
        {
            if (rule is null) return;

            if (!await _dialogService.ConfirmDeleteAsync("စည်းမျဉ်း"))
                return;

            try
            {
                var response = await _apiService.AttendanceBonusSettingDelete(rule.Id);
                if (response is not null && response.IsSuccess)
                {
                    await LoadAsync();
                }
                else
                {
                    // A failed delete sets ErrorMessage but leaves IsEmpty and EmptyMessage as
                    // they were, since LoadAsync does not run.
                    ErrorMessage = response?.Message ?? "ဖျက်၍မရပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
            }
        }
    }
}
