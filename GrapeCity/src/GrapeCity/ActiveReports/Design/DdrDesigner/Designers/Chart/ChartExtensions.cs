/*
 * Reads and writes a chart's "DisplayTypeSelector" custom property, and tells which chart types
 * are mixable. The setter checks the getter first, so it only edits the chart's property list when
 * visibility actually changes.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal static class ChartExtensions

	{

		const string DisplayTypeSelectorProperty = "DisplayTypeSelector";
		/// <summary>
		/// Returns true only when the property exists, its value is an ExpressionInfo, and that
		/// expression text converts to true with invariant culture, e.g. "True"; a missing property
		/// gives false, and text such as "yes" makes Convert.ToBoolean throw.
		/// </summary>
		public static bool DisplayTypeSelector(this PageReportModel.Chart chart)
		{
			var displayTypeSelector = chart.Properties.Cast<PageReportModel.Property>().FirstOrDefault(pr => pr.Name == DisplayTypeSelectorProperty);
			if(displayTypeSelector != null)
			{
				if (displayTypeSelector.Value is ExpressionInfo exprInfo)
				{
					return System.Convert.ToBoolean(exprInfo.Expression, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return false;
		}

		public static void SetTypeSelectorVisibility(this PageReportModel.Chart chart, bool visible)
		{
			if(visible == chart.DisplayTypeSelector())
			{
				return;
			}

			// Any existing entry is removed first, so hiding leaves no property at all and showing
			// never leaves two entries.
			var displayTypeSelector = chart.Properties.Cast<PageReportModel.Property>().ToList().FindIndex(pr => pr.Name == DisplayTypeSelectorProperty);
			if(displayTypeSelector >= 0)
			{
				chart.Properties.RemoveAt(displayTypeSelector);
			}
			if(visible)
			{
				chart.Properties.Add(new PageReportModel.Property(DisplayTypeSelectorProperty, "true"));

			}


		}
	}

	internal static class ChartTypeExtensions
	{
		/// <summary>
		/// True for Bar, Line and Area; every other chart type gives false.
		/// </summary>
		public static bool IsMixable(this PageReportModel.ChartType type)
		{
			if (type == PageReportModel.ChartType.Bar || type == PageReportModel.ChartType.Line || type == PageReportModel.ChartType.Area)
			{
				return true;
			}
			return false;
		}
	}
}
