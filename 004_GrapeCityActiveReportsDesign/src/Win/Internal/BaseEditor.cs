/*
 * Declares two event-style delegate signatures for transaction notifications, plus interfaces for
 * locating a page report's data source and for showing a message box.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Both delegates follow the sender-plus-arguments event pattern and differ only in their
	/// argument type.
	/// </summary>
	internal delegate void ObjectEventHandler(object sender, TransactionCloseEventArgs e);
	internal delegate void ObjectNotifyHandler(object sender, TransactionDescriptionArgs e);

	internal interface IDataSourceLocator
	{
		void LocateDataSource(LocateDataSourceEventArgs args);

		GrapeCity.ActiveReports.PageReportModel.Report Report { get; }
	}


	internal interface IMessageDisplay
	{
		void Show(System.Windows.Forms.IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
	}
}
