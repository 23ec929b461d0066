/*
 * Provides the property-grid designer for a chart data label, exposing its value, placement,
 * connecting line, border and text style. The constructor registers the label's own properties,
 * then builds child designers. Border and Style both wrap the same label.Style object, so an edit
 * made through either one changes the same style settings. The line designer wraps
 * ConnectingLineStyle and also carries the label's LinePosition, so both appear under one nested
 * Line entry.
 */
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class DataSeriesLabelDesigner : ItemDesignerBase<DataLabel>, IReportItemChild
	{
		/// <summary>
		/// The report item that owns the chart, kept for the IReportItemChild contract.
		/// </summary>
		public ReportItem Parent
		{
			get;
			private set;
		}

		public DataSeriesLabelDesigner(DataLabel label, ReportItem parent) : base(label)
		{
			// The label is assigned to Component here as well as being passed to the base
			// constructor.
			Component = label;
			Parent = parent;

			// Value is listed under the Data category, while the remaining label settings go under
			// Appearance.
			ComponentProperty(x => x.Value, Categories.Data, new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Value_Description));
			Attributes.Get<TypeConverterAttribute>(typeof(FieldsListVariantExpressionInfoConverter));

			ComponentProperty(x => x.TextPosition, Categories.Appearance, new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_TextPosition_DisplayName), new DescriptionAttribute(Resources.DataSeriesLabelDesigner_TextPosition_Description));
			ComponentProperty(x => x.Offset, Categories.Appearance, new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Offset_DisplayName), new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Offset_Description));

			// LinePosition belongs to the label, not to ConnectingLineStyle, but it is attached to
			// the line designer so it is edited together with the line settings.
			Line = new ChartLineDesigner(label.ConnectingLineStyle, false);
			Line.AddProperty(label, x => x.LinePosition, new DisplayNameAttribute(Resources.LineStyleDesigner_LinePosition_DisplayName), new DescriptionAttribute(Resources.LineStyleDesigner_LinePosition_Description));
			AddProperty(this, x => x.Line, Categories.Appearance, new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Line_DisplayName), new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Line_Description));

			// This wraps the same label.Style that the Style designer below wraps, so border edits
			// and text or background edits change one shared style.
			Border = new LineStyleDesigner(label.Style, false);
			AddProperty(this, x => x.Border, Categories.Appearance, new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Border_DisplayName), new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Border_Description));

			// Only background colour, colour, font, text decoration and format are exposed, and
			// GrabProperties lifts them to the top level instead of a nested entry.
			Style = new StyleDesignerEx(label.Style, Styles.BackgroundColor, Styles.Color, Styles.Font, Styles.TextDecoration, Styles.Format);
			GrabProperties(Style);
		}

		/// <summary>
		/// Nested designer for the label's border, backed by label.Style.
		/// </summary>
		public LineStyleDesigner Border
		{
			get;
			private set;
		}

		/// <summary>
		/// Nested designer for the connecting line, including the label's LinePosition.
		/// </summary>
		public ChartLineDesigner Line
		{
			get;
			private set;
		}

		public StyleDesignerEx Style
		{
			get;
			private set;
		}
	}
}
