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
	/// <summary>
	/// Contract for the designer surface: loading, creating and saving layouts, running and
	/// querying designer actions, and tracking the active tab, dirty state and undo.
	/// </summary>
	internal interface IReportDesignerView
	{
		void AttachHost(System.ComponentModel.Design.IDesignerHost host);

		void DetachHost();

		void NewReport(DesignerReportType reportType);

		void Load(string fileName);

		void Load(System.IO.Stream stream);

		void Load(System.Xml.XmlReader reader, string docPath);

		void Load(System.Xml.XmlReader reader, string docPath, string reportName);

		void SaveReport(string fileName);

		void SaveReport(System.IO.Stream stream);

		void SaveReport(System.Xml.XmlWriter writer);

		void ExecuteAction(DesignerAction action, object parameter);

		/// <summary>
		/// These queries read an action's checked, enabled or visible state, or its value, without
		/// executing it.
		/// </summary>
		bool QueryActionChecked(DesignerAction action);

		bool QueryActionEnabled(DesignerAction action);

		bool QueryActionVisible(DesignerAction action);

		object QueryActionValue(DesignerAction action);

		DesignerTab ActiveTab { get; set; }

		event EventHandler ActiveTabChanged;

		bool IsDirty { get; set; }

		void SetEnablePreview(bool value);

		void SetEnableScripting(bool value);

		void SetReportTabsVisible(bool value);

		void SetReportTabsPanelVisible(bool value);

		/// <summary>
		/// Typed as object, so this contract does not fix the concrete report kind.
		/// </summary>
		object Report { get; }

		ResourceLocator ResourceLocator { get; set; }

		IFontResolver FontResolver { get; set; }

		UndoManager UndoManager { get; }

		void UpdateToolbox();

		void ExitEditModeImmediately();

		void ReloadCurrentReport();

		string ReportDisplayName { get; }

		void RunDataWizard();
	}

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
