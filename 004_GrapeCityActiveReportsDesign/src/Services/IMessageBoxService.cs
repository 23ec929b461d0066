/*
 * Shows a message box with the given owner, text, caption, buttons and icon.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Services
{
    internal interface IMessageBoxService
    {
        void Show(IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
