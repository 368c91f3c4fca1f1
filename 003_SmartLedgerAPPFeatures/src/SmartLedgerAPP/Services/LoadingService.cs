/*
 * Tracks overlapping busy operations as disposable scopes in a list guarded by one lock, and
 * exposes IsBusy and Message for binding. Begin opens a scope and RunAsync wraps work in one. Show
 * and Hide keep a stack of scopes for callers that cannot use a using block. Each scope reaches
 * End at most once, and End clears IsBusy when the list empties. Property changes are applied on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartLedgerAPP.Services;

/// <summary>
/// Singleton loading service (see <see cref="ILoadingService"/>). Overlapping operations are
/// ref-counted via scopes; <see cref="IsBusy"/> is raised only once the first <see cref="Begin"/>
/// has stayed open for <see cref="ShowDelay"/>.
/// </summary>
public partial class LoadingService : ObservableObject, ILoadingService
{
    private const string DefaultMessage = "ခေတ္တစောင့်ပါ…";

    // Fast operations never show the indicator.
    private static readonly TimeSpan ShowDelay = TimeSpan.FromMilliseconds(300);

    // Flow-scoped (AsyncLocal), so a Suppress() in one async flow does not affect another.
    private static readonly AsyncLocal<int> SuppressDepth = new AsyncLocal<int>();

    public bool IsSuppressed => SuppressDepth.Value > 0;

    private readonly object _gate = new();
    private readonly List<Scope> _openScopes = new();
    private readonly Stack<Scope> _manualScopes = new();
    /// <summary>
    /// Incremented each time the last scope closes, so a delayed show started under an older value
    /// is ignored. Example: Begin at 0 ms captures 0 and End at 100 ms makes it 1, so the check at
    /// 300 ms sees 1 ≠ 0 and leaves IsBusy false.
    /// </summary>
    private int _busyGeneration;

    [ObservableProperty]
    private bool _isBusy;

    [ObservableProperty]
    private string _message = DefaultMessage;

    public IDisposable Begin(string? message = null)
    {
        var scope = new Scope(this, message);
        int generation;
        bool firstScope;

        lock (_gate)
        {
            _openScopes.Add(scope);
            firstScope = _openScopes.Count == 1;
            generation = _busyGeneration;
        }

        // Message updates right away, even though IsBusy waits for the delay.
        OnUiThread(RefreshMessage);

        if (firstScope)
        {
            // Only the first scope starts a timer; later overlapping scopes rely on it.
            _ = ShowAfterDelayAsync(generation);
        }

        return scope;
    }

    public async Task RunAsync(Func<Task> work, string? message = null)
    {
        using (Begin(message))
        {
            await work();
        }
    }

    public async Task<T> RunAsync<T>(Func<Task<T>> work, string? message = null)
    {
        using (Begin(message))
        {
            return await work();
        }
    }

    public void Show(string? message = null)
    {
        var scope = (Scope)Begin(message);
        lock (_gate)
        {
            _manualScopes.Push(scope);
        }
    }

    public void Hide()
    {
        Scope? scope = null;
        lock (_gate)
        {
            if (_manualScopes.Count > 0)
            {
                // Closes the most recent Show; with no open Show, Hide does nothing. Disposal runs
                // after the lock is released.
                scope = _manualScopes.Pop();
            }
        }

        scope?.Dispose();
    }

    public IDisposable Suppress()
    {
        SuppressDepth.Value++;
        return new SuppressScope();
    }

    private async Task ShowAfterDelayAsync(int generation)
    {
        await Task.Delay(ShowDelay);

        lock (_gate)
        {
            if (generation != _busyGeneration || _openScopes.Count == 0)
            {
                return;
            }
        }

        OnUiThread(() => IsBusy = true);
    }

    private void End(Scope scope)
    {
        bool nowIdle;

        lock (_gate)
        {
            // A scope not in the list is ignored, so ending an already-closed scope has no effect.
            if (!_openScopes.Remove(scope))
            {
                return;
            }

            nowIdle = _openScopes.Count == 0;
            // Invalidates any pending delayed show once the last scope closes.
            if (nowIdle)
            {
                _busyGeneration++;
            }
        }

        OnUiThread(() =>
        {
            if (nowIdle)
            {
                IsBusy = false;
            }

            RefreshMessage();
        });
    }

    private void RefreshMessage()
    {
        string? visible;
        lock (_gate)
        {
            // The newest open scope with a non-blank message wins; with none, DefaultMessage is
            // shown.
            visible = _openScopes.LastOrDefault(s => !string.IsNullOrWhiteSpace(s.Message))?.Message;
        }

        Message = visible ?? DefaultMessage;
    }

    private static void OnUiThread(Action action)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
            return;
        }

        // Posted actions run later, so calls from a background thread change IsBusy and Message
        // asynchronously.
        Dispatcher.UIThread.Post(action);
    }

    private sealed class Scope : IDisposable
    {
        private readonly LoadingService _owner;
        private int _disposed;

        public Scope(LoadingService owner, string? message)
        {
            _owner = owner;
            Message = message;
        }

        public string? Message { get; }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _owner.End(this);
            }
        }
    }

    private sealed class SuppressScope : IDisposable
    {
        private int _disposed;

        public void Dispose()
        {
            // Decrements once per scope and never below zero.
            if (Interlocked.Exchange(ref _disposed, 1) == 0 && SuppressDepth.Value > 0)
            {
                SuppressDepth.Value--;
            }
        }
    }
}
