/*
 * Holds the settings of a path annotation: its path strings, fill rule, line cap and join styles,
 * an optional angle, and a width and height. Each property wraps a field, with a setter that
 * stores only a changed value. Each property also carries a JsonConverter attribute, several of
 * which name a default that matches the one the constructor assigns. The constructor fixes the
 * type tag and assigns the defaults, and only then passes any supplied JSON element to
 * OptionSerializer.deserialize.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _PathAnnotationOption : _AnnotationOverlayOption, IPathAnnotationOption
    {
        /// <summary>
        /// Width and height start at 0 in the constructor, the same value given to their
        /// JsonConverter attributes.
        /// </summary>
        private double _width;
        private double _height;
        /// <summary>
        /// Nullable, and null after construction, so a missing angle stays distinct from an angle
        /// of 0.
        /// </summary>
        private double? _angle;
        /// <summary>
        /// 路径
        /// </summary>
        private List<string> _path;
        /// <summary>
        /// 填充类型
        /// </summary>
        private PathFillType _fillType;
        /// <summary>
        /// A free string beside the lineJoin enum; it starts null and its attribute names no
        /// default.
        /// </summary>
        private string _join;
        /// <summary>
        /// 此路径中所有线段的盖帽样式。
        /// </summary>
        private LineCap _lineCap;
        private LineJoin _lineJoin;

        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        {
            get
            {
                return __type;
            }
            // Assignments are dropped, so the getter keeps returning the tag the constructor
            // writes to __type, "Path".
            set
            {
            }
        }

        /// <summary>
        /// 此路径中所有线段的盖帽样式。
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(LineCap), LineCap.Butt)]
        public LineCap lineCap
        {
            get
            {
                return _lineCap;
            }
            set
            {
                if(_lineCap != value)
                {
                    _lineCap = value;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(LineJoin), LineJoin.Miter)]
        public LineJoin lineJoin
        {
            get
            {
                return _lineJoin;
            }
            set
            {
                if(_lineJoin != value)
                {
                    _lineJoin = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string join
        {
            get
            {
                return _join;
            }
            set
            {
                if (_join != value)
                {
                    _join = value;
                }
            }
        }

        /// <summary>
        /// 路径填充类型
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(PathFillType), PathFillType.Nonzero)]
        public PathFillType fillType
        {
            get
            {
                return _fillType;
            }
            set
            {
                if (_fillType != value)
                {
                    _fillType = value;
                }
            }
        }

        /// <summary>
        /// 路径集合
        /// </summary>
        [JsonConverter(typeof(_ArrayConverter), true, "string")]
        public List<string> path
        {
            get
            {
                return _path;
            }
            set
            {
                // A null assignment is replaced by a new empty list, so the getter does not hand
                // back null after it; any other list is stored as the same reference, not copied.
                if(value == null)
                {
                    _path = new List<string>();
                }
                else if (_path != value)
                {
                    _path = value;
                }
            }
        }

        /// <summary>
        /// 角度
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? angle
        {
            get
            {
                return _angle;
            }
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                }
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                if(_height != value)
                {
                    _height = value;
                }
            }
        }

        /// <summary>
        /// 宽度
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double width
        {
            get
            {
                return _width;
            }
            set
            {
                if (_width != value)
                {
                    _width = value;
                }
            }
        }

        /// <summary>
        /// The base is constructed with no JSON; the element is applied only at the end of this
        /// constructor.
        /// </summary>
        public _PathAnnotationOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            //initialize members with default values
            __type = "Path";
            _width = 0.0d;
            _height = 0.0d;
            _angle = null;
            _path = new List<string>();
            _fillType = PathFillType.Nonzero;
            _join = null;
            _lineCap = LineCap.Butt;
            _lineJoin = LineJoin.Miter;

            // Runs after every default above, so those defaults cannot reset what deserialization
            // sets.
            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }
    }
}
