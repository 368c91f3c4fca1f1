using Admin.App.Apis;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.InventoryFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.Shell;

namespace Desktop.Tests;

/// <summary>
/// The inventory page (RM issue, production, RM adjustment, RM and product stock balance) and the purchasing and
/// sales page (purchase orders with their goods receipt, sale invoices) against the real API: each job through its
/// dialog's own buttons, as the tab's list opens the dialog, then the stock it moves read back from the stock
/// balance tabs. Master rows are arranged in the API's database, each test its own, so stock starts at what it
/// arranges.
/// </summary>
public partial class StockScreenTests
{
    private static Task? _signedIn;

    /// <summary>One sign-in for the class (sign-in is rate limited).</summary>
    private static Task SignedIn => _signedIn ??= ApiServer.SignInAsync();

    private record Masters(string Tag, int CategoryId, int RawMaterialId, string RawMaterialName, int SupplierId,
        string SupplierName, int StaffId, int ProductId, string ProductName, int VillageId, int AgentId);

    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    private static ApiService Api => App.Current.Services.GetRequiredService<ApiService>();

    /// <summary>
    /// A raw category, raw material, supplier, staff, product, village and agent; raw stock comes in through an order
    /// and its receipt, product stock as a balance row.
    /// </summary>
    private static async Task<Masters> Arrange(decimal rmStock = 0, decimal productStock = 0)
    {
        await SignedIn;
        var tag = Guid.NewGuid().ToString("N")[..8];
        var now = DateTime.Now;
        await using var db = ApiServer.NewDbContext();
        var category = new Category { CateCode = "C" + tag, Name = "Preform " + tag, Type = "RAW", CreatedDate = now };
        var rmUnit = new ProductUnit { UnitCode = "U" + tag, UnitName = "Piece " + tag, Symbol = "pc", Type = "RAW", CreatedDate = now };
        var productUnit = new ProductUnit { UnitCode = "B" + tag, UnitName = "Bottle " + tag, Symbol = "b", Type = "PRODUCT", CreatedDate = now };
        var supplier = new Supplier { SupplierCode = "S" + tag, Name = "Supplier " + tag, IsActive = true, CreatedDate = now };
        var staff = new Staff { StaffCode = "ST" + tag, Name = "Staff " + tag, Gender = "Male", Nrc = "12/ABC(N)123456", Position = "Clerk", Address = "-", Phone = "09", Dob = new DateOnly(1990, 1, 1), JoinDate = Today, CreatedDate = now };
        var village = new TownshipList { VillageCode = "V" + tag, Name = "Village " + tag, TownshipName = "Town " + tag, CreatedDate = now };
        db.AddRange(category, rmUnit, productUnit, supplier, staff, village);
        await db.SaveChangesAsync();
        var rm = new RawMaterial { RmCode = "R" + tag, Name = "Raw " + tag, CategoryId = category.Id, UnitId = rmUnit.Id, MinStockLevel = 1, CreatedDate = now };
        var product = new PurifiedWaterProduct { ProductCode = "P" + tag, ProductName = "Water " + tag, UnitId = productUnit.Id, ActiveFg = true, CreatedDate = now };
        var agent = new AgentSetup { AgentCode = "A" + tag, AgentName = "Agent " + tag, VillageId = village.Id, CreatedDate = now };
        db.AddRange(rm, product, agent);
        await db.SaveChangesAsync();
        if (productStock > 0) db.Add(new ProductStockBalance { ProductId = product.Id, CurrentBalance = productStock, TotalProduced = productStock, CreatedDate = now });
        await db.SaveChangesAsync();
        var masters = new Masters(tag, category.Id, rm.Id, rm.Name, supplier.Id, supplier.Name, staff.Id, product.Id,
            product.ProductName, village.Id, agent.Id);
        if (rmStock > 0) await ReceiveAsync(masters, rmStock);
        return masters;
    }

