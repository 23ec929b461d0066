/*
 * Exposes an axis title's caption, text orientation, position and three style categories as
 * editable properties, for the category axis or one value axis. Initialize must run first: it
 * stores the chosen Axis in _realAxis and passes that axis's Title to the base as _realPart, while
 * each property reaches the title through _realAxis.Title. The enum-valued properties travel as
 * ExpressionInfo text holding the member name and are parsed back on set.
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
	internal sealed class AxisTitleDescriptor : StyledPartDescriptor
	{
		/// <summary>
		/// Returned by StyleProperties; unlike the label descriptor it leaves out Format.
		/// </summary>
		private static readonly Styles[] StylesArray = new[] { Styles.Font, Styles.Color, Styles.TextDecoration };
		private Axis _realAxis;

		/// <summary>
		/// To initialize member fileds at start part's edit time.
		/// </summary>
		/// <param name="designer">ChartDesigner comtain RptChart.</param>
		/// <param name="partType">Current edit part's type.</param>
		/// <param name="index">Current part's index in Axis(used for Y axis).</param>		
		internal override void Initialize(ChartDesigner designer, GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts partType, int index)
		{
			base.Initialize(designer, partType, index);
			// partType must be AxisXTitle or AxisYTitle here, with index choosing the value axis
			// for the latter; otherwise _realAxis keeps its earlier value, null on a first call,
			// before .Title is read below.
			if (partType == GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts.AxisXTitle)
				_realAxis = Chart.CategoryAxis.Axis;
			else if (partType == GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerManager.ChartParts.AxisYTitle)
				_realAxis = Chart.ChartValueAxes[index].Axis;
			_realPart = _realAxis.Title;
		}

		/// <summary>Gets or sets the text orientation.</summary>
		[ShadowProperty(nameof(Strings.PropertyTextOrientation), nameof(Strings.PropertyTextOrientationDescription))]
		[LocalizedCategory(nameof(Catalogs.Title))]
		[ExpressionBaseType(typeof(AxisTextOrientation))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		public ExpressionInfo TextOrientation
		{
			get
			{
				return ExpressionInfo.FromString(_realAxis.Title.TextOrientation.ToString(CultureInfo.InvariantCulture));
			}
			set
			{
				// Parsing comes before the comparison, so a name that is not an
				// AxisTextOrientation member throws ArgumentException and the title is left
				// unchanged.
				var orientation = (AxisTextOrientation)System.Enum.Parse(typeof(AxisTextOrientation), value.Expression);
				if (_realAxis.Title.TextOrientation != orientation)
				{
					_realAxis.Title.TextOrientation = orientation;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>Gets or sets the style of axis title.</summary>
		[ShadowProperty(nameof(Strings.PropertyAxisTitle), nameof(Strings.PropertyAxisTitleDescription))]
		[LocalizedCategory(nameof(Catalogs.Title))]
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		private ExpressionInfo Caption
		{
			get { return _realAxis.Title.Caption; }
			set
			{
				// An equal caption skips both the ComponentUpdate scope and the change
				// notification.
				if (_realAxis.Title.Caption == value)
					return;
				// The assignment and RaiseComponentChanged both run inside the ComponentUpdate
				// scope opened on the designer's component; the using block disposes it even if
				// either throws.
				using (new ComponentUpdate(Designer.Component))
				{
					_realAxis.Title.Caption = value;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>Gets or sets a position of the axis title.</summary>
		[ShadowProperty(nameof(Strings.PropertyTitlePosition), nameof(Strings.PropertyTitlePositionDescription))]
		[LocalizedCategory(nameof(Catalogs.Title))]
		[ExpressionBaseType(typeof(TitlePosition))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		public ExpressionInfo TitlePosition
		{
			get
			{
				return ExpressionInfo.FromString(_realAxis.Title.Position.ToString(CultureInfo.InvariantCulture));
			}
			set
			{
				// Same round trip as TextOrientation: the getter emits the TitlePosition member
				// name and this parse turns it back into the enum value.
				var orientation = (TitlePosition)System.Enum.Parse(typeof(TitlePosition), value.Expression);
				if (_realAxis.Title.Position != orientation)
				{
					_realAxis.Title.Position = orientation;
					RaiseComponentChanged();
				}
			}
		}

		protected override Styles[] StyleProperties => StylesArray;
	}
}
