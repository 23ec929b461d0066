using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Handler signature for the arguments of a closed core transaction; the next delegate takes
	/// the arguments of an opening one.
	/// </summary>
	internal delegate void ObjectEventHandler(object sender, CoreTransactionClosedEventArgs e);
	internal delegate void ObjectNotifyHandler(object sender, CoreTransactionOpeningEventArgs e);
	internal interface ICommandStateNotifier
	{
		event EventHandler CommandsStateChanged;

		void InvalidateCommandsState();
	}

	internal interface IDataSourceLocator
	{
		void LocateDataSource(LocateDataSourceEventArgs args);

		/// <summary>
		/// Unlike the designer view's Report, this one is typed as the page report model.
		/// </summary>
		GrapeCity.ActiveReports.PageReportModel.Report Report { get; }
	}

	/// <summary>
	/// Provides context menu and modal dialog presentation service.
	/// </summary>
	internal interface IDialogHost
	{
		/// <summary>
		/// Show context menu.
		/// </summary>
		int ShowContextMenu(System.Windows.Forms.ContextMenuStrip menu, System.Drawing.Point pt);

		/// <summary>
		/// Show modal dialog.
		/// </summary>
		DialogResult ShowDialog(CommonDialog dlg);
		/// <summary>
		/// Show modal dialog using the given delegate to perform the actual showing.
		/// </summary>
		/// <param name="showDialogAction">Delegate invoked to show the dialog.</param>
		DialogResult ShowDialog(CommonDialog dlg, Func<CommonDialog, DialogResult> showDialogAction);
	}

	internal interface IMessageDisplay
	{
		void Show(System.Windows.Forms.IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
	}
}
