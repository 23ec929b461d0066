/*
 * Holds the radius argument for the sunburst plot layout, a double that starts at 0.9, which is
 * also the default given to _NumberConverter. The setter passes the value through
 * validate<double>, under a _NumberValidator attribute carrying 0 and 1, and stores it only when
 * it changes.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _SunburstPlotViewLayoutPluginArgumentsOption : _Option, ISunburstPlotViewLayoutPluginArgumentsOption
    {

		
		private double _radius;
		[Validator(typeof(_NumberValidator),true, 0, 1)]
		[JsonConverter(typeof(_NumberConverter),true, 0.9)]
		public double radius 
		{
			get { return _radius; }
			set { value = validate<double>(value);if(_radius != value)
					_radius = value; }
		}


        public _SunburstPlotViewLayoutPluginArgumentsOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Set before deserialization so JSON can override it; without this line radius would
            // start at 0 rather than 0.9.
            _radius = 0.9;
			
            if (null != option) {
                OptionSerializer.deserialize<_SunburstPlotViewLayoutPluginArgumentsOption>(this, (JsonElement)option);
            }
        }
    }
}
