/*
 * Holds smart data label settings for a radial plot (connecting line, overlap hiding and label
 * shape) on top of the shared data label option. The constructor sets the defaults first. When
 * JSON is given, OptionSerializer then fills the properties, using the converter named on each
 * one. Assigning null to connectingLine or shape stores a fresh default object instead of null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Dynamic;

namespace GrapeCity.DataVisualization.Options
{
	public class _EChartsSmartDataLabelOption : _DataLabelOption, IBelrovanRadialPlotSmartDataLabelOption
	{
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EChartsDataLabelConnectingLineOptionConverter), new object[] { false })]
		public IBelrovanRadialPlotSmartDataLabelConnectingLineOption connectingLine
		{
			get => connectingLineValue;
			set
			{
				// Null is swapped for a new default, so after any assignment the getter returns an
				// object; only the constructor leaves this field null.
				if (!(this.connectingLineValue == value))
				{
					this.connectingLineValue = value ?? new _EChartsSmartDataLabelConnectingLineOption();
				}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_BooleanConverter), new object[] { true })]
		public bool hideOverlap
		{
			get => hideOverlapValue;
			set
			{
				if (this.hideOverlapValue != value)
				{
					this.hideOverlapValue = value;
				}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { true, "_EChartsLabelShapeOption" })]
		public IBelrovanRadialPlotLabelShapeOption shape
		{
			get => shapeValue;
			set
			{
				if (!(this.shapeValue == value))
				{
					this.shapeValue = value ?? new _EChartsLabelShapeOption();
				}
			}
		}
		/// <summary>
		/// The base gets no option. This constructor deserializes itself after setting the
		/// defaults, so values from the JSON overwrite those defaults and are not reset by them.
		/// </summary>
		public _EChartsSmartDataLabelOption(JsonElement? option = null, bool strictMode = false) : base(default(JsonElement?), strictMode)
		{
			this.connectingLineValue = null;
			// Overlap hiding is on unless the JSON or a caller turns it off.
			this.hideOverlapValue = true;
			this.shapeValue = new _EChartsLabelShapeOption();
			if (option.HasValue)
			{
				OptionSerializer.deserialize(this, option, null);
			}
		}
		private IBelrovanRadialPlotSmartDataLabelConnectingLineOption connectingLineValue;
		private bool hideOverlapValue;
		private IBelrovanRadialPlotLabelShapeOption shapeValue;
	}
}
