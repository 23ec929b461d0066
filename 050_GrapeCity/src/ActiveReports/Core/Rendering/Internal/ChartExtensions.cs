/*
 * Chart helpers that format a value for display through the rendering context's text layout and
 * formatting services. They also sort chart types into pie-like and price-change groups; the
 * pie-like group decides how data point definitions are indexed.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using ActionType = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ChartExtensions
	{
		public static string FormatString(this Chart chart, object value)
		{
			// Null and DBNull become an empty string, and an expression evaluation error becomes
			// localized text from the chart's ILocalizedTextService.
			if (value == null || value is System.DBNull)
			{
				return string.Empty;
			}

			if (value is GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError)
			{
				return ((ILocalizedTextService)chart.GetService(typeof(ILocalizedTextService))).GetLocalizedText("ExpressionEvaluationErrorMessage");
			}

			var textLayoutService = (ITextLayoutService)chart.RenderingContext.GetService(typeof(ITextLayoutService));
			if (textLayoutService == null)
			{
				// Without a text layout service, the value's own ToString is used.
				return value.ToString();
			}

			// Formats with an empty format string, using the formatting service that the text
			// layout service provides for this chart.
			var formattingService = (IFormattingService)textLayoutService.GetTextLayoutService(chart);
			return formattingService.Format(value, string.Empty);
		}

		internal static bool IsPieFunnelOrPyramid(this ChartType type)
		{
			// Pie and doughnut count as pie-like, and so do funnel and pyramid.
			if (type.IsPieDoughnutChart())
			{
				return true;
			}

			return type == ChartType.Funnel || type == ChartType.Pyramid;
		}

		public static bool IsPieDoughnutChart(this ChartType type)
		{
			return type == ChartType.Pie || type == ChartType.Doughnut;
		}

		public static bool IsPriceChangeChart(this ChartType type)
		{
			return type == ChartType.ThreeLineBreak ||
				   type == ChartType.Kagi ||
				   type == ChartType.PointAndFigure ||
				   type == ChartType.Renko;
		}
	}
}
