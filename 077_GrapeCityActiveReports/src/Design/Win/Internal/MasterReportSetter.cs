/*
 * Lets the user pick a master report file and attaches it to the page report being designed.
 * SetMasterReport shows a file dialog, loads the file, and resolves the UI, designer and
 * master-content services. Inside a ComponentUpdate scope, TrySetMaster checks section counts and
 * placeholder names, renames content data sources and data sets that clash with the master's, and
 * then stores the master path. Only after that succeeds does Reload save the report to RDL text
 * and load it back through the caller's loadReport callback, so the designer rebuilds with the
 * master applied. Each refusal or cancel leaves applied false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class MasterReportSetter
	{
		public static void SetMasterReport(ReportDefinitionDesigner definitionDesigner, Designer designer, Action<ReportLoader> loadReport, out bool applied)
		{
			// applied stays false on every early return, including a cancelled dialog or a failed
			// check.
			applied = false;
			IDesignerHost designerHost = definitionDesigner.DesignerHost;
			// A missing IUIService throws before any dialog is shown.
			IUIService iuiservice = designerHost.GetService(typeof(IUIService)) as IUIService;
			if (iuiservice == null)
			{
				throw new NullReferenceException("IUIService is not found");
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = CommonResources.MasterFilesFilter;
			if (openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			string fileName = openFileDialog.FileName;
			Report newMasterReport = MasterReportSetter.GetNewMasterReport(fileName);
			// GetNewMasterReport turns any load failure into null, which becomes this single error
			// message.
			if (newMasterReport == null)
			{
				iuiservice.ShowError(CommonResources.UnableOpenMasterReport);
				return;
			}
			Report report = definitionDesigner.PageReport.Report;
			ReportDesigner reportDesigner = definitionDesigner.DesignerHost.GetDesigner(report) as ReportDesigner;
			if (reportDesigner == null)
			{
				throw new NullReferenceException("Can't find ReportDesigner in DesignerHost");
			}
			IMasterContentService masterContentService = designerHost.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
			{
				throw new NullReferenceException("IMasterContentService is not found");
			}
			string path = reportDesigner.DocData.Path;
			if (!string.IsNullOrEmpty(path))
			{
				// When the report has been saved, the master path is rewritten relative to the
				// report's own directory; for an unsaved report the absolute file name is kept.
				fileName = Path.Combine(DesignerHelpers.GetPathRelativeTo(Path.GetDirectoryName(fileName), Path.GetDirectoryName(path)), Path.GetFileName(fileName));
			}
			// The scope is disposed even when TrySetMaster refuses, because the using block ends
			// on the early return.
			using (new ComponentUpdate(report, TypeDescriptor.GetProperties(typeof(Report))["CustomProperties"]))
			{
				if (!TrySetMaster(newMasterReport, report, iuiservice, masterContentService, fileName))
				{
					return;
				}
			}
			// Reload runs after the update scope has closed, on the report with its master set.
			Reload(path, definitionDesigner.PageReport, designer, loadReport);
			applied = true;
		}

		internal static bool TrySetMaster(Report newMaster, Report report, IUIService uiService, IMasterContentService contentService, string masterPath)
		{
			if (!IsMasterApplicable(newMaster, report, uiService))
			{
				return false;
			}
			if (!TryRenameExistingDataSources(report, newMaster, uiService, contentService))
			{
				return false;
			}
			report.MasterReport = masterPath;
			return true;
		}

		private static bool IsMasterApplicable(Report newMaster, Report report, IUIService uiService)
		{
			// A master with no sections is accepted only if the report has at most one section; a
			// master with sections needs the same count, so a 2-section master fits only a
			// 2-section report.
			if ((newMaster.ReportSections.Count == 0 && report.ReportSections.Count > 1) || (newMaster.ReportSections.Count > 0 && newMaster.ReportSections.Count != report.ReportSections.Count))
			{
				uiService.ShowError(CommonResources.MasterReportInvalidNumberOfSections);
				return false;
			}
			// A report with no master yet always gets a confirmation prompt; a report that already
			// has one is prompted only when placeholders differ. Cancel aborts.
			bool flag = string.IsNullOrEmpty(report.MasterReport);
			if (flag || !MasterReportSetter.ComparePlaceHolders(newMaster, report))
			{
				string text = flag ? CommonResources.NewMasterReportDialogText : CommonResources.InvalidMasterReportDialogText;
				if (uiService.ShowMessage(text, CommonResources.InvalidMasterReportDialogCaption, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return false;
				}
			}
			return true;
		}

		private static bool TryRenameExistingDataSources(Report report, Report newMaster, IUIService uiService, IMasterContentService contentService)
		{
			Report newMasterReport = newMaster;
			IMasterContentService masterContentService = contentService;
			// Clashing data sources are those that share a name with a master data source (exact
			// match) and are not owned by the master.
			DataSource[] array = (from source in report.DataSources
			where (from masterSource in newMasterReport.DataSources
			select masterSource.Name).Any((string name) => name == source.Name) && masterContentService.GetOwner(source) != ItemOwners.Master
			select source).ToArray<DataSource>();
			// All non-master data sets are kept here, because they are also searched later for
			// children of a renamed set.
			IDataSet[] array2 = report.DataSets.Where((IDataSet item) => masterContentService.GetOwner(item) != ItemOwners.Master).ToArray<IDataSet>();
			IDataSet[] array3 = (from candidate in array2
			where (from masterSet in newMasterReport.DataSets
			select masterSet.Name).Contains(candidate.Name)
			select candidate).ToArray<IDataSet>();
			if (array.Length == 0 && array3.Length == 0)
			{
				return true;
			}
			// One Yes/No covers every rename; answering No aborts before any name is changed.
			if (uiService.ShowMessage(CommonResources.SetMasterReprot_RenameDataSourcesQuestion, CommonResources.InvalidMasterReportDialogCaption, MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				return false;
			}
			foreach (DataSource dataSource in array)
			{
				string newName = dataSource.Name;
				do
				{
					// The prefix is added again until the name is free among the master's names,
					// so "Sales" becomes "Content_Sales", or "Content_Content_Sales" if the master
					// also has "Content_Sales".
					newName = "Content_" + newName;
				}
				while ((from masterSource in newMasterReport.DataSources
				select masterSource.Name).Contains(newName));
				foreach (DataSet dataSet in report.DataSets.OfType<DataSet>())
				{
					// Queries are repointed while dataSource.Name still holds the old name, so the
					// comparison must happen before the rename below.
					if (dataSet.Query.DataSourceName == dataSource.Name)
					{
						dataSet.Query.DataSourceName = newName;
					}
				}
				dataSource.Name = newName;
			}
			foreach (IDataSet dataSet2 in array3)
			{
				string newName = dataSet2.Name;
				do
				{
					newName = "Content_" + newName;
				}
				while ((from masterSet in newMasterReport.DataSets
				select masterSet.Name).Contains(newName));
				// Child data sets whose parent name matches the old name, ignoring case, are
				// repointed to the new name and keep their parent field.
				foreach (IDataSet dataSet3 in from child in array2
				where string.Equals(dataSet2.Name, child.GetParentDataSetName(), StringComparison.InvariantCultureIgnoreCase)
				select child)
				{
					dataSet3.SetParentDataSet(newName, dataSet3.GetParentFieldName());
				}
				dataSet2.Name = newName;
			}
			return true;
		}

		internal static bool ComparePlaceHolders(Report first, Report second)
		{
			// For each section in order, the placeholder names in the page header, body and page
			// footer must match as multisets, ignoring case and order.
			if (first.ReportSections.Count != second.ReportSections.Count)
			{
				return false;
			}
			for (int i = 0; i < first.ReportSections.Count; i++)
			{
				List<string> contentPlaceHolderNames = MasterReportSetter.GetContentPlaceHolderNames(first.ReportSections[i].Page.PageHeader);
				List<string> contentPlaceHolderNames2 = MasterReportSetter.GetContentPlaceHolderNames(second.ReportSections[i].Page.PageHeader);
				bool flag = MasterReportSetter.ListsAreEqual(contentPlaceHolderNames, contentPlaceHolderNames2);
				List<string> contentPlaceHolderNames3 = MasterReportSetter.GetContentPlaceHolderNames(first.ReportSections[i].Body);
				List<string> contentPlaceHolderNames4 = MasterReportSetter.GetContentPlaceHolderNames(second.ReportSections[i].Body);
				bool flag2 = MasterReportSetter.ListsAreEqual(contentPlaceHolderNames3, contentPlaceHolderNames4);
				List<string> contentPlaceHolderNames5 = MasterReportSetter.GetContentPlaceHolderNames(first.ReportSections[i].Page.PageFooter);
				List<string> contentPlaceHolderNames6 = MasterReportSetter.GetContentPlaceHolderNames(second.ReportSections[i].Page.PageFooter);
				bool flag3 = MasterReportSetter.ListsAreEqual(contentPlaceHolderNames5, contentPlaceHolderNames6);
				if (!flag || !flag2 || !flag3)
				{
					return false;
				}
			}
			return true;
		}

		private static List<string> GetContentPlaceHolderNames(IReportComponentContainer container)
		{
			List<string> list = new List<string>();
			// A null container or a null Components collection yields an empty list.
			if (((container != null) ? container.Components : null) == null)
			{
				return list;
			}
			foreach (object obj in container.Components)
			{
				CustomReportItem customReportItem = obj as CustomReportItem;
				if (customReportItem != null && string.Compare("ContentPlaceHolder", customReportItem.Type, true, CultureInfo.InvariantCulture) == 0)
				{
					list.Add(customReportItem.Name);
				}
				// Nested containers are searched recursively, so placeholders inside other items
				// count for the enclosing area.
				if (obj is IReportComponentContainer)
				{
					List<string> contentPlaceHolderNames = MasterReportSetter.GetContentPlaceHolderNames(obj as IReportComponentContainer);
					list.AddRange(contentPlaceHolderNames);
				}
			}
			return list;
		}

		private static bool ListsAreEqual(List<string> first, List<string> second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			if (first == null || second == null)
			{
				return false;
			}
			if (first.Count != second.Count)
			{
				return false;
			}
			// Both lists are sorted in place; callers here pass freshly built lists.
			first.Sort(StringComparer.InvariantCultureIgnoreCase);
			second.Sort(StringComparer.InvariantCultureIgnoreCase);
			return first.SequenceEqual(second, StringComparer.InvariantCultureIgnoreCase);
		}

		private static void Reload(string fullName, PageReport pageReport, Designer designer, Action<ReportLoader> loadReport)
		{
			// Saves the report to RDL text and loads it back from a UTF-8 memory stream, keeping
			// the report's name.
			string name = pageReport.Report.Name;
			string text = ReportConverter.SaveToString(pageReport);
			using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
			{
				ReportLoader reportLoader = new ReportLoader(designer.DesignerHost, name, stream);
				if (!string.IsNullOrEmpty(fullName))
				{
					// The full name is set only for a saved report, so an unsaved one reloads
					// without a path.
					reportLoader.FullName = fullName;
				}
				// The layout notification fires while the stream is still open, before the using
				// block disposes it.
				loadReport(reportLoader);
				((IARDesignerService)designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
			}
		}

		private static Report GetNewMasterReport(string fileName)
		{
			try
			{
				// Any exception, such as a missing file or invalid content, is swallowed and
				// results in null.
				PageReport pageReport = new PageReport(new FileInfo(fileName));
				return pageReport.Report;
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
