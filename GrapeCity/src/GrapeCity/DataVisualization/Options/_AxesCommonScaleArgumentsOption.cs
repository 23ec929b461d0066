using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Provides APIs to configure common plugin and rule props of AxesCommonScale custom option.<br/>
    /// See <see cref="IAxesCommonScaleArgumentsOption"/> for more information.
    /// </summary>
    public class _AxesCommonScaleArgumentsOption : _Option, IAxesCommonScaleArgumentsOption
    {
        /// <summary>
        /// Create an instance of <see cref="IAxesCommonScaleArgumentsOption"/>
        /// </summary>
        public _AxesCommonScaleArgumentsOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false)
            : base(null, strictMode)
        {
            // Y is the default both here and in the enum converter, so a missing or null type
            // gives the same result.
            this.__type = AxisType.Y;

            if (option != null)
            {
                OptionSerializer.deserialize<_AxesCommonScaleArgumentsOption>(this, option, null);
            }
        }
        
        /// <see cref="IAxesCommonScaleArgumentsOption.type"/>
        private AxisType __type;
        
        [JsonConverter(typeof(_EnumConverter), true, typeof(AxisType), AxisType.Y)]
        public AxisType type
        {
            get
            {
                return this.__type;
            }
            set
            {
                if (this.__type != value)
                {
                    // Only an actual change is stored; assigning the same value does nothing.
                    this.__type = value;
                }
            }
        }
    }
}
