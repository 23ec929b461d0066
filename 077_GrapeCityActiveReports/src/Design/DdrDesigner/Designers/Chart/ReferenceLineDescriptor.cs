/*
 * Exposes a chart's reference line to the property grid. Initialize binds Chart.ReferenceLine as
 * the styled part. Value and LegendLabel edit the line directly, while color, style and width go
 * through StyleDesigner's border properties. Commands come from the plain base chart-part list, so
 * every command answers UnsupportedCommand.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal.ChartInteractionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class ReferenceLineDescriptor : StyledPartDescriptor
	{
		#region implementation
		protected override void InitActionList()
		{
			// The base list is used rather than the area list, so background color and border
			// commands are also reported unsupported here.
			ActionLists.Add(new ChartPartActionList(this));
		}

		#endregion

		#region implementation

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts part, int i)
		{
			base.Initialize(chartDesigner, part, i);
			_realReferenceLine = Chart.ReferenceLine;
			// The line itself becomes the styled part, as the axis label descriptor does with its
			// axis.
			_realPart = _realReferenceLine;
		}
		#endregion

		#region properties

		[ShadowProperty("Color", "Color")]
		[Category("Appearance")]
		[TypeConverter(typeof(DefaultBorderColorConverter))]
		[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public BorderColorDesigner LineColor
		{
			// Each read wraps the computed style's border color in a new BorderColorDesigner. A
			// write passes the designer object to StyleDesigner.BorderColor.
			get { return new BorderColorDesigner(StyleDesigner.ComputedStyle.BorderColor); }
			set { StyleDesigner.BorderColor = value; }
		}

		[ShadowProperty("Value", "Value")]
		[Category("Appearance")]
		[TypeConverter(typeof(VariantExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Value
		{
			get { return _realReferenceLine.Value; }
			set
			{
				// An equal value skips both the write and the change notice.
				if (_realReferenceLine.Value != value)
				{
					_realReferenceLine.Value = value;
					RaiseComponentChanged();
				}
			}
		}


		[ShadowProperty("Style", "Style")]
		[Category("Appearance")]
		[TypeConverter(typeof(DefaultBorderStyleConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public BorderStyleDesigner BorderStyle
		{
			// Style and width follow the LineColor pattern: read from the computed border values,
			// write through StyleDesigner.
			get { return new BorderStyleDesigner(StyleDesigner.ComputedStyle.BorderStyle); }
			set { StyleDesigner.BorderStyle = value; }
		}

		[ShadowProperty("Width", "Width")]
		[Category("Appearance")]
		[TypeConverter(typeof(DefaultBorderWidthConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public BorderWidthDesigner Width
		{
			get { return new BorderWidthDesigner(StyleDesigner.ComputedStyle.BorderWidth); }
			set { StyleDesigner.BorderWidth = value; }
		}

		[ShadowProperty("LegendLabel", "LegendLabel")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LegendLabel
		{
			get { return _realReferenceLine.LegendLabel; }
			set
			{
				// String inequality compares contents, so assigning the same text again raises no
				// change.
				if (_realReferenceLine.LegendLabel != value)
				{
					_realReferenceLine.LegendLabel = value;
					RaiseComponentChanged();
				}
			}
		}
		#endregion

		private ReferenceLine _realReferenceLine;
	}
}
