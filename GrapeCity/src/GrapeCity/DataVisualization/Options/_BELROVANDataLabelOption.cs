using GrapeCity.DataVisualization.Chart;
using System;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    ///<summary>
    ///A class representing the data label object.
    /// <para> </para>
    ///<para>*[Samples](DataVisualization/Chart/Overview/Data_Presentation#Labels)</para>
    ///<para>*[TypeScript Definitions](~/assets/offlinedocs/webhelp/ActiveReports/DataVisualization.api.d.ts)</para>
    ///</summary>
    public class _BELROVANDataLabelOption : _DataLabelOption, IGCESDataLabelOption
    {
        private string _offset;
        private IGCESShapeOption _shape;
        private DataLabelAxisPlacement _yPlacement;
        private DataLabelAxisPlacement _xPlacement;
        private BELROVANPosition _position;
        private DataLabelAngleType _angle;
        private ConnectingLineType _connectingLineType;
        private ILineStyleOption _connectingLine;

        /// <summary>
        /// The base receives no JSON; this class sets its own defaults first and then applies the
        /// JSON itself.
        /// </summary>
        public _BELROVANDataLabelOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Offset stays null unless the JSON provides one, and it is kept as a string so
            // numeric and unit forms such as "5px" or "10%" fit in the same field.
            _offset = null;
            // Shape begins as a default object, matching the null replacement in its setter, so
            // shape is never null.
            _shape = new _BELROVANShapeOption(null, false);
            // Both axis placements start at Far, which matches the defaults declared on their
            // converters; if either side changes, the other should change with it.
            _yPlacement = DataLabelAxisPlacement.Far;
            _xPlacement = DataLabelAxisPlacement.Far;
            _position = BELROVANPosition.Outside;
            _angle = DataLabelAngleType.PerpendicularToY;
            // The connecting line type defaults to Always, but the connecting line style itself
            // starts as null, so the type and the style are set independently.
            _connectingLineType = ConnectingLineType.Always;
            _connectingLine = null;
            // Every default is assigned before deserializing, so a property absent from the JSON
            // keeps the value set above and a null option keeps them all.
            if (option != null)
                OptionSerializer.deserialize(this, option, null);

        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the string of '<c>ConnectingLineType</c>' enumeration to specify when the label connecting line shows. </span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>ConnectingLineType enumeration</c>
        ///<para></para>
        ///Default: Always
        ///<para></para>
        ///Please refer to <see href="../enums/DataVisualization_Option_Enums_ConnectingLineType.html">ConnectingLineType</see> enumeration for supported values.
        ///</remarks>
        [JsonConverter(typeof(_EnumConverter), true, typeof(ConnectingLineType), ConnectingLineType.Always)]
        public ConnectingLineType connectingLineType
        {
            get
            {
                return _connectingLineType;
            }
            set
            {
                // Every setter stores the new value without further checks, so any enum value is
                // accepted here.
                if (_connectingLineType != value)
                    _connectingLineType = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the string of '<c>DataLabelAngleType</c>' enumeration to specify the angle type of data label. </span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>DataLabelAngleType enumeration</c>
        ///<para></para>
        ///Default: PerpendicularToY
        ///<para></para>
        ///Please refer to <see href="../enums/DataVisualization_Option_Enums_DataLabelAngleType.html">DataLabelAngleType</see> enumeration for supported values.
        ///</remarks>
        [JsonConverter(typeof(_EnumConverter), true, typeof(DataLabelAngleType), DataLabelAngleType.PerpendicularToY)]
        public DataLabelAngleType angle
        {
            get
            {
                return _angle;
            }
            set
            {
                if (_angle != value)
                    _angle = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the string of '<c>BELROVANPosition</c>' enumeration to specify the position type of data label.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>BELROVANPosition enumeration</c>
        ///<para></para>
        ///Default: Outside
        ///<para></para>
        ///Please refer to <see href="../enums/DataVisualization_Option_Enums_BELROVANPosition.html">BELROVANPosition</see> enumeration for supported values.
        ///</remarks>
        [JsonConverter(typeof(_EnumConverter), true, typeof(BELROVANPosition), BELROVANPosition.Outside)]
        public BELROVANPosition position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_position != value)
                    _position = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the string of '<c>DataLabelAxisPlacement</c>' enumeration to specify the  x axis placement type for data label.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>DataLabelAxisPlacement enumeration</c>
        ///<para></para>
        ///Default: Far
        ///<para></para>
        ///Please refer to <see href="../enums/DataVisualization_Option_Enums_DataLabelAxisPlacement.html">DataLabelAxisPlacement</see> enumeration for supported values.
        ///</remarks>
        [JsonConverter(typeof(_EnumConverter), true, typeof(DataLabelAxisPlacement), DataLabelAxisPlacement.Far)]
        public DataLabelAxisPlacement xPlacement
        {
            get
            {
                return _xPlacement;
            }
            set
            {
                if (_xPlacement != value)
                    _xPlacement = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the string of '<c>DataLabelAxisPlacement</c>' enumeration to specify the y axis placement type for data label</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>DataLabelAxisPlacement enumeration</c>
        ///<para></para>
        ///Default: Far
        ///<para></para>
        ///Please refer to <see href="../enums/DataVisualization_Option_Enums_DataLabelAxisPlacement.html">DataLabelAxisPlacement</see> enumeration for supported values.
        ///</remarks>
        [JsonConverter(typeof(_EnumConverter), true, typeof(DataLabelAxisPlacement), DataLabelAxisPlacement.Far)]
        public DataLabelAxisPlacement yPlacement
        {
            get
            {
                return _yPlacement;
            }
            set
            {
                if (_yPlacement != value)
                    _yPlacement = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the data label shape object.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>_BELROVANShapeOption</c>
        ///<para></para>
        ///Default: _BELROVANShapeOption object
        ///</remarks>
        [JsonConverter(typeof(_OptionConverter), false, "_BELROVANShapeOption")]
        public IGCESShapeOption shape
        {
            get
            {
                return _shape;
            }
            set
            {
                // A null shape is swapped for a new default shape object instead of being stored,
                // so readers can use shape without a null check.
                if (value == null)
                    value = new _BELROVANShapeOption(null, false);

                if (_shape != value)
                    _shape = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the offset of the data label between label shape and pie piece in pie/doughnut..</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: Number/String. Examples of number: 10 ; Examples of string: "5px"/"10%"
        ///<para></para>
        ///Default: null
        ///</remarks>
        [JsonConverter(typeof(_StringConverter), true)]
        public string offset
        {
            get
            {
                return _offset;
            }
            set
            {
                // The value is stored exactly as given, with no parsing, and null clears the
                // offset back to its default.
                if (_offset != value)
                    _offset = value;
            }
        }

        ///<summary>
        ///<para><span class="remarksNormalColor">Specifies the data label connecting line options object.</span></para>
        ///[Sample](DataVisualization/Chart/Overview/Data_Presentation#Labels)
        ///</summary>
        ///<remarks>
        ///
        ///<para></para>
        ///Type: <c>_LineStyleOption</c>
        ///<para></para>
        ///Default: null
        ///</remarks>
        [JsonConverter(typeof(_LineStyleOptionConverter), true)]
        public ILineStyleOption connectingLine
        {
            get
            {

                return _connectingLine;
            }
            set
            {
                // Unlike shape and forecast, a null connecting line is stored as it is, so readers
                // must allow for null here.
                if (_connectingLine != value)
                {
                    _connectingLine = value;
                }
            }
        }
    }
}
