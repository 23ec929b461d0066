/*
 * Control surface of a report designer. It attaches to and detaches from an IDesignerHost, creates
 * reports by type, and loads or saves them through files, streams or XML. It runs DesignerAction
 * commands and queries whether each is checked, enabled or visible and what its value is. It also
 * exposes the active tab with a change event, a dirty flag, the undo manager, resource locator and
 * font resolver, and switches for preview, scripting and the visibility of report tabs.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IReportDesignerHost
	{
		void AttachHost(IDesignerHost host);

		void DetachHost();

		void NewReport(DesignerReportType reportType);

		void Load(string fileName);

		void Load(Stream stream);

		void Load(XmlReader reader, string fileName);

		void Load(XmlReader reader, string fileName, string basePath);

		void SaveReport(string fileName);

		void SaveReport(Stream stream);

		void SaveReport(XmlWriter writer);

		void ExecuteAction(DesignerAction action, object parameter);

		bool QueryActionChecked(DesignerAction action);

		bool QueryActionEnabled(DesignerAction action);

		bool QueryActionVisible(DesignerAction action);

		object QueryActionValue(DesignerAction action);

		DesignerTab ActiveTab { get; set; }

		event EventHandler ActiveTabChanged;

		bool IsDirty { get; set; }

		void SetEnablePreview(bool enable);

		void SetEnableScripting(bool enable);

		void SetReportTabsVisible(bool visible);

		void SetReportTabsPanelVisible(bool visible);

		object Report { get; }

		ResourceLocator ResourceLocator { get; set; }

		IFontResolver FontResolver { get; set; }

		UndoManager UndoManager { get; }

		void UpdateToolbox();

		void ExitEditModeImmediately();

		string ReportDisplayName { get; }

		void RunDataWizard();
	}
}
