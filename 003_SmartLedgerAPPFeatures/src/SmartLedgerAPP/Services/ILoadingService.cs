using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Services;

/// <summary>The global busy overlay (implemented by LoadingService).</summary>
public interface ILoadingService : INotifyPropertyChanged
{
    bool IsBusy { get; }
    string Message { get; }
    bool IsSuppressed { get; }
    IDisposable Begin(string? message = null);
    Task RunAsync(Func<Task> work, string? message = null);
    Task<T> RunAsync<T>(Func<Task<T>> work, string? message = null);
    void Show(string? message = null);
    void Hide();
    IDisposable Suppress();
}
