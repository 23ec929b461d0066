/*
 * Exposes a bullet chart report item's settings to the renderer by reading them from the property
 * bag given to Initialize, which must run before any other member. Initialize reads the chart
 * type, value, marker shape, tick mark and label visibility once, with fixed defaults. The other
 * settings are read on first access and kept in fields; some are kept only when the bag reports
 * them cacheable, so non-cacheable values are read again on each access. Equality and hashing use
 * the item name plus its data scope id. General layout members come from ReportItemBase.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using gcaacore = GrapeCity.ActiveReports.Core;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	using CustomData = GrapeCity.ActiveReports.Extensibility.Rendering.CustomData;
	/// <summary>
	/// Represents the render component of bullet chart report item.
	/// </summary>
	internal sealed class BulletChart : ReportItemBase, IBulletChart, ICustomReportItem
	{
		/********************** Fields **********************/
		private BulletType _bulletType;
		/// <summary>
		/// Meaningful only when _hasValue is true; a missing bullet:Value leaves this field
		/// untouched.
		/// </summary>
		private double _value;
		private bool _hasValue;
		/// <summary>
		/// Nullable caches for marker value, min, max and interval: null means either not read yet
		/// or absent from the bag, so an absent setting is looked up again on every access.
		/// </summary>
		private double? _markerValue;
		private MarkerShape _markerShape;
		private Color? _valueColor;
		private Color? _backgroundColor;
		/// <summary>
		/// Reference-type caches stay null until a parsed value that reports itself cacheable is
		/// stored.
		/// </summary>
		private LineStyle _markerStyle;
		private RangeCollection _ranges;
		private double? _min;
		private double? _max;
		private double? _interval;
		private LineStyle _tickLineStyle;
		private TickMark _tickMark;
		private bool _showLabels;
		private string _labelFormat;
		private TextStyle _labelStyle;

		public override void Initialize(IDataScope dataScope, IPropertyBag properties)
		{
			base.Initialize(dataScope, properties);
			this._bulletType = BulletType.Horizontal;
			object value = properties.GetValue("bullet:Type");
			// IsDefined accepts an exact member name or a defined numeric value; anything else
			// keeps the Horizontal default. The accepted text is then parsed ignoring case.
			if (null != value && Enum.IsDefined(typeof(BulletType), value))
				this._bulletType = (BulletType)Enum.Parse(typeof(BulletType), value.ToString(), true);
			object valueValue = properties.GetValue("bullet:Value");
			// HasValue is what separates a missing value from a real zero, since _value alone
			// cannot.
			if (null != valueValue)
			{
				this._value = ConvertNumber.ToDouble(valueValue);
				this._hasValue = true;
			}
			else
				this._hasValue = false;
			this._markerShape = MarkerShape.Line;
			object markerShape = properties.GetValue("bullet:MarkerShape");
			if (null != markerShape && Enum.IsDefined(typeof(MarkerShape), markerShape))
				this._markerShape = (MarkerShape)Enum.Parse(typeof(MarkerShape), markerShape.ToString(), true);
			this._tickMark = TickMark.Outside;
			object tickMark = properties.GetValue("bullet:TickMark");
			if (null != tickMark && Enum.IsDefined(typeof(TickMark), tickMark))
				this._tickMark = (TickMark)Enum.Parse(typeof(TickMark), tickMark.ToString(), true);
			this._showLabels = true;
			object showLabels = properties.GetValue("bullet:ShowLabels");
			// A missing entry keeps labels shown; Convert.ToBoolean accepts values such as "False"
			// or 0.
			if (null != showLabels)
				this._showLabels = Convert.ToBoolean(showLabels);
		}

		#region IBulletChart members
		BulletType IBulletChart.BulletType
		{
			get { return this._bulletType; }
		}

		double IBulletChart.Value
		{
			get { return this._value; }
		}

		bool IBulletChart.HasValue
		{
			get { return this._hasValue; }
		}

		double? IBulletChart.MarkerValue
		{
			get
			{
				if (!this._markerValue.HasValue)
				{
					object markerValue = this.PropertyBag.GetValue("bullet:MarkerValue");
					if (null != markerValue)
						_markerValue = ConvertNumber.ToDouble(markerValue);
				}
				return this._markerValue;
			}
		}

		MarkerShape IBulletChart.MarkerShape
		{
			get { return this._markerShape; }
		}

		Color IBulletChart.ValueColor
		{
			get
			{
				Color valueColor;
				if (this._valueColor.HasValue)
					valueColor = this._valueColor.Value;
				else
				{
					// Black is used both when the entry is missing and, through ToColor's fallback
					// argument, when the text does not convert. A converted color is cached only
					// when the bag marks the expression cacheable.
					object cVal = this.PropertyBag.GetValue("bullet:Value.LineColor");
					if (null == cVal)
						valueColor = Color.Black;
					else
					{
						valueColor = ColorExtension.ToColor(Convert.ToString(cVal), Color.Black);
						if (ExpressionHelper.IsValueCacheable(this.PropertyBag, "bullet:Value.LineColor"))
							this._valueColor = valueColor;
					}
				}
				return valueColor;
			}
		}

		LineStyle IBulletChart.MarkerStyle
		{
			get
			{
				if (null == this._markerStyle)
				{
					LineStyle defMarkerStyle = new LineStyle(Color.Black, "3pt");
					// Parsed with a black 3pt default; a non-cacheable result is returned but not
					// stored, so the next access parses again.
					LineStyle markerStyle = LineStyle.Parse(this.PropertyBag, "bullet:MarkerValue", defMarkerStyle);
					if (markerStyle.IsCacheable)
						this._markerStyle = markerStyle;
					return markerStyle;
				}
				else
					return this._markerStyle;
			}
		}

		RangeCollection IBulletChart.Ranges
		{
			get
			{
				// Parsed once on first access and kept whatever it contains, including an empty
				// collection.
				return this._ranges
					 ?? (this._ranges = RangeCollection.Parse(PropertyBag, "bullet:Ranges"));
			}
		}

		double? IBulletChart.Min
		{
			get
			{
				if (!this._min.HasValue)
				{
					object vMin = this.PropertyBag.GetValue("bullet:Min");
					if (null != vMin)
						_min = ConvertNumber.ToDouble(vMin);
				}
				return this._min;
			}
		}

		double? IBulletChart.Max
		{
			get
			{
				if (!this._max.HasValue)
				{
					object vMax = this.PropertyBag.GetValue("bullet:Max");
					if (null != vMax)
						_max = ConvertNumber.ToDouble(vMax);
				}
				return this._max;
			}
		}

		double? IBulletChart.Interval
		{
			get
			{
				if (!this._interval.HasValue)
				{
					object vInterval = this.PropertyBag.GetValue("bullet:Interval");
					if (null != vInterval)
					{
						double interval = ConvertNumber.ToDouble(vInterval);
						// A zero or negative interval, such as 0 or -5, throws instead of being
						// cached, so every later access throws again.
						if (interval <= 0)
							throw new ArgumentOutOfRangeException(
								"bullet:Interval", "Interval should be a positive number.");
						_interval = interval;
					}
				}
				return this._interval;
			}
		}

		LineStyle IBulletChart.TickLineStyle
		{
			get
			{
				if (null == this._tickLineStyle)
				{
					LineStyle defLineStyle = new LineStyle(Color.LightGray, "1pt");
					// Light gray 1pt is the tick line default; caching follows the same
					// IsCacheable rule as MarkerStyle.
					LineStyle ls = LineStyle.Parse(this.PropertyBag, "bullet:Ticks", defLineStyle);
					if (ls.IsCacheable)
						this._tickLineStyle = ls;
					return ls;
				}
				else
					return this._tickLineStyle;
			}
		}

		TickMark IBulletChart.TickMark
		{
			get { return this._tickMark; }
		}

		bool IBulletChart.ShowLabels
		{
			get { return this._showLabels; }
		}

		string IBulletChart.LabelFormat
		{
			get
			{
				if (null == this._labelFormat)
				{
					// The F0 default is stored before the lookup, so the format is resolved only
					// once. Under F0 a number such as 12.6 formats as "13".
					this._labelFormat = "F0";
					object lf = this.PropertyBag.GetValue("bullet:LabelFormat");
					if (lf != null)
						_labelFormat = Convert.ToString(lf);
				}
				return this._labelFormat;
			}
		}

		TextStyle IBulletChart.LabelStyle
		{
			get
			{
				if (null == this._labelStyle)
				{
					TextStyle defTSyle = new TextStyle("Arial", "10pt");
					// Arial 10pt is the default label font; a non-cacheable result is parsed again
					// on each access.
					TextStyle ls = TextStyle.Parse(this.PropertyBag, "bullet:Labels", defTSyle);
					if (ls.IsCacheable)
						this._labelStyle = ls;
					return ls;
				}
				else
					return this._labelStyle;
			}
		}

		#endregion

		#region ICustomReportItem Members

		CustomData ICustomReportItem.CustomData
		{
			get { return null; }
		}

		string ICustomReportItem.DataElementValue
		{
			// Formats Value with the current culture. When HasValue is false this still yields the
			// stored double, for example "0" after a first Initialize without bullet:Value.
			get { return Convert.ToString(((IBulletChart)this).Value); }
		}

		#endregion

		public override int GetHashCode()
		{
			// Joins name and scope id so that equal instances hash alike; name "Bullet1" with
			// scope id 3 hashes the string "Bullet1.3". A null DataScope throws here.
			return (this.Name + "." + this.DataScope.Id.ToString()).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			BulletChart other = obj as BulletChart;
			if (other == null)
			{
				return false;
			}
			else
			{
				// The same item rendered in different data scopes stays distinct, because the
				// scope id takes part in the comparison.
				return
					other.Name == this.Name &&
					other.DataScope.Id == this.DataScope.Id;
			}
		}

		public override bool KeepTogether
		{
			// Overrides the base getter, which reads KeepTogether from the bag, so this item never
			// requests being kept together.
			get { return false; }
		}

		#region IBulletChart Members

		System.Drawing.Color IBulletChart.BackgroundColor
		{
			get
			{
				Color color; 
				if (this._backgroundColor.HasValue)
					color = this._backgroundColor.Value;
				else
				{
					// Light gray is used when the entry is missing or does not convert to a color.
					object cVal = this.PropertyBag.GetValue("bullet:BackgroundColor");
					if (null == cVal)
						color = Color.LightGray;
					else
						color = ColorExtension.ToColor(Convert.ToString(cVal), Color.LightGray);
				}
				return color;
			}
		}

		#endregion

		#region IAccessibleItem Members

		public string AccessibleDescription
		{
			get
			{
                // Returns null when the entry is absent.
                return PropertyBag.GetValue("AccessibleDescription")?.ToString();
			}
		}

		#endregion
	}
}
