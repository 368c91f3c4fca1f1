/*
 * Feeds a paged category grid from the API and opens the create and edit dialogs.
 * ServerReloadAsync is handed to the grid as its loader: it copies the grid's page settings into
 * one reused request and maps a successful response to a PagedResult. A RefreshCategoriesMessage
 * on the weak messenger, or a RefreshAsync call, makes the grid reload.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.CategoryFeatures;

// Message that asks the category list to reload its data
public record RefreshCategoriesMessage;

public partial class CategoryListViewModel : ViewModelBase, IRecipient<RefreshCategoriesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<CategoryResponseModel> DataGrid { get; }

    private CategoryListRequestModel CategoryRequest { get; set; } = new CategoryListRequestModel();

    public CategoryListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Weak registration means the messenger does not keep this view model alive; any
        // RefreshCategoriesMessage sent on the default instance triggers a reload.
        WeakReferenceMessenger.Default.Register<RefreshCategoriesMessage>(this);

        DataGrid = new DataListViewModel<CategoryResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshCategoriesMessage message)
    {
        // The reload task is discarded, so this returns at once and the reload's outcome is not
        // observed here.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<CategoryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            CategoryRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.CategoryListPaginated(CategoryRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<CategoryResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Reached on a null or unsuccessful response, on null Data, or after any caught exception;
        // the grid then gets a default PagedResult.
        return new PagedResult<CategoryResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new CategoryCreateView();

        var dialogViewModel = new CategoryFormViewModel();
        // The next code is fetched before DataContext is set, so the window binds to an already
        // filled form.
        await dialogViewModel.GetNextCategoryCode();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Shown modally only under the classic desktop lifetime; the command completes when
            // the dialog closes.
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(CategoryResponseModel? clickedCategory)
    {
        if (clickedCategory is null) return;

        var dialog = new CategoryEditView();

        var dialogViewModel = new CategoryFormViewModel();
        await dialogViewModel.LoadCategoryDataAsync(clickedCategory.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
