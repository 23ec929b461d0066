/*
 * Declares the report designer core. It attaches to and detaches from a designer host, creates,
 * loads and saves reports, and runs actions and queries their state. It also covers the active
 * tab, dirty tracking, resources and fonts, undo and the data wizard.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design
{
	using UndoManager = GrapeCity.ActiveReports.Design.Win.Internal.UndoManager;

	internal interface IReportDesignerImpl
	{
		/// <summary>
		/// DetachHost takes no argument, unlike AttachHost, which receives the designer host.
		/// </summary>
		void AttachHost(IDesignerHost host);

		void DetachHost();

		void NewReport(DesignerReportType reportType);

		void Load(string fileName);

		void Load(Stream stream);

		/// <summary>
		/// The XmlReader overloads take a document path beside the reader, and one also takes a
		/// report name.
		/// </summary>
		void Load(XmlReader reader, string docPath);

		void Load(XmlReader reader, string docPath, string reportName);

		void SaveReport(string fileName);

		void SaveReport(Stream stream);

		void SaveReport(XmlWriter writer);

		/// <summary>
		/// ExecuteAction and the four Query methods share the same DesignerAction values. The
		/// queries report checked, enabled and visible state and a value for an action.
		/// </summary>
		void ExecuteAction(DesignerAction action, object parameter);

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
		/// Report is typed as object, so callers cast it to the report model they expect.
		/// </summary>
		object Report { get; }

		GrapeCity.ActiveReports.ResourceLocator ResourceLocator { get; set; }

		GrapeCity.ActiveReports.IFontResolver FontResolver { get; set; }

		/// <summary>
		/// The type here is the Win.Internal UndoManager, taken from the using alias above.
		/// </summary>
		UndoManager UndoManager { get; }

		void UpdateToolbox();

		void ExitEditModeImmediately();

		void ReloadCurrentReport();

		string ReportDisplayName { get; }

		void RunDataWizard();
	}
}
