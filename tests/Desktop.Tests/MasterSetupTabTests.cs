/*
 * Drives each of the ten master-setup tabs end to end in a headless Avalonia app against the
 * running API. Each tab test opens its list through OpenTab, which awaits the one shared sign-in
 * and returns the tab's DataGrid. It then submits a create form, finds the new row by a unique
 * search term, and loads that row by Id into a fresh edit form to change one field. A third fresh
 * edit form deletes the row, and the test checks that the search no longer matches it. Lookup data
 * that a form needs, such as categories, units and products, is created through ApiService first.
 * The class-level window handlers let Delete find the app's confirmation dialog.
 */
using Admin.App.Apis;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.MasterSetupFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.CategoryFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.PricingTermFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.TownshipListFeatures;

namespace Desktop.Tests;

/// <summary>
/// The ten tabs of the master-setup page against the real API: each adds a row through its create form (the
/// form's own save button), finds it by search in the tab's list, edits it through the edit form and deletes it
/// there (confirming the app's dialog).
/// </summary>
public class MasterSetupTabTests
{
    /// <summary>
    /// Holds the first sign-in task. Every later SignedIn call awaits that same Task, so sign-in
    /// runs once for this class however many tests call it.
    /// </summary>
    private static Task? _signedIn;

    /// <summary>One sign-in for the class.</summary>
    private static Task SignedIn => _signedIn ??= ApiServer.SignInAsync();

    /// <summary>
    /// Resolves ApiService from the app's service container on each access. Tests use it for setup
    /// calls that skip the UI.
    /// </summary>
    private static ApiService Api => App.Current.Services.GetRequiredService<ApiService>();

