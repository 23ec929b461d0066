/*
 * Exposes one chart axis's label visibility, label styles and text orientation as editable
 * properties, bound to the category axis or to one value axis. Initialize must run first: every
 * property reads and writes the Axis it stores in _realAxis, and the same axis is handed to the
 * base as _realPart.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using Rpt = global::GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class AxisLabelDescriptor : StyledPartDescriptor
	{
		/// <summary>
		/// Axis whose label settings are edited; null until Initialize runs with an X or Y label
		/// part type.
		/// </summary>
		Axis _realAxis;
		/// <summary>
		/// Returned by StyleProperties; it lists Format on top of the three categories the axis
		/// title descriptor offers.
		/// </summary>
		private static readonly Styles[] StylesArray = new[] { Styles.Font, Styles.Color, Styles.TextDecoration, Styles.Format };

		/// <summary>
		/// To initialize member fileds at start part's edit time.
		/// </summary>
		/// <param name="designer">ChartDesigner comtain RptChart.</param>
		/// <param name="partType">Current edit part's type.</param>
		/// <param name="index">Current part's index in Axis(used for Y axis).</param>		
		internal override void Initialize(ChartDesigner designer, GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts partType, int index)
		{
			base.Initialize(designer, partType, index);
			// index matters only for the Y label, where it picks an entry of ChartValueAxes; any
			// other part type leaves _realAxis as it was.
			if (partType == GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts.AxisXLabel)
				_realAxis = Chart.CategoryAxis.Axis;
			else if (partType == GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts.AxisYLabel)
				_realAxis = Chart.ChartValueAxes[index].Axis;
			_realPart = _realAxis;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the axis labels are visible.
		/// </summary>
		[ShadowProperty(nameof(Strings.PropertyVisibility), nameof(Strings.PropertyVisibilityDescription))]
		[LocalizedCategory(nameof(Catalogs.Labels))]
		private bool Caption
		{
			get { return _realAxis.Visible; }
			set
			{
				// Returning early on an unchanged value keeps a no-op edit from raising a change
				// notification.
				if (_realAxis.Visible == value)
					return;
				using (new ComponentUpdate(Designer.Component))
				{
					_realAxis.Visible = value;
					RaiseComponentChanged();
				}
			}
		}

		protected override Styles[] StyleProperties => StylesArray;

		/// <summary>Gets or sets the text orientation.</summary>
		[ShadowProperty("PropertyTextOrientation", "PropertyLabelTextOrientationDescription")]
		[LocalizedCategory(nameof(Catalogs.Labels))]
		[ExpressionBaseType(typeof(AxisLabelOrientation))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		public ExpressionInfo TextOrientation
		{
			get
			{
				return ExpressionInfo.FromString(_realAxis.LabelsTextOrientation.ToString(CultureInfo.InvariantCulture));
			}
			set
			{
				// This Enum.Parse overload is case-sensitive and throws ArgumentException for text
				// that is not a member name or number, so the setter accepts the member names the
				// getter produces.
				var orientation = (AxisLabelOrientation)System.Enum.Parse(typeof(AxisLabelOrientation), value.Expression);
				if (_realAxis.LabelsTextOrientation != orientation)
				{
					_realAxis.LabelsTextOrientation = orientation;
					RaiseComponentChanged();
				}
			}
		}
	}
}
