/*
 * Provides the property-grid designer for a series marker, exposing its border, background,
 * visibility, size, shape and opacities. Before the border designer is built, the constructor
 * writes explicit defaults into the marker's style wherever border width or border style is still
 * inherited. Because these defaults are written to the model, they persist even if the user never
 * opens the border settings. Opacity and BorderOpacity use a percentage converter for display and
 * entry.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Marker = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Marker;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class DataSeriesMarkerDesigner : ItemDesignerBase<Marker>
	{
		/// <summary>
		/// The plot the marker belongs to, stored for consumers of this designer.
		/// </summary>
		public Plot Plot
		{
			get;
			private set;
		}

		public DataSeriesMarkerDesigner(Marker marker, Plot plot) : base(marker)
		{
			Plot = plot;

			// An inherited width is replaced with 1pt; a value the user has already set is left
			// unchanged.
			if (marker.Style.BorderWidth.Default.IsInheritedValue())
				marker.Style.BorderWidth.Default = ExpressionInfo.FromString("1pt");
			// An inherited border style becomes None, so a new marker shows no border even though
			// its width is 1pt.
			if (marker.Style.BorderStyle.Default.IsInheritedValue())
				marker.Style.BorderStyle.Default = ExpressionInfo.FromString("None");
			// The defaults are applied first, so this designer reads the explicit values from the
			// style.
			Border = new LineStyleDesigner(marker.Style, false);
			AddProperty(this, x => x.Border, Categories.Appearance, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Border_DisplayName), new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Border_Description));

			// Only background colour is taken from the marker style, and it is lifted to the top
			// level of the grid.
			GrabProperties(new StyleDesigner(marker.Style, new[] { Styles.BackgroundColor }, false));

			AddProperty(Component, x => x.Visible, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Visible_DisplayName), new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Visible_Description));
			AddProperty(marker, x => x.Size, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Size_DisplayName), new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Size_Description));
			AddProperty(marker, x => x.Shape, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Shape_DisplayName), new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Shape_Description));
			// Opacity gets no display name or description, unlike the other marker properties.
			AddProperty(marker, x => x.Opacity, new TypeConverterAttribute(typeof(PercentageValueConverter)));
			AddProperty(marker, x => x.BorderOpacity, new TypeConverterAttribute(typeof(PercentageValueConverter)), new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_BorderOpacity_DisplayName), new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_BorderOpacity_Description));
		}

		public LineStyleDesigner Border
		{
			get;
			private set;
		}
	}
}
