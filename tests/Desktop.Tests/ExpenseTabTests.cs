/*
 * Drives the expense page's three list tabs in the headless desktop app against the running API.
 * Each test awaits one shared sign-in and opens the page on its tab. It creates a row with a fresh
 * dialog view model submitted through its view's primary button, then searches the list for the
 * row's unique text. It then edits through a dialog loaded by id and deletes through another,
 * answering the confirm prompt. The list and form steps come from ListSteps; Delete stays here
 * because it must wait for a confirmation that closes the form later.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using SmartLedgerAPP.Features.ExpenseFeatures;
using SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures;
using SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;
using SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Features.Reusable.DataList;

namespace Desktop.Tests;

/// <summary>
/// The three tabs of the expense page against the real API: each adds a row through its form (the form's own save
/// button), finds it by search in the tab's list, edits it and deletes it (confirming the app's dialog).
/// </summary>
public class ExpenseTabTests
{
    /// <summary>
    /// Cached task, so ApiServer.SignInAsync runs once for this class and the session token it
    /// applies carries the dialogs' API calls.
    /// </summary>
    private static Task? _signedIn;

    /// <summary>One sign-in for the class.</summary>
    private static Task SignedIn => _signedIn ??= ApiServer.SignInAsync();

    /// <summary>
    /// Appends the first 8 hex digits of a new Guid, e.g. "Customer 1a2b3c4d", so a search matches
    /// only this test's rows in the shared database.
    /// </summary>
    private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    [AvaloniaFact]
    public async Task Accounts_receivable_tab()
    {
        var grid = await OpenTab<AccountsReceivableListViewModel, AccountsReceivableResponseModel>(0, vm => vm.DataGrid);
        var customer = Unique("Customer");
        var form = new AccountsReceivableDialogViewModel();
        await form.InitializeForCreateAsync();
        form.Receivable.CustomerName = customer;
        form.Receivable.InvoiceNo = "INV-1";
        // Total 50000 with 20000 paid: the row found below must show 30000 remaining and the
        // status text for a part-paid receivable.
        form.TotalAmountText = "50000";
        form.PaidAmountText = "20000";
        await Submit(new AccountsReceivableDialogView { DataContext = form });

        var row = await Find(grid, customer, r => r.CustomerName == customer && r.RemainingAmount == 30000 && r.Status == "တစိတ်တပိုင်း");
        Assert.StartsWith("AR-", row.ArCode);
        // A new dialog loaded by id edits the saved row; paying the full 50000 must leave 0
        // remaining and change the status text.
        var edit = new AccountsReceivableDialogViewModel();
        await edit.LoadAsync(row.Id);
        edit.PaidAmountText = "50000";
        await Submit(new AccountsReceivableDialogView { DataContext = edit });
        await Find(grid, customer, r => r.RemainingAmount == 0 && r.Status == "ပေးပြီး");

        // A third dialog, loaded by id, deletes the row; the search afterwards must find nothing.
        var doomed = new AccountsReceivableDialogViewModel();
        await doomed.LoadAsync(row.Id);
        await Delete(new AccountsReceivableDialogView { DataContext = doomed });
        await Gone(grid, customer);
    }

    [AvaloniaFact]
    public async Task Expense_type_tab()
    {
        var grid = await OpenTab<ExpenseTypeListViewModel, ExpenseTypeResponseModel>(1, vm => vm.DataGrid);
        var name = Unique("Type");
        var form = new ExpenseTypeDialogViewModel();
        await form.InitializeForCreateAsync();
        // Create initialises the code as "EP-" followed by today's local date as yyyyMMdd; the row
        // found below must keep that same code.
        Assert.StartsWith($"EP-{DateTime.Now:yyyyMMdd}", form.ExpenseType.ExpenseTypeCode);
        form.ExpenseType.ExpenseTypeName = name;
        await Submit(new ExpenseTypeDialogView { DataContext = form });

        var row = await Find(grid, name, r => r.ExpenseTypeName == name);
        Assert.Equal(form.ExpenseType.ExpenseTypeCode, row.ExpenseTypeCode);
        var edit = new ExpenseTypeDialogViewModel();
        await edit.LoadAsync(row.Id);
        // The rename keeps the unique part, so searching for the original name still finds the
        // edited row.
        edit.ExpenseType.ExpenseTypeName = name + " v2";
        await Submit(new ExpenseTypeDialogView { DataContext = edit });
        await Find(grid, name, r => r.ExpenseTypeName == name + " v2");

        var doomed = new ExpenseTypeDialogViewModel();
        await doomed.LoadAsync(row.Id);
        await Delete(new ExpenseTypeDialogView { DataContext = doomed });
        await Gone(grid, name);
    }

    [AvaloniaFact]
    public async Task Expense_record_tab()
    {
        var grid = await OpenTab<ExpenseRecordListViewModel, ExpenseRecordResponseModel>(2, vm => vm.DataGrid);
        var title = Unique("Diesel");
        var form = new ExpenseRecordFormViewModel();
        form.InitializeForCreate();
        form.ExpenseTitle = title;
        // The type is picked from the form's own options by code, the same object the ComboBox's
        // ItemsSource holds.
        form.SelectedExpenseType = form.ExpenseTypes.Single(t => t.Code == ExpenseTypeOption.Transportation);
        // Amount 120000 plus tax 6000 gives the 126000 total the list must show; after the edit to
        // 100000, the kept tax gives 106000.
        form.Amount = 120000;
        form.Tax = 6000;
        form.PayeeName = "Shwe Oil";
        var create = new ExpenseRecordCreateView { DataContext = form };
        // Shown and laid out here so the ComboBox's visual tree can be inspected before Submit,
        // which shows the window again and presses save.
        create.Show();
        Dispatcher.UIThread.RunJobs();
        // The type ComboBox has no item template: it shows the choice's label.
        Assert.Contains(create.GetVisualDescendants().OfType<ComboBox>().Single(c => c.ItemsSource == form.ExpenseTypes)
            .GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "သယ်ယူပို့ဆောင်ရေး အသုံးစရိတ်");
        await Submit(create);

        var row = await Find(grid, title, r => r.ExpenseType == ExpenseTypeOption.Transportation && r.TotalAmount == 126000);
        Assert.StartsWith("EXP-", row.ExpenseNo);
        var edit = new ExpenseRecordFormViewModel();
        await edit.InitializeForEditAsync(row.Id);
        // Loading for edit must restore the selected type from the saved record.
        Assert.Equal(ExpenseTypeOption.Transportation, edit.SelectedExpenseType!.Code);
        edit.Amount = 100000;
        await Submit(new ExpenseRecordEditView { DataContext = edit });
        await Find(grid, title, r => r.TotalAmount == 106000);

        var doomed = new ExpenseRecordFormViewModel();
        await doomed.InitializeForEditAsync(row.Id);
        await Delete(new ExpenseRecordEditView { DataContext = doomed });
        await Gone(grid, title);
    }

    /// <summary>Opens the expense page on the tab as the sidebar does; returns the tab's list once loaded.</summary>
    private static async Task<DataListViewModel<TItem>> OpenTab<TList, TItem>(int index, Func<TList, DataListViewModel<TItem>> grid)
    {
        // Sign-in must finish first, because the tab's list loads from the API as soon as it
        // opens.
        await SignedIn;
        var page = new ExpenseViewModel();
        return await OpenListTab(new ExpenseView { DataContext = page }, page.SubTabs, tab => page.SelectedSubTab = tab, index, grid);
    }

    /// <summary>Presses the form's delete button and confirms the app's dialog.</summary>
    private static async Task Delete(Window form)
    {
        form.Show();
        // The answer is registered before the button is pressed because the dialog opens while the
        // delete command runs; the confirm is then posted to the UI thread, so the form closes
        // only later.
        AppSession.AnswerNextDialog(confirm: true);
        await Run(Button(form, "btn-delete"));
        // Unlike Submit, which checks the form right after its command, this polls until the form
        // hides; on timeout the message includes the form's ErrorMessage.
        await Until(() => !form.IsVisible, "the form to close: " + ErrorOf(form));
    }
}
