namespace GrapeCity.ActiveReports.BarCodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    /********************************************************************************/
    /// <summary>
    /// Represents options for the MicroPDF417 encodation.
    /// </summary>
    public class MicroPDF417Options : BarCodeOptionsBase
    {
        #region Constants

        private const string Option_CompactionMode = "CompactionMode";
        private const string Option_SymbolVersion = "Version";
        private const string Option_SegmentIndex = "SegmentIndex";
        private const string Option_SegmentCount = "SegmentCount";
        private const string Option_FileID = "FileID";
        private const string Option_Encoding = "EncodingCodePage";

        internal const char FNC1 = '\u2000';

        #endregion

        #region Fields

        private MicroPDF417SymbolCompactionMode _compactionMode;
        private MicroPDF417SymbolVersion _symbolVersion;
        private int _segmentIndex;
        private int _segmentCount;
        private int _fileID;
        private Encoding _encoding;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of MicroPDF417Options.
        /// </summary>
        public MicroPDF417Options()
        {
            _segmentCount = 0;
            _segmentIndex = 0;
            _fileID = 0;
            _compactionMode = MicroPDF417SymbolCompactionMode.Auto;
            _symbolVersion = MicroPDF417SymbolVersion.ColumnPriorAuto;
            _encoding = DEFAULT_ENCODING;
        }

        /// <summary>
        /// Initializes a new instance of MicroPDF417Options from a specified string.
        /// </summary>        
        /// <param name="str">
        /// String which contains information about the MicroPDF417Options.
        /// </param>
        public MicroPDF417Options(string str)
            : this()
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Each comma-separated item is read as "Name=value". The text after the name plus
                // one character is taken as the value; that skipped character is the '='. Leading
                // spaces, such as those ToString writes after each comma, fall before the matched
                // name and are ignored.
                string[] values = str.Split(',');
                foreach (string value in values)
                {
                    // The names are tried in a fixed order with else-if, so each item sets at most
                    // one option. An item that matches no name is skipped silently.
                    int index = -1;
                    if ((index = value.IndexOf(Option_CompactionMode, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // Values read here go straight into the fields. They bypass the property
                        // setters, so no range check runs and no change notification is raised.
                        _compactionMode = (MicroPDF417SymbolCompactionMode)Enum.Parse(
                            typeof(MicroPDF417SymbolCompactionMode),
                            value.Substring(index + Option_CompactionMode.Length + 1),
                            true);
                    }
                    else if ((index = value.IndexOf(Option_SymbolVersion, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        _symbolVersion = (MicroPDF417SymbolVersion)Enum.Parse(
                            typeof(MicroPDF417SymbolVersion),
                            value.Substring(index + Option_SymbolVersion.Length + 1),
                            true);
                    }
                    else if ((index = value.IndexOf(Option_SegmentIndex, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // int.Parse throws on non-numeric text. The 0 to 99998 range is not
                        // enforced on this path.
                        _segmentIndex = int.Parse(value.Substring(index + Option_SegmentIndex.Length + 1));
                    }
                    else if ((index = value.IndexOf(Option_SegmentCount, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        _segmentCount = int.Parse(value.Substring(index + Option_SegmentCount.Length + 1));
                    }
                    else if ((index = value.IndexOf(Option_FileID, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        _fileID = int.Parse(value.Substring(index + Option_FileID.Length + 1));
                    }
                    else if ((index = value.IndexOf(Option_Encoding, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // Encoding.GetEncoding throws for a code page the runtime does not know.
                        _encoding = Encoding.GetEncoding(int.Parse(value.Substring(index + Option_Encoding.Length + 1)));
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies which compaction mode will be used to encode the input data string.
        /// </summary>
        [DefaultValue(MicroPDF417SymbolCompactionMode.Auto)]
        [NotifyParentProperty(true)]
        public MicroPDF417SymbolCompactionMode CompactionMode
        {
            get { return _compactionMode; }
            set
            {
                if (_compactionMode == value)
                    return;

                _compactionMode = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Specifies which symbol version of MicroPDF417 will be used to encode the input data.
        /// </summary>
        [DefaultValue(MicroPDF417SymbolVersion.ColumnPriorAuto)]
        [NotifyParentProperty(true)]
        public MicroPDF417SymbolVersion Version
        {
            get { return _symbolVersion; }
            set
            {
                if (_symbolVersion == value)
                    return;

                _symbolVersion = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Specifies the index of the segment.
        /// </summary>
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int SegmentIndex
        {
            get { return _segmentIndex; }
            set
            {
                if (_segmentIndex == value)
                    return;

                // The range check comes after the equality test, so assigning the value already
                // held never throws and never notifies. Accepted indexes run from 0 to 99998, one
                // below the SegmentCount ceiling.
                if (value < 0 || value > 99998)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417SegmentIndex);
                }

                _segmentIndex = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Specifies the total number of segments.
        /// </summary>
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int SegmentCount
        {
            get { return _segmentCount; }
            set
            {
                if (_segmentCount == value)
                    return;

                // Accepted counts run from 0 to 99999. Zero is the default, and ToString leaves it
                // out.
                if (value < 0 || value > 99999)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417SegmentCount);
                }

                _segmentCount = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Specifies the unique code that identifies the segment series corresponding to the input data.
        /// </summary>
        [DefaultValue(0)]
        [NotifyParentProperty(true)]
        public int FileID
        {
            get { return _fileID; }
            set
            {
                if (_fileID == value)
                    return;

                // Accepted file IDs run from 0 to 899. Anything outside that range throws before
                // the field changes.
                if (value < 0 || value > 899)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417FileID);
                }

                _fileID = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets and sets the encoding to be used for the Byte Compaction mode.
        /// </summary>
        [DefaultValue(65001)]
        [NotifyParentProperty(true)]
        public int EncodingCodePage
        {
            get { return _encoding.CodePage; }
            set
            {
                // Comparing code pages means that setting the current page again keeps the
                // existing Encoding instance and raises no notification.
                if (_encoding.CodePage == value)
                    return;
                _encoding = Encoding.GetEncoding(value);
                NotifyChangeValue();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        internal Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                // A null value stands for the default encoding. It counts as no change when the
                // default code page is already in use.
                if ((value == null && _encoding.CodePage == DEFAULT_ENCODING.CodePage) || (value != null && _encoding.CodePage == value.CodePage))
                    return;

                // Null is replaced by DEFAULT_ENCODING, so _encoding is never left null and the
                // CodePage reads elsewhere stay valid.
                _encoding = value ?? DEFAULT_ENCODING;
                NotifyChangeValue();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the MicroPDF417 options to its equivalent string representation.
        /// </summary>
        /// <returns>A string containing the value of the current instance of MicroPDF417Options.</returns>
        public override string ToString()
        {
            // When every option still holds its default, an empty string is returned. The builder
            // below therefore always receives at least one entry.
            if (this.CompactionMode == MicroPDF417SymbolCompactionMode.Auto
                && this.Version == MicroPDF417SymbolVersion.ColumnPriorAuto
                && this.SegmentIndex == 0
                && this.SegmentCount == 0
                && this.FileID == 0
                && this.EncodingCodePage == DEFAULT_ENCODING.CodePage)
            {
                return string.Empty;
            }

            // Each non-default option is appended as ", Name=value", so the output reads back
            // through the string constructor. For example, FileID 5 with SegmentCount 3 gives
            // "SegmentCount=3, FileID=5".
            StringBuilder sb = new StringBuilder();
            if (this.CompactionMode != MicroPDF417SymbolCompactionMode.Auto)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_CompactionMode,
                    this.CompactionMode);

            if (this.Version != MicroPDF417SymbolVersion.ColumnPriorAuto)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_SymbolVersion,
                    this.Version);

            if (this.SegmentIndex != 0)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_SegmentIndex,
                    this.SegmentIndex);

            if (this.SegmentCount != 0)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_SegmentCount,
                    this.SegmentCount);

            if (this.FileID != 0)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_FileID,
                    this.FileID);

            if (this.EncodingCodePage != DEFAULT_ENCODING.CodePage)
                sb.AppendFormat(
                    ", {0}={1}",
                    Option_Encoding,
                    this.EncodingCodePage);

            // This drops the leading ", " of the first entry. The early return above guarantees at
            // least two characters are present.
            sb.Remove(0, 2);
            return sb.ToString();
        }

        /// <summary>
        /// Creates the exact copy of the options.
        /// </summary>
        /// <returns> An exact copy of MicroPDF417Options with the same properties.</returns>
        public override object Clone()
        {
            MicroPDF417Options options = this;
            // The copy is made through the property setters, which re-apply the range checks.
            // Values equal to the defaults are skipped by the setters' equality tests.
            return new MicroPDF417Options()
            {
                CompactionMode = options.CompactionMode,
                EncodingCodePage = options.EncodingCodePage,
                FileID = options.FileID,
                SegmentCount = options.SegmentCount,
                SegmentIndex = options.SegmentIndex,
                Version = options.Version,
            };
        }
        #endregion
    }

    /********************************************************************************/

    /// <summary>
    /// Represents options for the MaxiCode encodation.
    /// </summary>
    public class MaxiCodeOptions : BarCodeOptionsBase
    {
        #region Fields

        private MaxiCodeMode _mode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of MaxiCodeOptions.
        /// </summary>
        public MaxiCodeOptions()
        {
            _mode = MaxiCodeMode.Mode4;
        }

        /// <summary>
        /// Initializes a new instance of MaxiCodeOptions from a specified string.
        /// </summary>        
        /// <param name="str">
        /// String which contains information about the MaxiCodeOptions.
        /// </param>
        public MaxiCodeOptions(string str)
            : this()
        {
            if (string.IsNullOrEmpty(str))
                return;

            // The length test requires at least one character after "Mode=". The prefix match
            // ignores case, and the enum name is parsed without regard to case.
            if (str.Length > 5 && str.StartsWith("Mode=", StringComparison.OrdinalIgnoreCase))
                _mode = (MaxiCodeMode)Enum.Parse(typeof(MaxiCodeMode), str.Substring(5), true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Specifies the mode in which the String is encoded.
        /// </summary>
        [DefaultValue(MaxiCodeMode.Mode4)]
        [NotifyParentProperty(true)]
        public MaxiCodeMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode == value)
                    return;

                _mode = value;
                this.NotifyChangeValue();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the MaxiCode options to its equivalent string representation.
        /// </summary>
        /// <returns>A string containing the value of the current instance of MaxiCodeOptions.</returns>
        public override string ToString()
        {
            // Only a non-default mode is written, as "Mode=" plus the enum name. This matches what
            // the string constructor reads back.
            if (this.Mode != MaxiCodeMode.Mode4)
                return "Mode=" + this.Mode.ToString();

            // Mode4 is the default, so it serializes to an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Creates the exact copy of the options.
        /// </summary>
        /// <returns> An exact copy of MaxiCodeOptions with the same properties.</returns>
        public override object Clone()
        {
            // The copy goes through the Mode setter, which raises a notification only when the
            // mode differs from Mode4.
            return new MaxiCodeOptions()
            {
                Mode = this.Mode,
            };
        }

        #endregion
    }

    /********************************************************************************/

    /// <summary>
    /// Represents options for the GS1Composite encodation.
    /// </summary>
    public class GS1CompositeOptions : BarCodeOptionsBase
    {
        #region Constants

        private const string Option_Type = "Type";
        private const string Option_Value = "Value";

        internal const char FNC1 = '\u2000';

        #endregion

        #region Fields

        private GS1CompositeType _type;
        private string _value = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of GS1CompositeOptions.
        /// </summary>
        public GS1CompositeOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of GS1CompositeOptions from a specified string.
        /// </summary>        
        /// <param name="str">
        /// String which contains information about the GS1CompositeOptions.
        /// </param>
        public GS1CompositeOptions(string str) : this()
        {
            if (string.IsNullOrEmpty(str))
                return;

            // Items are split on commas. Items after a Value item that do not start a new Type
            // entry are rejoined to the Value, so a Value may contain commas.
            string[] values = str.Split(',');
            bool inValue = false;
            foreach (string value in values)
            {
                int index = -1;
                // This match uses InvariantCulture, which is case-sensitive, unlike the ordinal
                // ignore-case matching in the other option classes.
                if (inValue && !value.TrimStart().StartsWith(Option_Type + "=", StringComparison.InvariantCulture))
                {
                    _value += "," + value;
                }
                else if ((index = value.IndexOf(Option_Type, StringComparison.InvariantCulture)) >= 0)
                {
                    _type = (GS1CompositeType)Enum.Parse(
                        typeof(GS1CompositeType),
                        value.Substring(index + Option_Type.Length + 1),
                        true);
                    inValue = false;
                }
                else if ((index = value.IndexOf(Option_Value, StringComparison.InvariantCulture)) >= 0)
                {
                    // Everything after "Value=" is kept as-is, including any spaces.
                    _value = value.Substring(index + Option_Value.Length + 1);
                    inValue = true;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of GS1CompositeOptions.
        /// </summary>        
        /// <param name="type">
        /// A value for <see cref="Type"/> parameter.
        /// </param>
        /// <param name="value"> 
        /// A value for <see cref="Value"/> parameter.
        /// </param>
        public GS1CompositeOptions(GS1CompositeType type, string value)
            : this()
        {
            _type = type;
            // A null value is stored as an empty string, so ToString and the default comparison
            // see "".
            _value = value ?? string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the encodation.
        /// </summary>
        [DefaultValue(GS1CompositeType.None)]
        [NotifyParentProperty(true)]
        public GS1CompositeType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    this.NotifyChangeValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets a data string that will be encoded by any CC-C composite component according the <see cref="Type"/>.
        /// </summary>
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        public string Value
        {
            get { return _value; }
            set
            {
                // Unlike the constructor, this setter stores null as given, without substituting
                // an empty string.
                if (_value != value)
                {
                    _value = value;
                    this.NotifyChangeValue();
                }
            }
        }

        /// <summary>
        /// Converts the GS1Composite options to its equivalent string representation.
        /// </summary>
        /// <returns>A string containing the value of the current instance of GS1CompositeOptions.</returns>
        public override string ToString()
        {
            // An empty string is returned when Type is None and Value is null or empty. In every
            // other case at least one entry is appended below.
            if (_type == GS1CompositeType.None && string.IsNullOrEmpty(_value))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            if (this.Type != GS1CompositeType.None)
            {
                sb.AppendFormat(", {0}={1}", Option_Type, this.Type);
            }

            if (!string.IsNullOrEmpty(this.Value))
            {
                sb.AppendFormat(", {0}={1}", Option_Value, this.Value);
            }

            // This drops the leading ", ". For example, Type set and Value "abc" gives
            // "Type=<name>, Value=abc".
            sb.Remove(0, 2);
            return sb.ToString();
        }

        /// <summary>
        /// Creates the exact copy of the options.
        /// </summary>
        /// <returns> An exact copy of GS1CompositeOptions with the same properties.</returns>
        public override object Clone()
        {
            GS1CompositeOptions options = this;
            return new GS1CompositeOptions()
            {
                Type = options.Type,
                Value = options.Value,
            };
        }

        #endregion
    }

    /********************************************************************************/

    /// <summary>
    /// Represents options for the Aztec encodation.
    /// </summary>
    public class AztecOptions : BarCodeOptionsBase
    {
        #region Constants

        /// <summary>
        /// Specifies the name of ErrorCorrection property. Can be used to <see cref="BarCodeBase.EncodeOptions"/> jobs.
        /// </summary>
        /// <example>
        /// <code>
        /// BarCode barCode = new BarCode();
        /// barCode.Symbology = Symbology.Aztec;
        /// barCode.EncodeOptions = string.Concat(AztecOptions.ErrorCorrectionPropertyName, "=", 50);
        /// </code>
        /// </example>
        internal const string ErrorCorrectionPropertyName = "ErrorCorrection";

        /// <summary>
        /// Specifies the name of Layers property. Can be used to <see cref="BarCodeBase.EncodeOptions"/> jobs.
        /// </summary>
        internal const string LayersPropertyName = "Layers";

        /// <summary>
        /// Specifies the name of Encoding property. Can be used to <see cref="BarCodeBase.EncodeOptions"/> jobs.
        /// </summary>
        internal const string EncodingPropertyName = "EncodingCodePage";

        /// <summary>
        /// Specifies the default value of ErrorCorrection (=33) percentages.
        /// </summary>
        /// <remarks>This is the default value of the ErrorCorrection property.</remarks>
        internal const int DEFAULT_ERRORCORRECTION = 33;

        /// <summary>
        /// Specifies the default value of Layers (=0) number.
        /// </summary>
        /// <remarks>This is the default value of the Layers property.</remarks>
        internal const int DEFAULT_LAYERS = 0;

        #endregion

        #region Fields

        private int _errorCorrection;
        private int _layers;
        private Encoding _encoding;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Defines class constructor
        /// </summary>
        public AztecOptions()
        {
            _errorCorrection = DEFAULT_ERRORCORRECTION;
            _layers = DEFAULT_LAYERS;
            _encoding = DEFAULT_ENCODING;
        }

        /// <summary>
        /// Initializes a new instance of AztecOptions from a specified string.
        /// </summary>        
        /// <param name="str">
        /// String which contains information about the AztecOptions.
        /// </param>
        /// <example>
        /// <code>
        /// AztecOptions aztecOptions = new AztecOptions(string.Format("{0}=50", AztecOptions.ErrorCorrectionPropertyName));
        /// </code>
        /// </example>
        public AztecOptions(string str)
            : this()
        {
            if (string.IsNullOrEmpty(str))
                return;

            // Items use the same "Name=value" form as ToString produces. Numeric values go through
            // int.Parse and skip the setter range checks.
            string[] values = str.Split(',');
            foreach (string value in values)
            {
                int index = -1;
                // These are separate if statements, not else-if, so every item is tested against
                // all three names.
                if ((index = value.IndexOf(ErrorCorrectionPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    _errorCorrection = int.Parse(
                        value.Substring(index + ErrorCorrectionPropertyName.Length + 1));
                }

                if ((index = value.IndexOf(LayersPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    _layers = int.Parse(
                        value.Substring(index + LayersPropertyName.Length + 1));
                }

                if ((index = value.IndexOf(EncodingPropertyName, StringComparison.OrdinalIgnoreCase)) >= 0)
                {
                    _encoding = Encoding.GetEncoding(
                        int.Parse(value.Substring(index + EncodingPropertyName.Length + 1)));
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the Aztec options to its equivalent string representation.
        /// </summary>
        /// <returns>A string containing the value of the current instance of AztecOptions.</returns>
        public override string ToString()
        {
            // When all three options hold their defaults, an empty string is returned. This
            // guarantees the builder is non-empty when the leading separator is removed.
            if (_errorCorrection == DEFAULT_ERRORCORRECTION
                && _layers == DEFAULT_LAYERS
                && _encoding.CodePage == DEFAULT_ENCODING.CodePage)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            if (this.ErrorCorrection != DEFAULT_ERRORCORRECTION)
                sb.AppendFormat(", {0}={1}", ErrorCorrectionPropertyName, this.ErrorCorrection);

            if (this.Layers != DEFAULT_LAYERS)
                sb.AppendFormat(", {0}={1}", LayersPropertyName, this.Layers);

            if (this.EncodingCodePage != DEFAULT_ENCODING.CodePage)
                sb.AppendFormat(", {0}={1}", EncodingPropertyName, this.EncodingCodePage);

            // This removes the ", " before the first entry. For example, ErrorCorrection 50 alone
            // gives "ErrorCorrection=50".
            sb.Remove(0, 2);
            return sb.ToString();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies an error correction level between 5 and 95. The values between 5 and 10 generate a compact symbol, otherwise a fullrange symbol will be generated.
        /// </summary>
        [DefaultValue(DEFAULT_ERRORCORRECTION)]
        [NotifyParentProperty(true)]
        public int ErrorCorrection
        {
            get { return _errorCorrection; }
            set
            {
                if (_errorCorrection == value)
                    return;

                // Levels from 5 to 95 are accepted; the default is 33. Values outside that range
                // throw and leave the field unchanged.
                if (value < 5 || value > 95)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.AztecErrorCorrection);
                }

                _errorCorrection = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// When positive specifies the number of layers. A negative one means to generate a compact symbol. The number implies the size of the symbol.
        /// </summary>
        [DefaultValue(DEFAULT_LAYERS)]
        [NotifyParentProperty(true)]
        public int Layers
        {
            get { return _layers; }
            set
            {
                if (_layers == value)
                    return;

                // Accepted layer values run from -4 to 32. Negative values request a compact
                // symbol, and zero is the default.
                if (value < -4 || value > 32)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.AztecLayers);
                }

                _layers = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets and sets the encoding to be used.
        /// </summary>
        [DefaultValue(65001)]
        [NotifyParentProperty(true)]
        public int EncodingCodePage
        {
            get { return _encoding.CodePage; }
            set
            {
                if (_encoding.CodePage == value)
                    return;
                // Encoding.GetEncoding throws for an unknown code page, which leaves the previous
                // encoding in place.
                _encoding = Encoding.GetEncoding(value);
                NotifyChangeValue();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        internal Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                // Null means the default encoding. Passing null while the default is already set
                // counts as no change.
                if ((value == null && _encoding.CodePage == DEFAULT_ENCODING.CodePage) || (value != null && _encoding.CodePage == value.CodePage))
                    return;

                _encoding = value ?? DEFAULT_ENCODING;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Creates the exact copy of the options.
        /// </summary>
        /// <returns> An exact copy of AztecOptions with the same properties.</returns>
        public override object Clone()
        {
            AztecOptions options = this;
            // The copy goes through the setters, so ErrorCorrection and Layers are range-checked
            // again and only non-default values raise notifications.
            return new AztecOptions()
            {
                ErrorCorrection = options.ErrorCorrection,
                Layers = options.Layers,
                EncodingCodePage = options.EncodingCodePage,
            };
        }

        #endregion
    }
}
