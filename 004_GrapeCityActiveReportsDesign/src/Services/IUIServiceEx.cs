using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

#region ExtensionDesignTimeService
namespace GrapeCity.ActiveReports.Design.Services
{
    /// <summary>
    /// An extension of the IUIService interface.
    /// </summary>
    internal interface IUIServiceEx
    {
        /// <summary>
        /// Displays the specified ContextMenuStrip.
        /// </summary>
        /// <param name="menu">The ContextMenuStrip to show.</param>
        /// <param name="pt">The screen coordinates where the control should display.</param>
        /// <returns>
        /// A value that indicates whether the menu was successfully shown.
        /// </returns>
        int ShowContextMenu(ContextMenuStrip menu, Point pt);

        /// <summary>
        /// Shows the specified common dialog.
        /// </summary>
        /// <param name="dlg">An instance of System.Windows.Forms.CommonDialog to show.</param>
        /// <returns>
        /// One of the System.Windows.Forms.DialogResult values.
        /// </returns>
        DialogResult ShowDialog(CommonDialog dlg);

        /// <summary>
        /// Shows the specified common dialog.
        /// </summary>
        /// <param name="dlg">An instance of System.Windows.Forms.CommonDialog to show.</param>
        /// <param name="showDialogAction">Delegate to actually show the common dialog.</param>
        /// <returns>
        /// One of the System.Windows.Forms.DialogResult values.
        /// </returns>
        DialogResult ShowDialog(CommonDialog dlg, Func<CommonDialog, DialogResult> showDialogAction);
    }
}
#endregion
