using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
	/// <summary>
	/// Represents a plot labels designer.
	/// </summary>
	internal class PlotLabelsDesigner : ItemDesignerBase<PlotConfig>
	{
		/// <summary>
		/// Gets or sets the parent Plot object for this object.
		/// </summary>
		public Plot Parent;

		/// <summary>
		/// Initializes this plot labels designer with the given PlotConfig object.
		/// </summary>
		/// <param name="x">Object to create designer around</param>
		/// <param name="parent">Plot object that contains this plot</param>
		public PlotLabelsDesigner(PlotConfig x, Plot parent) : base(x)
		{
			Parent = parent;

			// The label text template is edited with the expression editor and shown through the
			// chart template converter.
			AddProperty(x.Text, t => t.Template,
				new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
				new TypeConverterAttribute(typeof(DvChartTemplateConverter)));

			Style = new StyleDesignerEx(x.Text.Style, new Styles[]
			{
				Styles.BackgroundColor,
				Styles.Color,
				Styles.Font,
				Styles.TextDecoration
			});
			GrabProperties(Style);

			// Border and Style both wrap x.Text.Style, so border edits and colour or font edits
			// change the same style object.
			Border = new LineStyleDesigner(x.Text.Style, false, false, false);
			AddProperty(this, y => y.Border);

			// The connecting line designer also exposes LinePosition, which sits on x.Text and not
			// on the line style, so it appears in the grid under Line.
			this.Line = new LineStyleDesigner(x.Text.ConnectingLine, false, false, false);
			Line.AddProperty(x.Text, l => l.LinePosition);
			AddProperty(this, y => y.Line,
				new DescriptionAttribute(Ddr.Resources.PropertyDvChartLabelsConnectingLineDescription),
				new DisplayNameAttribute(Ddr.Resources.PropertyDvChartLabelsConnectingLine)
			);

			// Offset, overlap handling and position are read and written directly on the label
			// text settings.
			AddProperty(x.Text, y => y.Offset,
				new DescriptionAttribute(Ddr.Resources.PropertyPlotLabelOffestDescription)
			);
			AddProperty(x.Text, y => y.OverlappingLabels);
			AddProperty(x.Text, y => y.TextPosition);
		}

		/// <summary>
		/// Gets or sets Style style designer
		/// </summary>
		public StyleDesignerEx Style { get; }

		/// <summary>
		/// Gets or sets plot labels border style designer.
		/// </summary>
		public LineStyleDesigner Border { get; }

		/// <summary>
		/// Gets or sets plot labels line style designer.
		/// </summary>
		public LineStyleDesigner Line { get; }
	}
}
