/*
 * Avalonia user control whose constructor only builds its declared layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
namespace SmartLedgerAPP.Features.Auth
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            // Builds the control tree; named child controls are unset before this call.
            InitializeComponent();
        }
    }
}
