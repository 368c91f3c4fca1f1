namespace SmartLedgerAPP.ViewModels;

/// <summary>Marks a page that opens without a signed-in user (the login page).</summary>
public interface IPublicViewModel
{
}
