/*
 * Exposes an axis title to the property grid. Initialize selects the axis as the label descriptor
 * does but styles the axis's Title object, and the properties edit that title's orientation,
 * caption and position. Enum-backed properties appear as expressions holding the member name and
 * are parsed back on write. Every setter does nothing when the new value matches the current one.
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
	internal sealed class AxisTitleDescriptor : StyledPartDescriptor
	{
		#region implementation

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts part, int i)
		{
			base.Initialize(chartDesigner, part, i);
			if (part == ChartParts.AxisXTitle)
				_realAxis = Chart.CategoryAxis.Axis;
			else if (part == ChartParts.AxisYTitle)
				_realAxis = Chart.ChartValueAxes[i].Axis;
			// The title, not the axis, is the styled part, so the style properties listed below
			// apply to the title.
			_realPart = _realAxis.Title;
		}

		#endregion

		[ShadowProperty("PropertyTextOrientation", "PropertyTextOrientationDescription")]
		[LocalizedCategory("Title")]
		[ExpressionBaseType(typeof(AxisTextOrientation))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo TextOrientation
		{
			get { return ExpressionInfo.FromString(_realAxis.Title.TextOrientation.ToString(CultureInfo.InvariantCulture)); }
			set
			{
				// The expression text is used as a member name. Text that doesn't name an
				// AxisTextOrientation member makes Enum.Parse throw before anything changes.
				var newValue = (AxisTextOrientation)Enum.Parse(typeof(AxisTextOrientation), value.Expression);
				if (_realAxis.Title.TextOrientation != newValue)
				{
					_realAxis.Title.TextOrientation = newValue;
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertyAxisTitle", "PropertyAxisTitleDescription")]
		[LocalizedCategory("Title")]
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		private ExpressionInfo Caption
		{
			get
			{
				return _realAxis.Title.Caption;
			}
			set
			{
				// Only the caption write is wrapped in a ComponentUpdate scope on the designer
				// component. The orientation and position setters raise the change notice without
				// one.
				if (_realAxis.Title.Caption == value)
					return;
				using (new ComponentUpdate(Designer.Component))
				{
					_realAxis.Title.Caption = value;
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertyTitlePosition", "PropertyTitlePositionDescription")]
		[LocalizedCategory("Title")]
		[ExpressionBaseType(typeof(TitlePosition))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo TitlePosition
		{
			// Formatted with the invariant culture so that the setter's Enum.Parse reads the same
			// member name back.
			get { return ExpressionInfo.FromString(_realAxis.Title.Position.ToString(CultureInfo.InvariantCulture)); }
			set
			{
				var newValue = (TitlePosition)Enum.Parse(typeof(TitlePosition), value.Expression);
				if (_realAxis.Title.Position != newValue)
				{
					_realAxis.Title.Position = newValue;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Format is absent here, unlike the axis label's list.
		/// </summary>
		private static readonly Styles[] StylesArray = { Styles.Font, Styles.Color, Styles.TextDecoration };

		protected override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		private Axis _realAxis;
	}
}
