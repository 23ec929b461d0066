using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Design;
using System.ComponentModel;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	///<exclude/>
	/// <summary>
	/// Implements the methods and properties for adding, modifying, and using 
	/// plot areas in a chart report item.
	/// </summary>
	/// <seealso cref="DvChartDesigner"/>
	internal partial class PlotAreaDesigner : ItemDesignerBase<PlotArea>, IReportItemChild
	{

		#region initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="PlotAreaDesigner"/> class
		/// using the specified <see cref="PlotArea"/> object,
		/// <see cref="ReportItem"/> object, and 
		/// chart designer <see cref="DvChartDesigner"/> object. 
		/// </summary>
		/// <param name="area">
		/// The <see cref="PlotArea"/> containing settings for this plot.
		/// </param>
		/// <param name="parent">
		/// The parent <see cref="ReportItem"/> of the plot area.
		/// </param>
		/// <param name="chartDesigner">
		/// A <see cref="DvChartDesigner"/> containing the object properties.
		/// </param>
		public PlotAreaDesigner(PlotArea area, ReportItem parent, DvChartDesigner chartDesigner)
			: base(area)
		{
			// Parent must be set before the axes collection is built, because the collection
			// receives it.
			Parent = parent;
			// The border edits the plot area's own style object, so changes made through the
			// designer write straight to the area.
			this.Border = new LineStyleDesigner(area.Style, false, false, false);
			AddProperty(this, c => c.Border, Categories.Appearance);
			// Only the background color is taken from the style here; GrabProperties lifts it to a
			// top-level property of this designer.
			BackgroundColor = new StyleDesigner(area.Style, new[] { Styles.BackgroundColor });
			GrabProperties(BackgroundColor);
			// The axes collection wraps the area's own axis list, so edits made in the collection
			// editor change the area's axes.
			Axes = new AxesCollection(area.Axes, Parent, chartDesigner);
			AddProperty(this,
				c => c.Axes,
				Categories.Common,
				new EditorAttribute(typeof(AxesCollectionEditor), typeof(UITypeEditor)),
				new DisplayNameAttribute(Resources.Ddr.Resources.PlotAreaDesigner_Axes_DisplayName),
				new DescriptionAttribute(Resources.Ddr.Resources.PlotAreaDesigner_Axes_Description));

			// Padding also works on the area's style; it shows as default while it equals
			// PaddingDesigner.DefaultPadding.
			this.Padding = new PaddingDesigner(area.Style);
			AddProperty(this,
				c => c.Padding
				, Categories.Appearance
				, new DefaultValueAttribute(PaddingDesigner.DefaultPadding)
				, new TypeConverterAttribute(typeof(PaddingItemDesignerConverter))
				);
		}
		#endregion

	}
}
