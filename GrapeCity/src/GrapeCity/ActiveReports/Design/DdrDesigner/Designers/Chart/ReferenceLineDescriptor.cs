using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Rpt = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class ReferenceLineDescriptor : StyledPartDescriptor
	{
		/// <summary>
		/// Cached at Initialize so the Value and LegendLabel accessors reach the reference line
		/// without going back through the chart each time.
		/// </summary>
		private ReferenceLine _realReferenceLine;

		protected override void InitActionList()
		{
			ActionLists.Add(new ChartPartActionList(this));
		}

		/// <summary>
		/// To initialize member fileds at start part's edit time.
		/// </summary>
		/// <param name="designer">ChartDesigner comtain RptChart.</param>
		/// <param name="partType">Current edit part's type.</param>
		/// <param name="index">Current part's index in Axis(used for Y axis).</param>		
		internal override void Initialize(ChartDesigner designer, GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerController.ChartParts partType, int index)
		{
			base.Initialize(designer, partType, index);
			// Must run after base.Initialize, which is what sets up Chart; _realPart then points
			// the shared styled-part logic at the same reference line.
			_realReferenceLine = Chart.ReferenceLine;
			_realPart = _realReferenceLine;
		}

		/// <summary>
		/// Gets or sets reference line color.
		/// </summary>
		/// <value>
		/// The reference line color.
		/// </value>
		[ShadowProperty("Color", "Color")]
		[Category("Appearance")]
		[TypeConverter(typeof(DefaultBorderColorConverter))]
		[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
		public BorderColorDesigner LineColor
		{
			// Returns the computed style rather than the raw one, so the grid shows the effective
			// color even when none is set on this line.
			get { return new BorderColorDesigner(StyleDesigner.ComputedStyle.BorderColor); }
			set { StyleDesigner.BorderColor = value; }
		}

		/// <summary>
		/// Gets or sets reference line value.
		/// </summary>
		/// <value>
		/// The reference line value.
		/// </value>
		[ShadowProperty("Value", "Value")]
        [Category("Appearance")]
		[TypeConverter(typeof(VariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value
		{
			get { return _realReferenceLine.Value; }
			set
			{
				// Only a real change is written and announced, so re-selecting the same expression
				// raises no change notification.
				if (_realReferenceLine.Value != value)
				{
					_realReferenceLine.Value = value;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets reference line border style.
		/// </summary>
		/// <value>
		/// The reference line border style.
		/// </value>
		[ShadowProperty("Style", "Style")]
		[Category("Appearance")]
		[TypeConverter(typeof(DefaultBorderStyleConverter))]
		public BorderStyleDesigner BorderStyle
		{
			get { return new BorderStyleDesigner(this.StyleDesigner.ComputedStyle.BorderStyle); }
			set { StyleDesigner.BorderStyle = value; }
		}

		/// <summary>
		/// Gets or sets reference line border width.
		/// </summary>
		/// <value>
		/// The reference line border width.
		/// </value>
		[ShadowProperty("Width", "Width")]
        [Category("Appearance")]
        [TypeConverter(typeof(DefaultBorderWidthConverter))]        
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public BorderWidthDesigner Width
		{
			// Edits go through StyleDesigner, so width, color and border style share its change
			// handling instead of raising ComponentChanged here.
			get { return new BorderWidthDesigner(this.StyleDesigner.ComputedStyle.BorderWidth); }
			set { StyleDesigner.BorderWidth = value; }
		}

		/// <summary>
		/// Gets or sets the legend label.
		/// </summary>
		[ShadowProperty("LegendLabel", "LegendLabel")]
		[Category("Appearance")]
		public string LegendLabel
		{
			get { return _realReferenceLine.LegendLabel; }
			set
			{
				// Compared as plain strings; assigning an equal label raises no change
				// notification.
				if (_realReferenceLine.LegendLabel != value)
				{
					_realReferenceLine.LegendLabel = value;
					RaiseComponentChanged();
				}
			}
		}
	}
}
