using System;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public static class IReportExtensions
	{
		/// <summary>
		/// Set custom evaluation banner.
		/// </summary>
		/// <param name="report">Report to set custom evaluation banner for.</param>
		/// <param name="banner">Banner.</param>
		public static void SetCustomEvaluationBanner(this IReport report, EvaluationBannerSettings banner)
		{
			// Only Professional-licensed reports accept a custom banner; any other level throws.
			if (report.LicenseLevel == LicenseLevel.Professional)
			{
				((RenderedReport)report).CustomEvaluationMessage = banner.Text;
				// Empty color and null font keep the report's existing values; text and position
				// are always overwritten.
				if (!banner.Color.IsEmpty)
				{
					((RenderedReport)report).CustomEvaluationMessageColor = banner.Color;
				}
				if (banner.Font != null)
				{
					((RenderedReport)report).CustomEvaluationMessageFont = banner.Font;
				}

				((RenderedReport)report).EvaluationPosition = banner.Position;
			}
			else
			{
				throw new Exception("Custom Evaluation Banner is available only for Professional Edition");
			}
		}

		/// <summary>
		/// Checks if given report has any delayed content.
		/// </summary>
		/// <param name="report">Report to check for delayed content.</param>
		/// <returns></returns>
		public static bool HasDelayedContent(this IReport report)
		{
			// Any numbering style counts as delayed content even when no report item is delayed.
			if (HasNumberingStyle(report))
			{
				return true;
			}

			return HasDelayedContent(report, DelayedContentChecker.HasDelayedContent);
		}

		/// <summary>
		/// Determines if this report has delayed styles.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns></returns>
		public static bool HasDelayedStyle(this IReport report)
		{
			return HasDelayedContent(report, DelayedContentChecker.HasDelayedStyle);
		}

		/// <summary>
		/// Determines if this report has delayed visibility.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns></returns>
		public static bool HasDelayedVisibility(this IReport report)
		{
			return HasDelayedContent(report, DelayedContentChecker.HasDelayedVisibility);
		}

		/// <summary>
		/// Determines if this report has delayed PageName.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns></returns>
		public static bool HasDelayedPageName(this IReport report)
		{
			return HasDelayedContent(report, DelayedContentChecker.HasDelayedPageName);
		}

		/// <summary>
		/// Determines if this report has delayed values.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns></returns>
		[Obsolete("To be removed.")]
		public static bool HasDelayedValue(this IReport report)
		{
			// ReportBase answers from its own flag and skips the item scan.
			var result = report as ReportBase;
			if (result != null)
			{
				return result.HasDelayedValues;
			}

			return HasDelayedContent(report, DelayedContentChecker.HasDelayedValue);
		}

		/// <summary>
		/// Determines if this report has <see cref="NumberingStyle"/>.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <returns>True, if report has <see cref="NumberingStyle"/>.</returns>
		public static bool HasNumberingStyle(this IReport report)
		{
			// Checks levels 0..8; the first level with a style other than None returns true.
			for (var i = 0; i < 9; i++)
			{
				var numberingStyle = ReportExtensions2.GetLevelNumberingStyle(report, i);
				if (numberingStyle != NumberingStyle.None)
				{
					return true;
				}
			}

			return false;
		}

		private static bool HasDelayedContent(this IReport report, Func<ReportItem, bool> condition)
		{
			// Reports that are not RenderedReport, or have no definition, are reported as having
			// no delayed content.
			if (report is RenderedReport renderedReport && renderedReport.Definition != null)
			{
				return DelayedContentChecker.CheckAllReportItems(renderedReport.Definition, renderedReport.ResourceLocator, condition);
			}

			return false;
		}
	}
}
