/*
 * Groups the chart's no-rows text with its color, font and text-decoration style entries, so they
 * appear as one sub-object in the chart's properties.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	/// <summary>
	/// Represents a designer for a model hierarchy object that manages its own properties.
	/// </summary>
	sealed class NoRowsDesigner : ItemDesignerBase<Chart>
	{
		public NoRowsDesigner(Chart model) : base(model)
		{
			// The chart's NoRows value is shown under the display name "Text".
			ComponentProperty(m => m.NoRows, Categories.Appearance, new DisplayNameAttribute("Text"));
			Style = new StyleDesignerEx(model.Style, new[] {
				Styles.Color,
				Styles.Font,
				Styles.TextDecoration,
			});

			// Style must be assigned before its entries are merged into this designer.
			GrabProperties(Style);
		}

		public StyleDesignerEx Style { get; }
	}
}
