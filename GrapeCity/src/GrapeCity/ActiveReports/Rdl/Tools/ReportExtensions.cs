using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Rdl.Persistence;
using System.Xml.Schema;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
	public static class ReportExtensions
	{
		public static string ToRdlString(
			this Report report,
			ResourceLocator resourceLocator,
			IReportComponentFactory reportComponentFactory = null,
			bool IsSnapShotFilter = false)
		{
			// The whole report is buffered in memory and returned as one string, indented with
			// single tabs.
			var sw = new StringWriter();
			var xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;
			xw.Indentation = 1;
			xw.IndentChar = '\t';
			report.SaveRdl(xw, resourceLocator, IsSnapShotFilter);
			return sw.ToString();
		}

		public static void SaveRdl(this Report report, XmlWriter writer, ResourceLocator resourceLocator,
			bool isSnapShotFilter = false)
		{
			if (writer == null)
			{
				// The reported parameter name is "xmlWriter", not the actual parameter name
				// "writer".
				throw new ArgumentNullException("xmlWriter");
			}
			var filter = new PersistenceFilter(ReportComponentFactory.Instance, report, resourceLocator, null, isSnapShotFilter);
			filter.SerializeRoot(report, writer);
		}

		/// <summary>Creates report copy.</summary>
		/// <remarks>
		/// Maintenance note. A similar method <see cref="ReportItemExtensions.Clone{TItem}"/>
		/// used to exist where index used to be stored in XmlReader. It looked a rather uncommon
		/// approach, hence used something else instead. You might consider resurrecting it if you see 
		/// some performance issue with this method.
		/// </remarks>
		public static Report Copy(this Report report, ResourceLocator resourceLocator)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				// The stream must stay open after the writer is disposed, because it is rewound
				// and read back below.
				settings.CloseOutput = false;
				using (XmlWriter xmlWriter = XmlWriter.Create(ms, settings))
				{
					// Disposing the writer flushes the buffered markup into the stream before it
					// is rewound.
					report.SaveRdl(xmlWriter, resourceLocator);
				}
				// Rewinds to the start, or the reader would begin at the end of the written data
				// and read nothing.
				ms.Position = 0;
				using (StreamReader sr = new StreamReader(ms))
				{
					return PersistenceFilter.DeserializeRoot(sr, resourceLocator);
				}
			}
		}

		/// <summary>
		/// Merges the page headers, page footers, and report items of the parent report with the current report.
		/// </summary>
		/// <param name="report">The current report instance that serves as the base for the merge operation.</param>
		/// <param name="resourceLocator">An instance of <see cref="ResourceLocator"/> used to locate external resources required for the merge operation.</param>
		/// <param name="masterContentService">IMasterContentService interface</param>
		/// <returns>A new instance of <see cref="Report"/> containing the merged content.</returns>
		/// <remarks>
		/// This method ensures that the page headers, footers, and report items from the parent report are incorporated into the current report,
		/// allowing for a unified layout. If a section in the parent report uses a name that is already in use in the current report, it is
		/// renamed with a unique name by appending a digit at the end.
		///
		/// The expressions in merged items are modified to reference `.Parent` objects and to invoke 
		/// custom code functions with the current report name as an argument.
		/// The references to <c>Globals.ReportParameters</c> are changed from <c>Globals</c> to <c>Report</c> object.
		/// Also, the references to <c>Report.CustomCode</c> are changed to <c>[@CurrentReportName].CustomCode</c>.   
		/// </remarks>
		public static Report MergeWithMaster(this Report report, ResourceLocator resourceLocator, IMasterContentService masterContentService = null)
		{
			var filter = new PersistenceFilter(ReportComponentFactory.Instance, report, resourceLocator, masterContentService);
			return filter.MergeWithMaster();
		}

		public static Report FromString(string rdlText, ResourceLocator resourceLocator = null)
		{
			using (StringReader sr = new StringReader(rdlText))
			{
				// Falls back to a default resource locator when none is given, so deserialization
				// always has one.
				return PersistenceFilter.DeserializeRoot(sr, resourceLocator ?? new DefaultResourceLocator());
            }
		}

		/// <summary>
		/// This method is for sorting all ReportItems in report by their location (top descending & left ascending)
		/// </summary>
		public static void PreSortReport(this Report report)
		{
			PreSortContainer(report.PageHeader);
			PreSortContainer(report.Body);
			PreSortContainer(report.PageFooter);
		}

		/// <summary>
		/// Returns false only for a null container and true otherwise, even when it has no items. A
		/// false result is how the loop below tells a non-container item apart, so it can then
		/// check whether that item is a fixed page.
		/// </summary>
		private static bool PreSortContainer(IRdlContainer container)
		{
			if (container == null)
				return false;

			var items = container.ReportItems;
			if (items == null)
				return true;

			container.SortReportItems();
			foreach (var reportItem in items)
			{
				// Nested containers are sorted recursively; an item that is not a container is
				// checked for being a fixed page, and each of its pages is sorted.
				if (!PreSortContainer(reportItem as IRdlContainer))
				{
					FixedPage fixedpage = reportItem as FixedPage;
					if (fixedpage != null)
					{
						foreach (Page page in fixedpage.Pages)
						{
							PreSortContainer(page);
						}
					}
				}
			}
			return true;
		}

		public static IEnumerable<ReportItem> GetAllReportItems(this Report report)
		{
			return ReportItemExtensions2.AllReportItems(report);
		}

		public static IEnumerable<ReportItem> GetSelfAndAllDescendants(this ReportItem reportItem)
		{
			return ReportItemExtensions2.SelfAndDescendants(reportItem);
		}

		public static void Upgrade(this Report report)
		{
			// Builds one default section from the report-level body, page, margins and size, so a
			// report with no sections still keeps its layout.
			if (report.ReportSections.Count == 0) //upgrade report from RDL schema 2008, which does not contain any ReportSection object
			{
				var section = new ReportSection()
				{ //create default report section based on report object
					Name = "ReportSection1",
					Body = report.Body,
					Width = report.Width,
					Page = {
						PaperOrientation = report.PaperOrientation,
						Columns = report.Body.Columns,
						ColumnSpacing = report.Body.ColumnSpacing,
						PageFooter = report.PageFooter,
						PageHeader = report.PageHeader,
						LeftMargin = report.LeftMargin,
						TopMargin = report.TopMargin,
						RightMargin = report.RightMargin,
						BottomMargin = report.BottomMargin,
						PageWidth = report.PageWidth,
						PageHeight = report.PageHeight
					}
				};
				report.ReportSections.Add(section);
			}
			// These are cleared even when sections already existed, so the report-level body,
			// header and footer are always dropped after an upgrade.
			report.Body = null;
			report.PageFooter = null;
			report.PageHeader = null;
		}

		public static void Downgrade(this Report report)
		{
			// Only the first section is kept; any others are discarded when the collection is
			// replaced.
			if (report.ReportSections.Count > 0) //downgrade report from RDL schema 2010, use first report section as default serialization object, for schema 2008
			{
				var section = report.ReportSections.FirstOrDefault();
				report.ReportSections = new ReportSectionsCollection();
				report.Body = section.Body;
				report.Body.Columns = section.Page.Columns;
				report.Body.ColumnSpacing = section.Page.ColumnSpacing;
				report.Width = section.Width;
				report.PageFooter = section.Page.PageFooter;
				report.PageHeader = section.Page.PageHeader;
				report.LeftMargin = section.Page.LeftMargin;
				report.RightMargin = section.Page.RightMargin;
				report.TopMargin = section.Page.TopMargin;
				report.BottomMargin = section.Page.BottomMargin;
				// An undefined page size is not copied, so the report keeps its current width or
				// height.
				if (!section.Page.PageWidth.IsUndefined)
					report.PageWidth = section.Page.PageWidth;
				if (!section.Page.PageHeight.IsUndefined)
					report.PageHeight = section.Page.PageHeight;
			}
		}
	}
}
