/*
 * Base for every view model ViewLocator matches; adds an empty, overridable OnNavigatedTo.
 */
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.ViewModels;

public abstract class ViewModelBase : ValidatableViewModel
{
    public virtual void OnNavigatedTo()
    {
    }
}
