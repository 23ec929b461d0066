/*
 * Holds a gradient position as a keyword plus a numeric offset, defaulting to Center and 0. The
 * constructor assigns those defaults first and then, when a JSON element is given, passes it to
 * OptionSerializer.deserialize to fill the members. _setOption only lets the base class take a new
 * option when the currently stored one is null or a JSON object, and throws otherwise.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    /// <summary>
    /// Spicify gradient position.
    /// </summary>
    public class _GradientPositionOption 
        : _Option
        , IGradientPositionOption
    {
        private GradientPositionKeyword _keyword;
        private double _offset;

        /// <summary>
        /// Specifies a gradient position keyword.
        /// <para>
        /// type :  <see cref="GradientPositionKeyword"/>
        /// </para>
        /// <para>
        /// default : center
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(GradientPositionKeyword), GradientPositionKeyword.Center)]
        public GradientPositionKeyword keyword 
        { 
            get
            {
                return _keyword; 
            }
            set
            {
                // The check only skips a redundant store; the field ends up equal to value either
                // way.
                if (value != _keyword)
                {                    
                    _keyword = value; 
                }
            }
        }

        /// <summary>
        /// Specifies the offset with keyword.
        /// <para>
        /// type :  number
        /// </para>
        /// <para>
        /// default : 0
        /// </para>
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double offset 
        { 
            get
            {
                return _offset;
            }
            set
            {
                // With NaN, != is always true, so a NaN offset is stored again on every set; the
                // result is unchanged.
                if (value != _offset)
                {                    
                    _offset = value; 
                }
            }
        }

        ///<param name = "option"></param>
        ///<param name = "strictMode"></param>
        public _GradientPositionOption(JsonElement? option = null, bool strictMode = false)
            : base(null, strictMode)
        {   
            // Initializing members
            _keyword = GradientPositionKeyword.Center;
            // Defaults are set before deserialization so any member the serializer does not assign
            // keeps Center and 0.
            _offset = 0;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

        public override void _setOption(JsonElement? option)
        {
            // A stored option that is neither null nor a JSON object throws OptionError with
            // UnexpectedValue instead of being replaced.
            if (this.option() == null)
                base._setOption(option);
            else if (_JsonElementUtility._isObject(this.option().Value))
                base._setOption(option);
            else
                throw new GrapeCity.DataVisualization.Chart.OptionError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue, this.option());
        }
    }
}
