/*
 * Shows a busy overlay with a spinner in one window at a time, the one holding a static foremost
 * slot that every overlay instance shares. Each instance attaches to its window's Activated and
 * Closed events and to the shared change event, and removes those handlers when detached.
 * Activating a window moves the slot to it, and closing the foremost window passes the slot to its
 * owner. Visibility is recomputed whenever the loading service's IsBusy changes or the slot moves.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Services;

namespace SmartLedgerAPP.Features.Reusable
{
    public partial class LoadingOverlay : UserControl
    {
        /// <summary>
        /// Resolved once per instance; if no provider or service is found, this stays null and
        /// Refresh never shows the overlay.
        /// </summary>
        private readonly ILoadingService? _loading
            = App.Current?.Services?.GetService<ILoadingService>();

        private Window? _window;

        /// <summary>
        /// Static, so with two windows each hosting an overlay and IsBusy true, only the overlay in
        /// the window held here shows.
        /// </summary>
        private static Window? _foremostWindow;
        private static event Action? ForemostWindowChanged;

        public LoadingOverlay()
        {
            InitializeComponent();
            DataContext = _loading;
        }

        protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            if (_loading is not null)
                _loading.PropertyChanged += OnLoadingChanged;

            _window = TopLevel.GetTopLevel(this) as Window;
            if (_window is not null)
            {
                _window.Activated += OnWindowActivated;
                _window.Closed += OnWindowClosed;

                // Claim the foremost slot if none is taken yet, or this window is active or owned.
                if (_foremostWindow is null || _window.IsActive || _window.Owner is not null)
                    SetForemost(_window);
            }

            // Handlers on a static event keep this instance reachable until detach removes them.
            ForemostWindowChanged += Refresh;
            Refresh();
        }

        protected override void OnDetachedFromVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);

            if (_loading is not null)
                _loading.PropertyChanged -= OnLoadingChanged;

            if (_window is not null)
            {
                _window.Activated -= OnWindowActivated;
                _window.Closed -= OnWindowClosed;
            }

            ForemostWindowChanged -= Refresh;
            _window = null;
        }

        private void OnWindowActivated(object? sender, EventArgs e) => SetForemost(_window);

        // If the window goes away, hand the spinner back to its owner.
        private void OnWindowClosed(object? sender, EventArgs e)
        {
            if (_window is not null && ReferenceEquals(_foremostWindow, _window))
                SetForemost(_window.Owner as Window);
        }

        private static void SetForemost(Window? window)
        {
            // Returning early on repeat activations avoids refreshing every overlay for no change.
            if (ReferenceEquals(_foremostWindow, window)) return;
            _foremostWindow = window;
            ForemostWindowChanged?.Invoke();
        }

        private void OnLoadingChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ILoadingService.IsBusy))
                Refresh();
        }

        private void Refresh()
        {
            bool show = _loading?.IsBusy == true &&
                        _window is not null &&
                        ReferenceEquals(_window, _foremostWindow);

            IsVisible = show;
            // The spinning class is set together with visibility, so the spinner's style applies
            // only while the overlay is shown.
            Spinner.Classes.Set("spinning", show);
        }
    }
}
