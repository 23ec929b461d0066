using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// Represents the options for MicroPDF417 Bar Code.
    /// </summary>
    /// <seealso cref="MicroPDF417SymbolCompactionMode"/>
    /// <seealso cref="MicroPDF417SymbolVersion"/>
    public class MicroPDF417Options : BarCodeOptionsBase
    {
        /// <summary>
        /// Gets or sets the symbol's compaction method, which overrides the default compaction method chosen 
        /// based on the input data. This is an advanced option for users who expect to be decoding MicroPDF417 
        /// symbols with the ECMA decoder.
        /// </summary>
        [DefaultValue(MicroPDF417SymbolCompactionMode.Auto), NotifyParentProperty(true)]
        public MicroPDF417SymbolCompactionMode CompactionMode
        {
            get { return this._compactionMode; }
            set
            {
                if (this._compactionMode == value)
                    return;

                this._compactionMode = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the symbol's size.
        /// </summary>
        [DefaultValue(MicroPDF417SymbolVersion.ColumnPriorAuto), NotifyParentProperty(true)]
        public MicroPDF417SymbolVersion Version
        {
            get { return this._symbolVersion; }
            set
            {
                if (this._symbolVersion == value)
                    return;

                this._symbolVersion = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the index used to mark the order in which a symbol appears when constructing 
        /// Structured Append sequences. These Structured Append sequences cause a symbol to be divided into various parts.
        /// </summary>
        [DefaultValue(0), NotifyParentProperty(true)]
        public int SegmentIndex
        {
            get { return this._segmentIndex; }
            set
            {
                if (this._segmentIndex == value)
                    return;

                // Only this setter checks the range; the string constructor writes the field
                // directly, so a parsed value outside 0..99998 is kept unchecked.
                if (value < 0 || value > 99998)
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417SegmentIndex);

                this._segmentIndex = value;

                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the number of symbols which will be encoded as an Structured Append sequence.
        /// </summary>
        [DefaultValue(0), NotifyParentProperty(true)]
        public int SegmentCount
        {
            get { return this._segmentCount; }
            set
            {
                if (this._segmentCount == value)
                    return;

                // Allowed range is 0..99999, one more than SegmentIndex's upper bound, so the
                // largest index stays below the largest count.
                if (value < 0 || value > 99999)
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417SegmentCount);

                this._segmentCount = value;

                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the unique symbol Sequence ID that identifies the members of a given Structured Append Sequence.
        /// </summary>
        [DefaultValue(0), NotifyParentProperty(true)]
        public int FileID
        {
            get { return this._fileID; }
            set
            {
                if (this._fileID == value)
                    return;

                // FileID accepts 0..899; the string constructor bypasses this check as it does for
                // the other ranges.
                if (value < 0 || value > 899)
                    throw new BarCodeException(BarCodeException.ErrorCodes.MicroPDF417FileID);

                this._fileID = value;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the Encoding CodePage used to encode byte data.
        /// </summary>
        [DefaultValue(65001), NotifyParentProperty(true)]
        public int EncodingCodePage
        {
            get { return this._encoding.CodePage; }
            set
            {
                if (this._encoding.CodePage == value)
                    return;

                // Encoding.GetEncoding throws for a code page the platform does not know, so the
                // field keeps its old encoding and no notification is raised.
                this._encoding = System.Text.Encoding.GetEncoding(value);
                this.NotifyChangeValue();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal System.Text.Encoding Encoding
        {
            get { return this._encoding; }
            set
            {
                // Null means reset to the default encoding; when the current code page is already
                // the default, nothing changes and no notification is raised.
                if (value == null && this._encoding.CodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage)
                    return;

                // Encodings are compared by code page only, so another instance with the same code
                // page is not treated as a change.
                if (value != null && this._encoding.CodePage == value.CodePage)
                    return;

                this._encoding = value ?? BarCodeOptionsBase.DEFAULT_ENCODING;
                this.NotifyChangeValue();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MicroPDF417Options"/> class.
        /// </summary>
        public MicroPDF417Options()
        {
            this._segmentCount = 0;
            this._segmentIndex = 0;
            this._fileID = 0;
            this._compactionMode = MicroPDF417SymbolCompactionMode.Auto;
            this._symbolVersion = MicroPDF417SymbolVersion.ColumnPriorAuto;
            this._encoding = BarCodeOptionsBase.DEFAULT_ENCODING;
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="MicroPDF417Options"/> class from string.
        /// </summary>
        /// <param name="str">The string.</param>
        public MicroPDF417Options(string str) : this()
        {
            // A null or empty string leaves every option at the default set by the parameterless
            // constructor.
            if (!string.IsNullOrEmpty(str))
            {
                var opts = str.Split(',');

                foreach (var opt in opts)
                {
                    // Each entry is matched by substring search for the key name, and the value
                    // starts one character past the key, skipping the '=' (for example "FileID=5"
                    // gives "5"). The keys are tested in this order and only the first match
                    // applies, so a key contained in another key would be taken by whichever is
                    // tested first.
                    int idx = -1;

                    if ((idx = opt.IndexOf(MicroPDF417Options.Option_CompactionMode, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // Enum.Parse ignores case here and throws on an unknown name, so one bad
                        // entry makes the whole constructor fail.
                        this._compactionMode = (MicroPDF417SymbolCompactionMode)Enum.Parse(typeof(MicroPDF417SymbolCompactionMode), 
                            opt.Substring(idx + MicroPDF417Options.Option_CompactionMode.Length + 1), true);
                    }
                    else if ((idx = opt.IndexOf(MicroPDF417Options.Option_SymbolVersion, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        this._symbolVersion = (MicroPDF417SymbolVersion)Enum.Parse(typeof(MicroPDF417SymbolVersion), 
                            opt.Substring(idx + MicroPDF417Options.Option_SymbolVersion.Length + 1), true);
                    }
                    else if ((idx = opt.IndexOf(MicroPDF417Options.Option_SegmentIndex, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        // Numbers are parsed without the range checks of the setters; int.Parse
                        // throws on text that is not a number.
                        this._segmentIndex = int.Parse(opt.Substring(idx + MicroPDF417Options.Option_SegmentIndex.Length + 1));
                    }
                    else if ((idx = opt.IndexOf(MicroPDF417Options.Option_SegmentCount, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        this._segmentCount = int.Parse(opt.Substring(idx + MicroPDF417Options.Option_SegmentCount.Length + 1));
                    }
                    else if ((idx = opt.IndexOf(MicroPDF417Options.Option_FileID, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        this._fileID = int.Parse(opt.Substring(idx + MicroPDF417Options.Option_FileID.Length + 1));
                    }
                    else if ((idx = opt.IndexOf(MicroPDF417Options.Option_Encoding, StringComparison.OrdinalIgnoreCase)) >= 0)
                    {
                        this._encoding = System.Text.Encoding.GetEncoding(int.Parse(opt.Substring(idx + MicroPDF417Options.Option_Encoding.Length + 1)));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the string representation of this instance with specified values.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // When every option is at its default the text form is empty, which matches what the
            // string constructor treats as "all defaults".
            if (this._compactionMode == MicroPDF417SymbolCompactionMode.Auto &&
                this._symbolVersion == MicroPDF417SymbolVersion.ColumnPriorAuto &&
                this._segmentIndex == 0)
            {
                if (this._segmentCount == 0 &&
                    this._fileID == 0 &&
                    this._encoding.CodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage)
                    return string.Empty;
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (this._compactionMode != MicroPDF417SymbolCompactionMode.Auto) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_CompactionMode, this._compactionMode);
            if (this._symbolVersion != MicroPDF417SymbolVersion.ColumnPriorAuto) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_SymbolVersion, this._symbolVersion);
            if (this._segmentIndex != 0) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_SegmentIndex, this._segmentIndex);
            if (this._segmentCount != 0) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_SegmentCount, this._segmentCount);
            if (this._fileID != 0) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_FileID, this._fileID);
            if (this._encoding.CodePage != DEFAULT_ENCODING.CodePage) 
                result.AppendFormat(", {0}={1}", MicroPDF417Options.Option_Encoding, this._encoding.CodePage);
            // Each appended entry begins with ", "; removing the first two characters strips the
            // leading separator. The early return above ensures at least one entry exists here.
            result.Remove(0, 2);

            return result.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality compares text forms, so any object whose ToString matches is equal,
            // including an instance of another type. GetHashCode is not overridden to match.
            return obj != null && obj.ToString() == this.ToString();
        }

        /// <summary>
        /// Creates new MicroPDF417Options copying the properties from the current one.
        /// </summary>
        /// <returns>The cloned instance of MicroPDF417Options class.</returns>
        public override object Clone()
        {
            // Copying goes through the public setters, so range checks run again and throw if the
            // source holds an out-of-range value that came from the string constructor.
            return new MicroPDF417Options() 
            { 
                CompactionMode = this.CompactionMode,
                EncodingCodePage = this.EncodingCodePage,
                FileID = this.FileID,
                SegmentCount = this.SegmentCount,
                SegmentIndex = this.SegmentIndex,
                Version = this.Version
            };
        }

        internal const char FNC1 = '\u2000'; // Unicode Character “EN QUAD” (U+2000)

        private const string Option_CompactionMode = "CompactionMode";
        private const string Option_SymbolVersion = "Version";
        private const string Option_SegmentIndex = "SegmentIndex";
        private const string Option_SegmentCount = "SegmentCount";
        private const string Option_FileID = "FileID";
        private const string Option_Encoding = "EncodingCodePage";

        private MicroPDF417SymbolCompactionMode _compactionMode;
        private MicroPDF417SymbolVersion _symbolVersion;
        private int _segmentIndex;
        private int _segmentCount;
        private int _fileID;
        private System.Text.Encoding _encoding;
    }
}
