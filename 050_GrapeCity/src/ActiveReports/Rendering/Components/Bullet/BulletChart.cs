/*
 * Reads a bullet chart's settings from a property bag and serves them through IBulletChart.
 * Initialize reads type, value, marker shape, tick mark and label visibility up front. Other
 * settings are read on first access and kept in nullable fields; styles and the value color are
 * kept only when the bag marks them cacheable. Whether a value was found drives DataElementValue
 * and the validation result. Equality and hashing both use Name together with DataScope.Id.
 */
using System;
using System.Drawing;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Resources;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	/// <summary>
	/// For internal use only.
	/// </summary>
	internal sealed class BulletChart : Dashboard.ReportItemBase, IBulletChart, ICustomReportItem, IAccessibleItem, IValidationResult
	{
		/// <summary>
		/// Runs the base initialization first so that PropertyBag and DataScope are in place, then
		/// fills the fields that the getters below return without touching the bag again.
		/// </summary>
		public override void Initialize(IDataScope dataContext, IPropertyBag properties)
		{
			base.Initialize(dataContext, properties);
			// Each setting is given its default before the bag is read, so a missing value or one
			// that is not an enum member keeps that default. Parse ignores case, but it only runs
			// after IsDefined has accepted the raw value.
			_bulletType = BulletType.Horizontal;
			object temp = properties.GetValue("bullet:Type");
			if (temp != null && Enum.IsDefined(typeof(BulletType), temp))
			{
				_bulletType = (BulletType)Enum.Parse(typeof(BulletType), temp.ToString(), true);
			}
			object valueObject = properties.GetValue("bullet:Value");
			// This is true whenever the bag lists bullet:Value, even when that value comes back
			// null. It lets HasErrors tell a value that was never configured apart from one that
			// evaluated to nothing.
			_hasExpression = properties.PropertyNames.Any(name => name == "bullet:Value");
			if (valueObject != null)
			{
				_value = ConvertNumber.ToDouble(valueObject);
				_hasValue = true;
			}
			else
			{
				_hasValue = false;
			}
			_markerShape = MarkerShape.Line;
			temp = properties.GetValue("bullet:MarkerShape");
			if (temp != null && Enum.IsDefined(typeof(MarkerShape), temp))
			{
				_markerShape = (MarkerShape)Enum.Parse(typeof(MarkerShape), temp.ToString(), true);
			}
			_tickMark = TickMark.Outside;
			temp = properties.GetValue("bullet:TickMark");
			if (temp != null && Enum.IsDefined(typeof(TickMark), temp))
			{
				_tickMark = (TickMark)Enum.Parse(typeof(TickMark), temp.ToString(), true);
			}
			_showLabels = true;
			temp = properties.GetValue("bullet:ShowLabels");
			if (temp != null)
			{
				// Convert.ToBoolean accepts a bool or the strings "True"/"False". Other strings
				// throw a FormatException here.
				_showLabels = Convert.ToBoolean(temp);
			}
		}

		private IReportRenderingContext _renderingContext;

		BulletType IBulletChart.BulletType { get { return _bulletType; } }
		double IBulletChart.Value { get { return _value; } }
		bool IBulletChart.HasValue { get { return _hasValue; } }

		double? IBulletChart.MarkerValue
		{
			get
			{
				// Only a found value is kept. When the property is absent the field stays null, so
				// every access queries the bag again and returns null.
				if (_markerValue == null)
				{
					object temp = PropertyBag.GetValue("bullet:MarkerValue");
					if (temp != null)
					{
						_markerValue = ConvertNumber.ToDouble(temp);
					}
				}
				return _markerValue;
			}
		}

		MarkerShape IBulletChart.MarkerShape { get { return _markerShape; } }

		Color IBulletChart.ValueColor
		{
			get
			{
				if (_valueColor != null)
				{
					return _valueColor.Value;
				}
				object temp = PropertyBag.GetValue("bullet:Value.LineColor");
				if (temp == null)
				{
					return Color.Black;
				}
				var color = Convert.ToString(temp).ToColor(Color.Black);
				// A color that is not cacheable is converted again on every access. A missing
				// property returns Black and is never kept.
				if (PropertyBag.IsValueCacheable("bullet:Value.LineColor"))
				{
					_valueColor = color;
				}
				return color;
			}
		}

		LineStyle IBulletChart.MarkerStyle
		{
			get
			{
				if (_markerStyle == null)
				{
					var defaultStyle = new LineStyle(Color.Black, "3pt");
					// The marker's line style is read under the same bullet:MarkerValue prefix as
					// the marker value itself. It defaults to black at 3pt.
					var style = LineStyle.Parse(PropertyBag, "bullet:MarkerValue", defaultStyle);
					if (style.IsCacheable)
					{
						_markerStyle = style;
					}
					return style;
				}
				return _markerStyle;
			}
		}

		/// <summary>
		/// Ranges are parsed once and kept, with no cacheability check.
		/// </summary>
		RangeCollection IBulletChart.Ranges { get { return _ranges ?? (_ranges = RangeCollection.Parse(PropertyBag, "bullet:Ranges")); } }

		double? IBulletChart.Min
		{
			get
			{
				if (_min == null)
				{
					object temp = PropertyBag.GetValue("bullet:Min");
					if (temp != null)
					{
						_min = ConvertNumber.ToDouble(temp);
					}
				}
				return _min;
			}
		}
		double? IBulletChart.Max
		{
			get
			{
				if (_max == null)
				{
					object temp = PropertyBag.GetValue("bullet:Max");
					if (temp != null)
					{
						_max = ConvertNumber.ToDouble(temp);
					}
				}
				return _max;
			}
		}
		double? IBulletChart.Interval
		{
			get
			{
				if (_interval == null)
				{
					object temp = PropertyBag.GetValue("bullet:Interval");
					if (temp != null)
					{
						var interval = ConvertNumber.ToDouble(temp);
						// Zero or a negative value throws on access. For example, an interval of 0
						// raises ArgumentOutOfRangeException, and because nothing was stored, the
						// next access throws again.
						if (interval <= 0)
						{
							throw new ArgumentOutOfRangeException("bullet:Interval", "Interval should be a positive number.");
						}
						_interval = interval;
					}
				}
				return _interval;
			}
		}

		LineStyle IBulletChart.TickLineStyle
		{
			get
			{
				if (_tickLineStyle == null)
				{
					var defaultStyle = new LineStyle(Color.LightGray, "1pt");
					var style = LineStyle.Parse(PropertyBag, "bullet:Ticks", defaultStyle);
					if (style.IsCacheable)
					{
						_tickLineStyle = style;
					}
					return style;
				}
				return _tickLineStyle;
			}
		}

		TickMark IBulletChart.TickMark { get { return _tickMark; } }
		bool IBulletChart.ShowLabels { get { return _showLabels; } }

		string IBulletChart.LabelFormat
		{
			get
			{
				if (_labelFormat == null)
				{
					// Get the format
					_labelFormat = "F0";
					object temp = PropertyBag.GetValue("bullet:LabelFormat");
					if (temp != null)
					{
						_labelFormat = Convert.ToString(temp);
					}
				}
				return _labelFormat;
			}
		}

		TextStyle IBulletChart.LabelStyle
		{
			get
			{
				if (_labelStyle == null)
				{
					var defaultStyle = new TextStyle("Arial", "10pt");
					var style = TextStyle.Parse(PropertyBag, "bullet:Labels", defaultStyle);
					if (style.IsCacheable)
					{
						_labelStyle = style;
					}
					return style;
				}
				return _labelStyle;
			}
		}


		private BulletType _bulletType;
		private double _value;
		private bool _hasValue;
		private bool _hasExpression;
		private double? _markerValue;
		private MarkerShape _markerShape;
		private Color? _valueColor;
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
		private readonly bool _renderError;

		CustomData ICustomReportItem.CustomData { get { return null; } }

		string ICustomReportItem.DataElementValue
		{
			get
			{
				if (_hasValue)
				{
					// Invariant culture makes 1234.5 come out as "1234.5" whatever the current
					// culture is.
					return Convert.ToString(_value, System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					// Without a value, the generic error text is returned only when the context is
					// a ReportRenderingContext set to GenericMessage mode. Otherwise the result is
					// null.
					var rr = _renderingContext as ReportRenderingContext;
					if (rr?.RenderingOptions?.ErrorsRenderingMode == ErrorsRenderingMode.GenericMessage)
					{
						return rr.RenderingOptions.ErrorGenericMessage;
					}
				}
				return null;
			}
		}

		public override int GetHashCode()
		{
			// Built from the same two parts that Equals compares, so two instances for one item in
			// one data scope hash alike.
			return (this.Name + "." + this.DataScope.Id.ToString()).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			BulletChart bc = obj as BulletChart;
			if (bc == null)
				return false;
			if (bc.Name != this.Name || bc.DataScope.Id != this.DataScope.Id)
				return false;
			return true;
		}

		public override bool KeepTogether { get { return false; } }

		Color IBulletChart.BackgroundColor
		{
			get
			{
				Color backColor;
				// This value is not kept in a field, so the bag is read and the color converted on
				// every access. A missing or unconvertible value gives LightGray.
				object temp = PropertyBag.GetValue("bullet:BackgroundColor");
				if (temp == null)
				{
					backColor = Color.LightGray;
				}
				else
				{
					backColor = Convert.ToString(temp).ToColor(Color.LightGray);
				}
				return backColor;
			}
		}

		public string AccessibleDescription
		{
			get
			{
				var descriptionObj = this.PropertyBag.GetValue("AccessibleDescription");
				return descriptionObj?.ToString();
			}
		}
		bool IValidationResult.HasErrors
		{
			get
			{
				// An error can only be reported when no value was obtained but bullet:Value is
				// declared. In that case _renderError decides the result; in every other case the
				// answer is false.
				if(!_hasValue)
				{
					if (_hasExpression)
					{
						return _renderError;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Returns null when the rendering context is not a ReportRenderingContext.
		/// </summary>
		string IValidationResult.ErrorMessage => (_renderingContext as ReportRenderingContext)?.RenderingOptions.ErrorGenericMessage;
	}
}
