/*
 * Lets the user attach a master report to the page report being designed. SetMasterReport asks for
 * a file, loads it with GetNewMasterReport, and passes it to TrySetMaster. TrySetMaster checks
 * section counts and content placeholders in IsMasterApplicable, then resolves data source and
 * data set name clashes in TryRenameExistingDataSources, and only then stores the master path.
 * These edits run inside a ComponentUpdate scope, and only after that scope closes is the report
 * serialized and reopened through Reload and the caller's loadDocument. Any refusal or cancel in
 * the dialogs stops the sequence and leaves masterSet false.
 */
using System.Linq;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Windows.Forms.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Model;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using System.Text;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	///  helper class for report master change
	/// </summary>
	internal static class MasterReportSetter
	{
		/// <summary>
		/// Sets master report for the current report
		/// </summary>
		/// <param name="reportDefinitionDesigner"></param>
		/// <param name="designer"></param>
		/// <param name="loadDocument"></param>
		/// <param name="masterSet"></param>
		public static void SetMasterReport(ReportDefinitionDesigner reportDefinitionDesigner, Designer designer, Action<ReportDocument> loadDocument, out bool masterSet)
		{
			// masterSet is assigned first so that every early return reports that no master was
			// attached.
			masterSet = false;
			IDesignerHost host = reportDefinitionDesigner.DesignerHost;
			IUIService uiService = host.GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
			{
				throw new NullReferenceException("IUIService is not found");
			}

			var dialog = new OpenFileDialog();
			dialog.Filter = CommonResources.MasterFilesFilter;
			// Cancelling the file dialog returns before the report is inspected or changed.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			string masterPath = dialog.FileName;

			// GetNewMasterReport yields null for any file that cannot be loaded, so load failures
			// surface here as one generic error message rather than as an exception.
			Report masterReport = GetNewMasterReport(masterPath);
			if (masterReport == null)
			{
				uiService.ShowError(CommonResources.UnableOpenMasterReport);
				return;
			}

			Report report = reportDefinitionDesigner.PageReport.Report;
			ReportDesigner reportDesigner = host.GetDesigner(report) as ReportDesigner;
			if (reportDesigner == null)
			{
				throw new NullReferenceException("Can't find ReportDesigner in DesignerHost");
			}

			IMasterContentService masterContentService = host.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
			{
				throw new NullReferenceException("IMasterContentService is not found");
			}

			// An empty DocData path means the report has no file location, so the master path
			// stays as the absolute file name chosen in the dialog.
			string reportPath = reportDesigner.DocData.Path;
			if (!string.IsNullOrEmpty(reportPath))
			{
				// For a report with a path, the directory part is replaced by the result of
				// GetPathRelativeTo for the master and report directories, and the master file
				// name is appended again.
				masterPath = Path.Combine(ReportDesignHelpers.GetPathRelativeTo(Path.GetDirectoryName(masterPath), Path.GetDirectoryName(reportPath)),
					Path.GetFileName(masterPath));
			}

			// TrySetMaster runs inside this ComponentUpdate scope, which is built for the Report's
			// CustomProperties descriptor; the scope is disposed on leaving the block, including
			// on the early return.
			using (new ComponentUpdate(report, TypeDescriptor.GetProperties(typeof(Report))["CustomProperties"]))
			{
				if (!TrySetMaster(masterReport, report, uiService, masterContentService, masterPath))
				{
					return;
				}
			}

			// Reload runs after the update scope has closed, so the text it serializes already
			// holds the new master path and any renamed data sources and data sets.
			Reload(reportPath, reportDefinitionDesigner.PageReport, designer, loadDocument);
			masterSet = true;
		}

		/// <summary>
		/// Validation comes first, so the user is not asked about renaming when the master would be
		/// rejected anyway. Renames happen only after both checks pass, and MasterReport is set
		/// last; a false result leaves MasterReport unchanged.
		/// </summary>
		internal static bool TrySetMaster(Report masterReport, Report report, IUIService uiService, IMasterContentService masterContentService, string masterPath)
		{
			//Validate master
			if (!IsMasterApplicable(masterReport, report, uiService))
				return false;

			//Resolve the duplicate names of dataSources/dataSets
			if (!TryRenameExistingDataSources(report, masterReport, uiService, masterContentService))
				return false;

			//Everything is fine. Setting new master report
			report.MasterReport = masterPath;
			return true;
		}

		private static bool IsMasterApplicable(Report masterReport, Report report, IUIService uiService)
		{
			// Example: a master with 0 sections and a report with 2 is rejected; 0 and 1 passes; 2
			// and 3 is rejected; 2 and 2 passes.
			if (masterReport.ReportSections.Count == 0 && report.ReportSections.Count > 1
				|| masterReport.ReportSections.Count > 0 && masterReport.ReportSections.Count != report.ReportSections.Count)
			{
				uiService.ShowError(CommonResources.MasterReportInvalidNumberOfSections);
				return false;
			}

			// A report with no current master always gets the confirmation prompt, while a report
			// that already has one is prompted only when its placeholders differ from the new
			// master's.
			bool isNewMaster = String.IsNullOrEmpty(report.MasterReport);
			if (isNewMaster || !ComparePlaceHolders(masterReport, report))
			{
				string message = isNewMaster
					? CommonResources.NewMasterReportDialogText
					: CommonResources.InvalidMasterReportDialogText;
				if (uiService.ShowMessage(message, CommonResources.InvalidMasterReportDialogCaption,
						MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return false;
				}
			}

			return true;
		}

		private static bool TryRenameExistingDataSources(Report report, Report newMasterReport, IUIService uiService, IMasterContentService masterContentService)
		{
			// Only content items count as conflicts, because items whose owner is Master are
			// skipped; data source names are matched with exact, case-sensitive equality.
			var conflictingDataSources = (from dataSource in report.DataSources
					   where newMasterReport.DataSources.Any((existing) => existing.Name == dataSource.Name)
					   && masterContentService.GetOwner(dataSource) != ItemOwners.Master
					   select dataSource)
				.ToArray();

			// contentDataSets is kept because it is also the set searched later for nested data
			// sets whose parent gets renamed.
			var contentDataSets = (from contentDataSet in report.DataSets
					   where masterContentService.GetOwner(contentDataSet) != ItemOwners.Master
					   select contentDataSet).ToArray();

			var conflictingDataSets = (from contentDataSet in contentDataSets
					   where newMasterReport.DataSets.Any((existing) => existing.Name == contentDataSet.Name)
					   select contentDataSet).ToArray();

			if (conflictingDataSources.Length == 0 && conflictingDataSets.Length == 0)
				return true;

			// Answering anything but Yes aborts the whole master change before any item is
			// renamed.
			if (uiService.ShowMessage(CommonResources.SetMasterReprot_RenameDataSourcesQuestion,
					CommonResources.InvalidMasterReportDialogCaption,
					MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				return false;
			}

			foreach (var dataSource in conflictingDataSources)
			{
				// Generate new unique dataSource name
				string newName = dataSource.Name;
				// The prefix is added again until the name is free in the master: with "Sales" and
				// "Content_Sales" both in the master, "Sales" becomes "Content_Content_Sales".
				// Only master names are checked.
				do
				{
					newName = "Content_" + newName;
				}
				while (newMasterReport.DataSources.Any((existing) => existing.Name == newName));
				// Update related DataSets
				foreach (DataSet relatedDataSet in report.DataSets.OfType<DataSet>())
				{
					// Data sets are repointed before dataSource.Name changes, because this
					// comparison relies on the old name.
					if (relatedDataSet.Query.DataSourceName == dataSource.Name)
					{
						relatedDataSet.Query.DataSourceName = newName;
					}
				}

				dataSource.Name = newName;
			}

			foreach (var dataSet in conflictingDataSets)
			{
				// Generate new unique dataSet name
				string newName = dataSet.Name;
				do
				{
					newName = "Content_" + newName;
				}
				while (newMasterReport.DataSets.Any((existing) => existing.Name == newName));
				// Update related nested DataSets
				foreach (IDataSet nestedDataSet in contentDataSets.Where((candidate) => String.Equals(dataSet.Name, candidate.GetParentDataSetName(), StringComparison.InvariantCultureIgnoreCase)))
				{
					// Nested data sets are found by the old parent name, ignoring case, and keep
					// their parent field name; the parent itself is renamed only afterwards.
					nestedDataSet.SetParentDataSet(newName, nestedDataSet.GetParentFieldName());
				}

				dataSet.Name = newName;
			}

			return true;
		}

		/// <summary>
		/// Compares two reports content placeholders
		/// </summary>
		/// <param name="sourceReport"></param>
		/// <param name="targetReport"></param>
		/// <returns></returns>
		internal static bool ComparePlaceHolders(Report sourceReport, Report targetReport)
		{
			// Sections are compared pairwise by index, and within each one the header, body and
			// footer placeholder names must match, ignoring order and case.
			if (sourceReport.ReportSections.Count != targetReport.ReportSections.Count)
				return false;
			for (int sectionIndex = 0; sectionIndex < sourceReport.ReportSections.Count; sectionIndex++)
			{
				// A section without a Page gives null here, which GetContentPlaceHolderNames turns
				// into an empty list.
				List<string> sourceHeaderNames = GetContentPlaceHolderNames(sourceReport.ReportSections[sectionIndex].Page?.PageHeader);
				List<string> targetHeaderNames = GetContentPlaceHolderNames(targetReport.ReportSections[sectionIndex].Page?.PageHeader);
				bool headersEqual = ListsAreEqual(sourceHeaderNames, targetHeaderNames);

				List<string> sourceBodyNames = GetContentPlaceHolderNames(sourceReport.ReportSections[sectionIndex].Body);
				List<string> targetBodyNames = GetContentPlaceHolderNames(targetReport.ReportSections[sectionIndex].Body);
				bool bodiesEqual = ListsAreEqual(sourceBodyNames, targetBodyNames);

				List<string> sourceFooterNames = GetContentPlaceHolderNames(sourceReport.ReportSections[sectionIndex].Page?.PageFooter);
				List<string> targetFooterNames = GetContentPlaceHolderNames(targetReport.ReportSections[sectionIndex].Page?.PageFooter);
				bool footersEqual = ListsAreEqual(sourceFooterNames, targetFooterNames);
				if (!headersEqual || !bodiesEqual || !footersEqual)
					return false;
			}
			return true;
		}

		private static List<string> GetContentPlaceHolderNames(IReportComponentContainer container)
		{
			List<string> names = new List<string>();
			// A null container or a null component collection gives an empty list, never null.
			if ((container != null ? container.Components : null) == null)
				return names;

			foreach (var component in container.Components)
			{
				var customItem = component as CustomReportItem;
				if (customItem != null)
				{
					// The Type comparison ignores case, so "contentplaceholder" also counts.
					if (String.Compare("ContentPlaceHolder", customItem.Type, true, CultureInfo.InvariantCulture) == 0)
					{
						names.Add(customItem.Name);
					}
				}

				// Nested containers are searched recursively, so placeholders inside other items
				// join the same header, body or footer list.
				if (component is IReportComponentContainer)
				{
					List<string> nestedNames = GetContentPlaceHolderNames(component as IReportComponentContainer);
					names.AddRange(nestedNames);
				}
			}
			return names;
		}

		/// <summary>
		/// Are equivalent lists
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		private static bool ListsAreEqual(List<string> first, List<string> second)
		{
			if (first == null && second == null)
				return true;
			if (first == null || second == null)
				return false;

			// Both lists are sorted in place before the comparison, so the callers' lists are
			// reordered; ["b","A"] and ["a","B"] both sort to A, b order and compare equal.
			if (first.Count != second.Count)
				return false;

			// order does not matter
			first.Sort(StringComparer.InvariantCultureIgnoreCase);
			second.Sort(StringComparer.InvariantCultureIgnoreCase);

			// compare element by element
			return first.SequenceEqual(second, StringComparer.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Reload report
		/// </summary>
		/// <param name="fullName"></param>
		/// <param name="pageReport"></param>
		/// <param name="designer"></param>
		/// <param name="loadDocument"></param>
		private static void Reload(string fullName, PageReport pageReport, Designer designer, Action<ReportDocument> loadDocument)
		{
			string reportName = pageReport.Report.Name;
			// The report is round-tripped through its serialized text, encoded as UTF-8, so the
			// designer reloads it as a fresh document that carries the new master reference.
			string content = ReportConverter.SaveToString(pageReport);

			using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
			{
				ReportDocument document = new ReportDocument(designer.DesignerHost, reportName, stream);
				if (!String.IsNullOrEmpty(fullName))
					document.FullName = fullName;
				// loadDocument is the caller's hook for opening the document, and the layout
				// change notification follows it; the cast requires designer to implement
				// IARDesignerService.
				loadDocument(document);

				((IARDesignerService)designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
			}
		}

		private static Report GetNewMasterReport(string path)
		{
			try
			{
				// Any exception while reading the file is caught, and null is returned to
				// SetMasterReport instead.
				GrapeCity.ActiveReports.PageReport pageReport = new PageReport(new FileInfo(path));
				return pageReport.Report;
			}
			catch (System.Exception)
			{
			}
			return null;
		}
	}
}
