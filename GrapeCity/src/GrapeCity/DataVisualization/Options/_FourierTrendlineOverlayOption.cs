using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    ///<summary>
    ///The fourier trendline overlay object
    ///<para> </para>
    ///<para>*[Samples](DataVisualization/Chart/Overview/Data_Analysis#Function)</para>
    ///<para>*[TypeScript Definitions](~/assets/offlinedocs/webhelp/ActiveReports/DataVisualization.api.d.ts)</para>
    ///</summary>
    ///<remarks>
    ///The value should be set to "FourierTrendLine".
    ///<para></para>
    ///Type: String
    ///<para></para>
    ///Default: FourierTrendLine
    ///</remarks>
    public class _FourierTrendlineOverlayOption: _TrendlineOverlayOption, IFourierTrendlineOverlayOption
    {
        private int _order;
        private int? _period;
        private ITrendlineForecastOption _forecast;

        /// <summary>
        /// The base is built with no JSON so that this class's own defaults are in place before any
        /// JSON is applied; deserializing is left to the end of this constructor.
        /// </summary>
        public _FourierTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The type string is fixed here, and the type setter ignores assignments, so a JSON
            // "type" value cannot change it.
            __type = "FourierTrendline";
            _order = 1;
            _period = null;
            // Forecast starts as a default object rather than null, so readers of forecast can
            // rely on a value being present.
            _forecast = new _TrendlineForecastOption(null, false);
            // Defaults are assigned first so that any property missing from the JSON keeps them; a
            // null option leaves every default unchanged.
            if (option != null)
                OptionSerializer.deserialize(this, option,null);

        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the description of the overlay. Defaults to null.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Analysis#Function)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: String
        ///<para></para>
        ///Default: "FourierTrendline"
        ///</remarks>
        [JsonConverter(typeof(_StringConverter),true)]
        public override string type
        {
            get { return __type; }
            // Assignments are discarded on purpose so the overlay type stays "FourierTrendline"
            // whatever the JSON holds.
            set { }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">The trendline forecast option object</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Analysis#Function)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: _TrendlineForecastOption
        ///<para></para>
        ///Default: _TrendlineForecastOption object
        ///</remarks>
        [JsonConverter(typeof(_OptionConverter), false, "_TrendlineForecastOption")]
        public ITrendlineForecastOption forecast
        {
            get { return _forecast; }
            set
            {
                // A null forecast is replaced with a fresh default object, so the property never
                // returns null.
                if (value == null)
                    value = new _TrendlineForecastOption(null, false);

                if (_forecast != value)
                    _forecast = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">The order of fourier transformation.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Analysis#Function)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: Number
        ///<para></para>
        ///Default: 1
        ///</remarks>
        [JsonConverter(typeof(_NumberConverter), true, 1, true)]
        [Validator(typeof(_NumberValidator), true,1, 6, true, true)]     
        public int order
        {
            get
            {
                return _order;
            }
            set
            {
                // The validator attribute limits order to 1 through 6; validate runs before the
                // value is stored, so an out-of-range value never reaches the field.
                value = validate(value);             
                if (_order != value)
                    _order = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">The period</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Analysis#Function)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: Number
        ///<para></para>
        ///Default: null
        ///</remarks>
        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        [Validator(typeof(_NumberValidator), true, null, null, false, true)]
        public int? period
        {
            get
            {
                return _period;
            }
            set
            {
                // Period has no lower or upper bound in its validator, and null is allowed and
                // means no period is set.
                value = validate(value);               
                if (_period != value)
                    _period = value;
            }
        }

    }      
}
