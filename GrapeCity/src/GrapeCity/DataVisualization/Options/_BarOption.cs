/*
 * Holds bar and funnel shape settings: width, bottom and top width, neck height, overlap, a border
 * radius object and a funnel type. Each setter stores a value only when it differs from the
 * current one, and every numeric setter except neckHeight first runs the value through validate.
 * The constructor resets all fields, FunnelType.Default for the funnel type and null for the rest,
 * then deserializes the optional JSON element into the instance. Null handling differs by
 * property: overlap accepts null and clears itself, while the width, bottomWidth, topWidth and
 * neckHeight setters ignore null.
 */
namespace GrapeCity.DataVisualization.Options
{
    using Chart;
    public class _BarOption : _Option, IBarOption
    {
        #region output options field
        private double? _width;
        private double? _bottomWidth;
        private double? _topWidth;
        private double? _neckHeight;
        private double? _overlap;
        private IBorderRadiusOption _borderRadius;
        private FunnelType _funnelType;
        [JsonConverter(typeof(_NumberConverter),true)]
        [Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),true,0,1,true)]
        public double? width
        {
            get
            { 
                return _width;
            }
            set
            {
                // If validate returns null the assignment is dropped and the previous width stays.
                value=validate(value);
                if(value==null)
                {
                    return;
                }
                if(_width.GetValueOrDefault() != value.GetValueOrDefault() || (_width.HasValue != value.HasValue))
                {
                    _width=value;
                }
            }
        }
        [JsonConverter(typeof(_NumberConverter),true)]
        [Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),true,0,1,true)]
        public double? bottomWidth
        {
            get
            { 
                return _bottomWidth;
            }
            set
            {
                value=validate(value);
                if(value==null)
                {
                    return;
                }
                // Because null has already returned, this test reduces to comparing the two
                // numbers; for example, 0.5 stored and 0.5 given leaves the field untouched.
                if(_bottomWidth.GetValueOrDefault() != value.GetValueOrDefault() || (_bottomWidth.HasValue != value.HasValue))
                {
                    _bottomWidth=value;
                }
            }
        }
        [JsonConverter(typeof(_NumberConverter),true)]
        [Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),true,0,1,true)]
        public double? topWidth
        {
            get
            { 
                return _topWidth;
            }
            set
            {
                value=validate(value);
                if(value==null)
                {
                    return;
                }
                if(_topWidth.GetValueOrDefault() != value.GetValueOrDefault() || (_topWidth.HasValue != value.HasValue))
                {
                    _topWidth=value;
                }
            }
        }
        public double? neckHeight
        {
            get
            { 
                return _neckHeight;
            }
            set
            {
                // Unlike the other size setters, neckHeight has no JsonConverter or Validator
                // attribute and skips validate, so any non-null double is stored as given.
                if(value==null)
                {
                    return;
                }
                if(_neckHeight.GetValueOrDefault() != value.GetValueOrDefault() || (_neckHeight.HasValue != value.HasValue))
                {
                    _neckHeight=value;
                }
            }
        }
        [JsonConverter(typeof(_NumberConverter),true)]
        [Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),true,-1,1,true)]
        public double? overlap
        {
            get
            { 
                return _overlap;
            }
            set
            {
                value=validate(value);
                // Overlap is the one numeric setter here where a null result clears the field
                // instead of being ignored; its Validator is declared with -1 and 1 where the
                // widths use 0 and 1.
                if(value==null)
                {
                    _overlap=value;
                }
                else if(_overlap.GetValueOrDefault() != value.GetValueOrDefault() || (_overlap.HasValue != value.HasValue))
                {
                    _overlap=value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_BorderRadiusOptionConverter),false)]
        public IBorderRadiusOption borderRadius
        {
            get
            { 
                return _borderRadius;
            }
            set
            {
                // The != here compares references, so a different object with the same radii still
                // replaces the stored one.
                if(_borderRadius!=value)
                {
                    _borderRadius=value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter),true,typeof(FunnelType),FunnelType.Default)]
        public FunnelType funnelType
        {
            get
            { 
                return _funnelType;
            }
            set
            {
                if(_funnelType!=value)
                {
                    _funnelType=value;
                }
            }
        }
        #endregion
        public _BarOption(System.Text.Json.JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Funnel type starts at FunnelType.Default, the same default given to its
            // _EnumConverter, while every other field starts unset.
            _width =default(double?);_bottomWidth =default(double?);_topWidth =default(double?);_neckHeight =default(double?);_overlap =default(double?);_borderRadius=null;_funnelType=FunnelType.Default;

            if(option != null)OptionSerializer.deserialize<_BarOption>(this,option);
    }
    }
}
