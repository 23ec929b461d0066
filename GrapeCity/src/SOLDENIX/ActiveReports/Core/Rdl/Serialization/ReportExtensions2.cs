/*
 * Copies a report definition's properties and collections onto another Report, and runs the report
 * item transformation on such a copy. TransformReportItems builds a fresh Report, fills it through
 * CopyFrom, and hands that copy to ReportItemsTransformer, returning its per-item log entries.
 */
using System;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ReportExtensions2
	{
		/// <summary>
		/// Overwrites pageReport with report's values. Each collection is cleared before being
		/// refilled, so the target ends with exactly the source's items rather than a merge of
		/// both. Both arguments must be non-null.
		/// </summary>
		internal static void CopyFrom(this Report pageReport, Report report)
		{
			if (pageReport == null) throw new ArgumentNullException("pageReport");
			if (report == null) throw new ArgumentNullException("report");

			pageReport.Author = report.Author;
			pageReport.AutoRefresh = report.AutoRefresh;

			pageReport.ReportSections.Clear();
			pageReport.ReportSections.AddRange(report.ReportSections);

			pageReport.Body = report.Body;
			pageReport.BottomMargin = report.BottomMargin;
			pageReport.Classes.Clear();
			pageReport.Classes.AddRange(report.Classes);
			pageReport.Code = report.Code;

			pageReport.CodeModules.Clear();
			foreach (var cm in report.CodeModules)
				pageReport.CodeModules.Add(cm);

			pageReport.CollateBy = report.CollateBy;
			pageReport.ConsumeContainerWhitespace = report.ConsumeContainerWhitespace;
			pageReport.Custom = report.Custom;

			pageReport.CustomProperties.Clear();
			pageReport.CustomProperties.AddRange(report.CustomProperties);

			pageReport.DataElementName = report.DataElementName;
			pageReport.DataElementStyle = report.DataElementStyle;
			pageReport.DataSchema = report.DataSchema;

			pageReport.DataSets.Clear();
			pageReport.DataSets.AddRange(report.DataSets);

			pageReport.DataSources.Clear();
			pageReport.DataSources.AddRange(report.DataSources);

			pageReport.DataTransform = report.DataTransform;
			pageReport.Description = report.Description;
			// The target's existing DocumentMap object is kept, and its Source, NumberingStyle and
			// Levels are set from the source's. This means report.DocumentMap must be non-null.
			pageReport.DocumentMap.Source = report.DocumentMap.Source;
			pageReport.DocumentMap.NumberingStyle = report.DocumentMap.NumberingStyle;

			pageReport.DocumentMap.Levels.Clear();
			pageReport.DocumentMap.Levels.AddRange(report.DocumentMap.Levels);

			pageReport.EmbeddedImages.Clear();
			foreach (var ei in report.EmbeddedImages)
				pageReport.EmbeddedImages.Add(ei);

			pageReport.EmbeddedStyleSheets.Clear();
			pageReport.EmbeddedStyleSheets.AddRange(report.EmbeddedStyleSheets);

			pageReport.InteractiveHeight = report.InteractiveHeight;
			pageReport.InteractiveWidth = report.InteractiveWidth;
			// Language is the one value that is not overwritten with null: when the source has
			// none, the target keeps its own.
			pageReport.Language = report.Language ?? pageReport.Language;

			pageReport.Layers.Clear();
			pageReport.Layers.AddRange(report.Layers);

			pageReport.LeftMargin = report.LeftMargin;
			pageReport.MasterReport = report.MasterReport;
			pageReport.Name = report.Name;
			pageReport.PageFooter = report.PageFooter;
			pageReport.PageHeader = report.PageHeader;
			pageReport.PageHeight = report.PageHeight;
			pageReport.PageWidth = report.PageWidth;
			pageReport.PaperOrientation = report.PaperOrientation;

			pageReport.ReportParameters.Clear();
			foreach (var rp in report.ReportParameters)
				pageReport.ReportParameters.Add(rp);

			pageReport.RightMargin = report.RightMargin;
			pageReport.StartPageNumber = report.StartPageNumber;
			pageReport.StyleSheetSource = report.StyleSheetSource;
			pageReport.StyleSheetValue = report.StyleSheetValue;
			pageReport.ThemeUri = report.ThemeUri;

			pageReport.Themes.Clear();
			foreach (var t in report.Themes)
				pageReport.Themes.Add(t);

			pageReport.TopMargin = report.TopMargin;
			pageReport.Width = report.Width;
		}

		/// <summary>
		/// Null throws. Otherwise Transform receives a new Report rather than the argument, so the
		/// argument's own collection objects are not the ones handed to the transformer. Returns
		/// the entries array from Transform.
		/// </summary>
		internal static TransformationInfoEntry[] TransformReportItems(this Report report)
		{
			if (report == null) throw new ArgumentNullException("report");

			var rep = new Report();
			rep.CopyFrom(report);
			return ReportItemsTransformer.Transform(rep);
		}
	}
}
