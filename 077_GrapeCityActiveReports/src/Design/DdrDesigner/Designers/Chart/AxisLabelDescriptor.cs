/*
 * Exposes an axis label part of a chart to the property grid. Initialize picks either the category
 * axis or one value axis, and the properties read and write that axis directly. Each setter skips
 * a value equal to the current one and raises a component change only when it writes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal.ChartInteractionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class AxisLabelDescriptor : StyledPartDescriptor
	{
		#region implementation

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts part, int i)
		{
			base.Initialize(chartDesigner, part, i);
			// AxisXLabel binds the category axis and AxisYLabel binds the value axis at index i.
			// The axis itself, not a child object, becomes the styled part.
			if (part == ChartParts.AxisXLabel)
				_realAxis = Chart.CategoryAxis.Axis;
			else if (part == ChartParts.AxisYLabel)
				_realAxis = Chart.ChartValueAxes[i].Axis;
			_realPart = _realAxis;
		}

		#endregion

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[LocalizedCategory("Labels")]
		private bool Caption
		{
			get
			{
				return _realAxis.Visible;
			}
			set
			{
				if (_realAxis.Visible == value)
					return;
				// The visibility write and its change notice run inside a ComponentUpdate scope on
				// the designer's component.
				using (new ComponentUpdate(Designer.Component))
				{
					_realAxis.Visible = value;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Unlike the axis title, labels also offer Format.
		/// </summary>
		private static readonly Styles[] StylesArray = { Styles.Font, Styles.Color, Styles.TextDecoration, Styles.Format };

		protected override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		[ShadowProperty("PropertyTextOrientation", "PropertyLabelTextOrientationDescription")]
		[LocalizedCategory("Labels")]
		[ExpressionBaseType(typeof(AxisLabelOrientation))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo TextOrientation
		{
			get { return ExpressionInfo.FromString(_realAxis.LabelsTextOrientation.ToString(CultureInfo.InvariantCulture)); }
			set
			{
				// The expression text must be a member name of AxisLabelOrientation, or Enum.Parse
				// throws. The getter produces that same name with the invariant culture, so a
				// value read and written back is unchanged.
				var newValue = (AxisLabelOrientation)Enum.Parse(typeof(AxisLabelOrientation), value.Expression);
				if (_realAxis.LabelsTextOrientation != newValue)
				{
					_realAxis.LabelsTextOrientation = newValue;
					RaiseComponentChanged();
				}
			}
		}

		private Axis _realAxis;
	}
}
