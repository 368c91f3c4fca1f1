using System.Threading.Tasks;

namespace SmartLedgerAPP.ViewModels;

/// <summary>A sub-tab page that reloads its data when its tab is activated again.</summary>
public interface ITabRefreshable
{
    Task RefreshAsync();
}