    /// <summary>
    /// Appends the first 8 characters of a GUID in "N" format (32 hex digits, no hyphens), for
    /// example "Category 3f2a9c1b". The result is used as the search term, so Find and Gone match
    /// only this test's row.
    /// </summary>
    private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    [AvaloniaFact]
    public async Task Category_tab()
    {
        // Index 0 selects the category tab. The lambda picks the list view model's DataGrid, which
        // Find and Gone search.
        var grid = await OpenTab<CategoryListViewModel, CategoryResponseModel>(0, vm => vm.DataGrid);
        var name = Unique("Category");
        var form = new CategoryFormViewModel();
        // Fetches the form's next code before the name is set and the form is submitted. The saved
        // row is later expected to carry a code starting with "CAT".
        await form.GetNextCategoryCode();
        form.Category.Name = name;
        await Submit(new CategoryCreateView { DataContext = form });

        // The row returned here supplies the Id for both the edit form and the delete form.
        var row = await Find(grid, name, r => r.Name == name);
        Assert.StartsWith("CAT", row.CateCode);
        // A new view model is loaded from the server by Id instead of reusing the create form, so
        // the edit works from stored data.
        var edit = new CategoryFormViewModel();
        await edit.LoadCategoryDataAsync(row.Id);
        edit.Category.Name = name + " v2";
        await Submit(new CategoryEditView { DataContext = edit });
        // The search term stays the original name: "name v2" contains it, so the same search still
        // finds the renamed row.
        await Find(grid, name, r => r.Name == name + " v2");

        // Loaded after the edit, so this form holds the renamed row it deletes.
        var doomed = new CategoryFormViewModel();
        await doomed.LoadCategoryDataAsync(row.Id);
        await Delete(new CategoryEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Product_unit_tab()
    {
        var grid = await OpenTab<ProductUnitListViewModel, ProductUnitResponseModel>(1, vm => vm.DataGrid);
        var name = Unique("Unit");
        var form = new ProductUnitFormViewModel();
        form.Unit.UnitName = name;
        // The symbol starts as "btl" and becomes "bt2" in the edit; the later predicate requires
        // both the name and the new symbol.
        form.Unit.Symbol = "btl";
        await Submit(new ProductUnitCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.UnitName == name);
        // The form never sets a code, yet the saved row must have a UnitCode starting with "PU".
        Assert.StartsWith("PU", row.UnitCode);
        var edit = new ProductUnitFormViewModel();
        await edit.LoadUnitDataAsync(row.Id);
        edit.Unit.Symbol = "bt2";
        await Submit(new ProductUnitEditView { DataContext = edit });
        await Find(grid, name, r => r.UnitName == name && r.Symbol == "bt2");

        var doomed = new ProductUnitFormViewModel();
        await doomed.LoadUnitDataAsync(row.Id);
        await Delete(new ProductUnitEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Raw_material_tab()
    {
        var grid = await OpenTab<RawMaterialListViewModel, Domain.Features.MasterSetupFeatures.RawMaterialFeatures.RawMaterialResponseModel>(2, vm => vm.DataGrid);
        // A raw material needs a category of type RAW. One is created through the API so the
        // form's category list can offer it.
        var category = await AddCategory(EnumCategoryType.RAW);
        var name = Unique("Raw");
        var form = new RawMaterialFormViewModel();
        await form.GetNextCategoryCode();
        // Waits until the form's category list contains the new category. Selecting it earlier
        // would make Single below throw.
        await Until(() => form.CateList.Any(c => c.Name == category), "raw categories");
        // Single throws if the name is missing or appears twice; the unique name leaves exactly
        // one match.
        form.SelectedCategory = form.CateList.Single(c => c.Name == category);
        form.RawMaterial.Name = name;
        // Minimum stock 12 is checked as MinStockLevel on the saved row. The edit raises it to 20
        // and rechecks that the category link is kept.
        form.MinStockLevelInput = 12;
        await Submit(new RawMaterialCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.Name == name && r.CategoryName == category && r.MinStockLevel == 12);
        var edit = new RawMaterialFormViewModel();
        await edit.LoadRawMaterialDataAsync(row.Id);
        edit.MinStockLevelInput = 20;
        await Submit(new RawMaterialEditView { DataContext = edit });
        await Find(grid, name, r => r.Name == name && r.MinStockLevel == 20 && r.CategoryName == category);

        var doomed = new RawMaterialFormViewModel();
        await doomed.LoadRawMaterialDataAsync(row.Id);
        await Delete(new RawMaterialEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Purified_water_product_tab()
    {
        var grid = await OpenTab<PurifiedWaterProductListViewModel, PurifiedWaterProductResponseModel>(3, vm => vm.DataGrid);
        var name = Unique("Water");
        var form = new PurifiedWaterProductFormViewModel();
        // No code-fetch call is made here. The test only waits for ProductCode to start with "WP"
        // before saving.
        await Until(() => form.ProductCode.StartsWith("WP"), "next product code");
        form.Product.ProductName = name;
        await Submit(new PurifiedWaterProductCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.ProductName == name);
        var edit = new PurifiedWaterProductFormViewModel();
        await edit.LoadProductDataAsync(row.Id);
        edit.Product.Remark = "1 L";
        await Submit(new PurifiedWaterProductEditView { DataContext = edit });
        // The product code must be the same as before the edit; only the remark changes.
        await Find(grid, name, r => r.ProductName == name && r.Remark == "1 L" && r.ProductCode == row.ProductCode);

        var doomed = new PurifiedWaterProductFormViewModel();
        await doomed.LoadProductDataAsync(row.Id);
        await Delete(new PurifiedWaterProductEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Village_tab()
    {
        var grid = await OpenTab<TownshipListListViewModel, Domain.Features.MasterSetupFeatures.TownshipListFeatures.TownshipListResponseModel>(4, vm => vm.DataGrid);
        var name = Unique("Village");
        var form = new TownshipListFormViewModel();
        // Fetches the next village code before the form is filled. The fee goes from 1500 at
        // create to 2000 at edit, and each value is checked on the row.
        await form.GetNextVillageCodeAsync();
        form.TownshipList.Name = name;
        form.TownshipList.TownshipName = "Mawlamyine";
        form.TownshipList.DeliveryFee = 1500;
        await Submit(new TownshipListCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.Name == name && r.DeliveryFee == 1500);
        var edit = new TownshipListFormViewModel();
        await edit.LoadTownshipListDataAsync(row.Id);
        edit.TownshipList.DeliveryFee = 2000;
        await Submit(new TownshipListEditView { DataContext = edit });
        await Find(grid, name, r => r.Name == name && r.DeliveryFee == 2000);

        var doomed = new TownshipListFormViewModel();
        await doomed.LoadTownshipListDataAsync(row.Id);
        await Delete(new TownshipListEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Pricing_term_tab()
    {
        var grid = await OpenTab<PricingTermListViewModel, Domain.Features.MasterSetupFeatures.PricingTermFeatures.PricingTermResponseModel>(5, vm => vm.DataGrid);
        var unitName = Unique("Unit");
        // A pricing term needs a product and a unit, so both are created directly through the API.
        // UnitCode "PU" and ProductCode "WP" are passed as given, and the unit type is the name of
        // the PRODUCT enum value.
        Assert.True((await Api.ProductUnitCreate(new ProductUnitRequestModel { UnitCode = "PU", UnitName = unitName, Symbol = "btl", Type = nameof(EnumUnitType.PRODUCT) })).IsSuccess);
        var productName = Unique("Water");
        Assert.True((await Api.PurifiedWaterProductCreate(new PurifiedWaterProductRequestModel { ProductCode = "WP", ProductName = productName })).IsSuccess);
        var form = new PricingTermFormViewModel();
        // Both lookup lists must contain the new entries before the Single picks below can
        // succeed.
        await Until(() => form.ProductList.Any(p => p.ProductName == productName) && form.UnitList.Any(u => u.UnitName == unitName), "product and unit lookups");
        form.SelectedProduct = form.ProductList.Single(p => p.ProductName == productName);
        form.SelectedUnit = form.UnitList.Single(u => u.UnitName == unitName);
        // Retail 500 and wholesale 450. The edit changes only retail to 600, and the final check
        // confirms wholesale is still 450.
        form.RetailPriceInput = 500;
        form.WholesalePriceInput = 450;
        await Submit(new PricingTermCreateView { DataContext = form });

        // Pricing term rows are searched by product name, since the term has no name of its own.
        var row = await Find(grid, productName, r => r.ProductName == productName && r.UnitName == unitName && r.RetailPrice == 500);
        var edit = new PricingTermFormViewModel();
        await edit.LoadPricingTermDataAsync(row.Id);
        edit.RetailPriceInput = 600;
        await Submit(new PricingTermEditView { DataContext = edit });
        await Find(grid, productName, r => r.RetailPrice == 600 && r.WholesalePrice == 450);

        var doomed = new PricingTermFormViewModel();
        await doomed.LoadPricingTermDataAsync(row.Id);
        await Delete(new PricingTermEditView { DataContext = doomed });
        await Gone(grid, productName);
    }

    [AvaloniaFact]
    public async Task Exchange_rate_tab()
    {
        var grid = await OpenTab<ExchangeRateListViewModel, Domain.Features.MasterSetupFeatures.ExchangeRateFeatures.ExchangeRateResponseModel>(6, vm => vm.DataGrid);
        var remark = Unique("Rate");
        // An exchange rate has no name, so the unique remark is the search term. The row is
        // expected to show CurrencyFrom "USD", which this test never sets.
        var form = new ExchangeRateFormViewModel { RateInput = 3500 };
        form.ExchangeRate.Remark = remark;
        await Submit(new ExchangeRateCreateView { DataContext = form });

        var row = await Find(grid, remark, r => r.Remark == remark && r.Rate == 3500 && r.CurrencyFrom == "USD");
        var edit = new ExchangeRateFormViewModel();
        await edit.LoadExchangeRateDataAsync(row.Id);
        // The edit sets Rate on the model directly, where the create form used RateInput.
        edit.ExchangeRate.Rate = 3600;
        await Submit(new ExchangeRateEditView { DataContext = edit });
        await Find(grid, remark, r => r.Remark == remark && r.Rate == 3600);

        var doomed = new ExchangeRateFormViewModel();
        await doomed.LoadExchangeRateDataAsync(row.Id);
        await Delete(new ExchangeRateEditView { DataContext = doomed });
        await Gone(grid, remark);
    }

    [AvaloniaFact]
    public async Task Position_tab()
    {
        // Index 7 is the position tab.
        var grid = await OpenTab<PositionMasterViewModel, Domain.Features.MasterSetupFeatures.PositionFeatures.PositionResponseModel>(7, vm => vm.DataGrid);
        var name = Unique("Position");
        var form = new PositionFormViewModel();
        form.Position.PositionName = name;
        await Submit(new PositionCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.PositionName == name);
        var edit = new PositionFormViewModel();
        await edit.LoadPositionDataAsync(row.Id);
        edit.Position.PositionName = name + " v2";
        await Submit(new PositionEditView { DataContext = edit });
        await Find(grid, name, r => r.PositionName == name + " v2");

        var doomed = new PositionFormViewModel();
        await doomed.LoadPositionDataAsync(row.Id);
        await Delete(new PositionEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Supplier_tab()
    {
        var grid = await OpenTab<SupplierListViewModel, Domain.Features.MasterSetupFeatures.SupplierFeatures.SupplierResponseModel>(8, vm => vm.DataGrid);
        // Supply categories are the categories of the supplier type.
        var category = await AddCategory(EnumCategoryType.Supplier);
        // Index 8 is the supplier tab; its category must exist before the form loads its list.
        var name = Unique("Supplier");
        var form = new SupplierFormViewModel();
        await form.InitializeForCreateAsync();
        await Until(() => form.CateList.Any(c => c.Name == category), "supplier categories");
        // Selecting a category and running AddCategoryCommand attaches it to the supplier. The
        // saved row must hold exactly one supply category with that name, because Single throws
        // otherwise.
        form.SelectedCategoryToAdd = form.CateList.Single(c => c.Name == category);
        form.AddCategoryCommand.Execute(null);
        form.Supplier.Name = name;
        form.SelectedCurrency = "MMK";
        await Submit(new SupplierCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.Name == name && r.SupplyCategories.Single().Name == category);
        var edit = new SupplierFormViewModel();
        await edit.LoadSupplierDataAsync(row.Id);
        edit.Supplier.Phone = "09-123456";
        await Submit(new SupplierEditView { DataContext = edit });
        // After the phone edit the supplier must still have exactly one category.
        await Find(grid, name, r => r.Phone == "09-123456" && r.SupplyCategories.Count == 1);

        var doomed = new SupplierFormViewModel();
        await doomed.LoadSupplierDataAsync(row.Id);
        await Delete(new SupplierEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Agent_tab()
    {
        var grid = await OpenTab<AgentSetupListViewModel, Domain.Features.MasterSetupFeatures.AgentSetupFeatures.AgentSetupResponseModel>(9, vm => vm.DataGrid);
        var name = Unique("Agent");
        var form = new AgentSetupFormViewModel();
        // The create form is initialised for create. The edit form below calls InitializeAsync
        // before loading, and the delete form only loads by Id.
        await form.InitializeForCreateAsync();
        form.Agent.AgentName = name;
        await Submit(new AgentSetupCreateView { DataContext = form });

        var row = await Find(grid, name, r => r.AgentName == name);
        var edit = new AgentSetupFormViewModel();
        await edit.InitializeAsync();
        await edit.LoadAgentDataAsync(row.Id);
        edit.Agent.Phone = "09-654321";
        await Submit(new AgentSetupEditView { DataContext = edit });
        await Find(grid, name, r => r.Phone == "09-654321");

        var doomed = new AgentSetupFormViewModel();
        await doomed.LoadAgentDataAsync(row.Id);
        await Delete(new AgentSetupEditView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task An_empty_position_name_is_refused_by_the_form_with_its_message()
    {
        // Sign-in is awaited even though no tab is opened here.
        await SignedIn;
        var form = new PositionFormViewModel();
        var view = new PositionCreateView { DataContext = form };
        // Showing the window builds its visual tree, which the TextBlock search below needs.
        view.Show();

        // Presses the create view's primary button with the position name left empty.
        await Run(Button(view, "btn-primary"));

        // A call would end in the server's reply; the form's own check answers before it.
        Assert.True(view.IsVisible);
        // Compares the exact message text, so any change to the form's wording fails this test.
        Assert.Equal("ရာထူးအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်", form.ErrorMessage);
        // Also requires a visible TextBlock showing the message, so a message set on the view
        // model but not shown still fails.
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == form.ErrorMessage && t.IsEffectivelyVisible);
        // Closing the window removes it from OpenWindows.
        view.Close();
    }

    /// <summary>
    /// Shows the master-setup page as the shell does, selects tab <paramref name="index"/> and waits for its list
    /// (shown by the view locator inside the list frame) to load.
    /// </summary>
    private static async Task<DataListViewModel<TItem>> OpenTab<TList, TItem>(int index, Func<TList, DataListViewModel<TItem>> grid)
    {
        await SignedIn;
        var page = new MasterSetupViewModel();
        // Passes the page's sub-tabs, a setter for SelectedSubTab, the index and the grid selector
        // to OpenListTab, which returns the chosen tab's grid.
        return await OpenListTab(new MasterSetupView { DataContext = page }, page.SubTabs, tab => page.SelectedSubTab = tab, index, grid);
    }

    /// <summary>
    /// Lists every window opened and not yet closed, kept up to date by the class handlers
    /// registered below. Delete looks here for the confirmation dialog.
    /// </summary>
    private static readonly List<Window> OpenWindows = [];

    /// <summary>
    /// Runs once before the class is first used. Class handlers apply to every Window instance,
    /// including dialogs the app opens itself.
    /// </summary>
    static MasterSetupTabTests()
    {
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => OpenWindows.Add(w));
        Window.WindowClosedEvent.AddClassHandler<Window>((w, _) => OpenWindows.Remove(w));
    }

    /// <summary>Presses the edit form's delete button and confirms the app's dialog.</summary>
    private static async Task Delete(Window form)
    {
        form.Show();
        var deleteButton = Button(form, "btn-delete");
        // The press is kept as a task and awaited only after the dialog is answered, since the
        // delete stays pending while confirmation is open.
        var pressed = Run(deleteButton);
        await Until(() => OpenWindows.OfType<ResultDialog>().Any(), "delete confirmation");
        ((ResultDialogViewModel)OpenWindows.OfType<ResultDialog>().Single().DataContext!).ConfirmCommand.Execute(null);
        await pressed;
        // A successful delete closes the form. If the form is still visible, the failure message
        // includes ErrorOf(form).
        Assert.False(form.IsVisible, "the form stays open: " + ErrorOf(form));
    }

    /// <summary>Adds a category of the type through the API; returns its name.</summary>
    private static async Task<string> AddCategory(EnumCategoryType type)
    {
        var name = Unique("Category");
        // The type is sent as the enum value's name text.
        var reply = await Api.CategoryCreate(new CategoryRequestModel { Name = name, Type = type.ToString() });
        // The pattern fails on a null reply as well as a failed one, and reply?.Message keeps the
        // failure message from throwing.
        Assert.True(reply is { IsSuccess: true }, reply?.Message);
        return name;
    }
}
