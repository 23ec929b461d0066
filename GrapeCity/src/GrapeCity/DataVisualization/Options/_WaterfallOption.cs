using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
	/// Represent the settings for each phase in a Waterfall chart.
	/// </summary>
    public class _WaterfallOption : _Option, IWaterfallOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_WaterfallOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing Waterfall settings configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _WaterfallOption(JsonElement? option = null, bool strictMode = false) : base(option, strictMode)
        {
        }
    }

}
