/*
 * Exposes the label settings of one chart axis to the designer's property grid. Initialize binds
 * the descriptor to the category axis or to one value axis, and makes that axis the styled part.
 * The inherited style handling and the properties here then read and write the same Axis object,
 * so Initialize must run before any property is touched.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using static GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerController;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class AxisLabelDescriptor :
		StyledPartDescriptor
	{
		private Axis _realAxis;

		/// <summary>
		/// These four style groups are the only ones offered for axis labels, through
		/// StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray =
		{
			Styles.Font,
			Styles.Color,
			Styles.TextDecoration,
			Styles.Format
		};

		/// <summary>
		/// numberGliph indexes ChartValueAxes only for Y labels: AxisYLabel with 1 binds the second
		/// value axis, while X labels ignore the number.
		/// </summary>
		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			if (partType == ChartParts.AxisXLabel)
			{
				_realAxis = Chart.CategoryAxis.Axis;
			}
			else if (partType == ChartParts.AxisYLabel)
			{
				_realAxis = Chart.ChartValueAxes[numberGliph].Axis;
			}
			_realPart = _realAxis;
		}

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription")]
		[LocalizedCategory("Labels")]
		private bool Caption
		{
			get { return _realAxis.Visible; }
			set
			{
				// Returning early on an unchanged value avoids opening a ComponentUpdate and
				// raising a change event for nothing.
				if (_realAxis.Visible == value)
				{
					return;
				}
				using (new ComponentUpdate(Designer.Component))
				{
					_realAxis.Visible = value;
					RaiseComponentChanged();
				}
			}
		}

		protected override Styles[] StyleProperties => StylesArray;

		[ShadowProperty("PropertyTextOrientation", "PropertyLabelTextOrientationDescription")]
		[LocalizedCategory("Labels")]
		[ExpressionBaseType(typeof(AxisLabelOrientation))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo TextOrientation
		{
			get { return ExpressionInfo.FromString(_realAxis.LabelsTextOrientation.ToString()); }
			set
			{
				// The expression text must be an AxisLabelOrientation member name, which is the
				// form the getter produces; any other text makes Enum.Parse throw.
				var orient = (AxisLabelOrientation)Enum.Parse(typeof(AxisLabelOrientation), value.Expression);
				if (_realAxis.LabelsTextOrientation == orient)
				{
					return;
				}
				_realAxis.LabelsTextOrientation = orient;
				RaiseComponentChanged();
			}
		}
	}
}