    /// <summary>Orders and fully receives qty of the raw material through the API (arranging stock and a receipt).</summary>
    private static async Task ReceiveAsync(Masters m, decimal qty)
    {
        var order = await Api.RmPurchaseCreate(new RmPurchaseRequestModel
        {
            SupplierId = m.SupplierId, PurchaseDate = Today, RequestedBy = m.StaffId,
            Items = { new RmPurchaseItemRequestModel { RawMaterialId = m.RawMaterialId, RequestedQty = qty, OrderedQty = qty, UnitPrice = 5 } }
        });
        Assert.True(order.IsSuccess, order.Message);
        var page = await Api.RmPurchaseListPaginated(new RmPurchaseListRequestModel { PageSetting = new() { SearchValue = m.SupplierName } });
        var receipt = await Api.RmPurchaseReceiptCreate(new RmPurchaseReceiptRequestModel
        {
            RmPurchaseId = Assert.Single(page.Data!.DataList).Id, ReceivedQty = qty, ReceiptDate = Today
        });
        Assert.True(receipt.IsSuccess, receipt.Message);
    }

    /// <summary>Shows the page (InventoryView / SalesView) in a window, selects a tab and returns its list view model.</summary>
    private static T OpenTab<T>(UserControl page, IList<SubTabItem> tabs, Action<SubTabItem> select, int index)
    {
        new Window { Width = 1400, Height = 900, Content = page }.Show();
        select(tabs[index]);
        Dispatcher.UIThread.RunJobs();
        var list = Assert.IsType<T>(tabs[index].Content);
        Assert.NotEmpty(page.GetVisualDescendants().OfType<DataListView>());
        return list;
    }

    /// <summary>The inventory page with its tab <paramref name="index"/> selected; returns the tab's list view model.</summary>
    private static T InventoryTab<T>(int index)
    {
        var page = new InventoryViewModel();
        return OpenTab<T>(new InventoryView { DataContext = page }, page.SubTabs, tab => page.SelectedSubTab = tab, index);
    }

    /// <summary>The raw material's row in the inventory page's RM stock balance tab.</summary>
    private static Task<RmStockBalanceResponseModel> RmBalance(Masters m) =>
        Find(InventoryTab<RmStockBalanceListViewModel>(3).DataGrid, m.RawMaterialName, r => r.RawMaterialId == m.RawMaterialId);

    /// <summary>The product's row in the inventory page's product stock balance tab.</summary>
    private static Task<ProductStockBalanceResponseModel> ProductBalance(Masters m) =>
        Find(InventoryTab<ProductStockBalanceListViewModel>(4).DataGrid, m.ProductName, r => r.ProductId == m.ProductId);

    /// <summary>Shows a dialog as its list does once its view model is loaded; the test then fills it as a user would.</summary>
    private static TWindow Show<TWindow>(TWindow dialog) where TWindow : Window
    {
        dialog.Show();
        Dispatcher.UIThread.RunJobs();
        return dialog;
    }

    /// <summary>Shows the form, presses the button bound to <paramref name="command"/> and expects the form to close.</summary>
    private static async Task Submit(Window form, ICommand command)
    {
        await Press(form, command);
        Assert.False(form.IsVisible, "the form stays open: " + ErrorOf(form));
    }

    /// <summary>Presses the form's delete button, confirms the app's dialog and expects the form to close.</summary>
    private static async Task Delete(Window form, ICommand command)
    {
        AppSession.AnswerNextDialog(confirm: true);
        await Submit(form, command);
    }

    /// <summary>Shows the form and runs the command of its button that is bound to <paramref name="command"/>.</summary>
    private static async Task Press(Window form, ICommand command)
    {
        if (!form.IsVisible) form.Show();
        Dispatcher.UIThread.RunJobs();
        var button = form.GetVisualDescendants().OfType<Button>().Single(b => ReferenceEquals(b.Command, command));
        Assert.True(command.CanExecute(button.CommandParameter), "button disabled: " + ErrorOf(form));
        if (command is IAsyncRelayCommand async) await async.ExecuteAsync(button.CommandParameter);
        else command.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }
}
