/*
 * Contract for a shared busy indicator that raises property-change notifications, so views can
 * bind to IsBusy and Message.
 */
using System;
using System.ComponentModel;

namespace SmartLedgerAPP.Services;

/// <summary>The global busy overlay (implemented by LoadingService).</summary>
public interface ILoadingService : INotifyPropertyChanged
{
    bool IsBusy { get; }
    string Message { get; }
    bool IsSuppressed { get; }
    IDisposable Begin(string? message = null);
    void Show(string? message = null);
    void Hide();
    IDisposable Suppress();
}
