using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Displays data in a multi-functional data label. A multi-functional data label has a configurable
    /// anchor and connecting line to the data point.
    /// </summary>

    /// <seealso cref="IMultiFunctionalDataLabelOption" />
    public class _MultiFunctionalDataLabelOverlayOption : _DataLabelOption, IMultiFunctionalDataLabelOption
    {
        private string _offset;
        private Placement _placement;
        private AnnotationPosition _position;
        private double? _relativeAngle;
        private double? _angle;
        private DataLabelShapeType? _shape;
        private ILineStyleOption _connectingLine;
        /// <summary>
        /// Sets or gets
        /// the shape of the container.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(DataLabelShapeType))]
        public DataLabelShapeType? shape
        {
            get
            {
                return _shape;
            }
            set
            {
                // Assigning an equal value leaves the field unchanged, and a null value clears the
                // shape.
                if (value !=  _shape)
                {
                    _shape = value;
                }
            }
        }

        /// <summary>
		/// Sets or gets the position angle relative to the angle of the anchor.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? relativeAngle
        {
            get
            {
                return _relativeAngle;
            }
            set
            {
                // Null means no relative angle was set.
                if (value !=  _relativeAngle)
                {
                    _relativeAngle = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets
        /// the angle that where the anchor is located. The angle rotates clockwise.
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
                // The angle turns clockwise, and null means no angle was set.
                if (value !=  _angle)
                {
                    _angle = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets
        /// the placement of the container with respect to its anchor.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(Placement), Placement.Auto)]
        public Placement placement
        {
            get
            {
                return _placement;
            }
            set
            {
                if (value !=  _placement)
                {
                    _placement = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets the position of the data.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AnnotationPosition), AnnotationPosition.Outside)]
        public AnnotationPosition position
        {
            get
            {
                return _position;
            }
            set
            {
                if (value !=  _position)
                {
                    _position = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets
        /// the x and y offset where the end of the container will be positioned.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string offset
        {
            get
            {
                return _offset;
            }
            set
            {
                if (value !=  _offset)
                {
                    _offset = value;
                }
            }
        }

        /// <summary>
        /// Sets or gets the attributes of the connecting line.
        /// </summary>
        [JsonConverter(typeof(_LineStyleOptionConverter), true)]
        public ILineStyleOption connectingLine
		{
			get
            {
				return _connectingLine;
			}
			set
            {
				// Compares by reference, so a different line style object with equal settings
				// still replaces the stored one.
				if ((object)value !=  (object)_connectingLine)
                {
                    _connectingLine = value;
                }
            }
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="option">JsonElement to deserialize from.</param>
        /// <param name="strictMode">Whether to use strict mode to deserialize.
		/// If true, when encountering invalid setting values, an exception is thrown.
		/// Otherwise, these values are simply ignored.</param>
        public _MultiFunctionalDataLabelOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // A null offset means no x and y offset was given.
            _offset = null;
            _relativeAngle = default(double?);
            _angle = default(double?);
            // These defaults match the default values named in the placement and position
            // converter attributes, so a missing JSON setting and a fresh object agree.
            _placement = Placement.Auto;
            _position = AnnotationPosition.Outside;
            _shape = default(DataLabelShapeType?);
            _connectingLine = null;
            // Fields are initialized first so that deserialization only overwrites the settings
            // that appear in the JSON.
            if (option != null)
            {
                // The base constructor was given null, so the element is read here after the
                // defaults are in place, and the chosen strict mode applies to bad values.
                OptionSerializer.deserialize(this, (JsonElement)option);
            }
        }
    }
}
