using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;
using System;

namespace SmartLedgerAPP.Features.Reusable
{
    public class DialogFrame : ContentControl
    {
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            // The outer dialog window hosts this frame; wait until it is visible so
            // its final size is known before centering it on its owner.
            if (this.VisualRoot is Window window)
            {
                window.Opened += OnHostWindowOpened;
            }
        }

        // Centers the dialog window once, when it opens, within the working area of
        // its owner's screen (or the owner's own bounds when no screen is found).
        private void OnHostWindowOpened(object? sender, EventArgs e)
        {
            if (sender is not Window window)
            {
                return;
            }

            // Unsubscribing first limits centering to the first opening.
            window.Opened -= OnHostWindowOpened;

            if (window.Owner is not Window owner)
            {
                return;
            }

            var screen = owner.Screens.ScreenFromWindow(owner);
            var workingArea = screen?.WorkingArea
                              ?? new Avalonia.PixelRect(owner.Position, Avalonia.PixelSize.FromSize(owner.ClientSize, owner.RenderScaling));

            // Client size is in device-independent units, and render scaling turns it into pixels
            // to match the working area; 400x300 at scaling 1.5 gives 600x450.
            var dialogSize = Avalonia.PixelSize.FromSize(window.ClientSize, window.RenderScaling);

            // With a 1920-wide working area at X 0, that 600-pixel-wide dialog lands at X 660.
            window.Position = new Avalonia.PixelPoint(
                workingArea.X + (workingArea.Width - dialogSize.Width) / 2,
                workingArea.Y + (workingArea.Height - dialogSize.Height) / 2);
        }
    }
}
