/*
 * Exposes a chart's NoRows text under the display name "Text", plus the chart's own color, font
 * and text-decoration style properties, in one property grid.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class NoRowsDesigner : ItemDesignerBase<Core.ReportItems.Chart.Definition.Chart>
	{
		public NoRowsDesigner(Core.ReportItems.Chart.Definition.Chart chart) : base(chart)
		{
			ComponentProperty(m => m.NoRows, Categories.Appearance, new System.ComponentModel.DisplayNameAttribute("Text"));
			// The style comes from the chart viewed as a ReportItem, so edits change the chart's
			// style itself.
			Style = new StyleDesignerEx(((ReportItem)chart).Style, Styles.Color, Styles.Font, Styles.TextDecoration);
			GrabProperties(Style);
		}

		public StyleDesignerEx Style { get; }
	}
}
