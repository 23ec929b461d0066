using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using BarCodeStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.BarCodeStyle;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    using MicroQRVersion = GrapeCity.ActiveReports.BarCodes.MicroQRVersion;
    /// <summary>
    /// Designer for the Barcode control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class BarcodeDesigner : ReportControlDesignerWithFont
    {
        /// <summary>
        /// Initialize the instance  by specifying he component.
        /// </summary>
        /// <param name="component"></param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // All four 2D code types are reset to the default code page whenever a designer
            // attaches, replacing any code page the component already held.
            Barcode.DataMatrix.EncodingCodePage = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage;
            Barcode.MicroQRCode.EncodingCodePage = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage;
            Barcode.QRCode.EncodingCodePage = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage;
            Barcode.Aztec.EncodingCodePage = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage;
        }

        /// <summary>
        /// Filters the properties to expose for barcodes.
        /// </summary>
        /// <param name="properties">An <see cref="T:System.Collections.IDictionary" /> containing the properties for the class of the component.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // The barcode's own option properties are removed and then added back below as
            // designer-level properties with the same names. The grid therefore edits them through
            // the Design* wrappers and their converters.
            foreach (string propertyName in RemovePropertyNames)
            {
                properties.Remove(propertyName);
            }

            foreach (string propertyName in FloatPropertyNames)
            {
                ControlDesignersImpl.UpdatePropertyTypeConverter(properties, propertyName,
                    typeof(FloatTypeConverter));
            }

            // Each property is marked Hidden for serialization because the wrapper only reflects
            // the values stored on the barcode itself.
            properties.Add(SupplementOptionsPropertyName, 
                TypeDescriptor.CreateProperty(GetType(), SupplementOptionsPropertyName, typeof(DesignSupplementOptions),
                new CategoryAttribute("Appearance"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_Barcode_SupplementOptions"),
                new TypeConverterAttribute(typeof(BarCodeSupplementOptionsConverter))));
            properties.Add(QuietZonePropertyName, 
                TypeDescriptor.CreateProperty(GetType(), QuietZonePropertyName, typeof(DesignQuietZone),
                new CategoryAttribute("Appearance"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_Barcode_QuietZone"),
                new TypeConverterAttribute(typeof(BarCodeQuietZoneTypeConverter))));
            properties.Add(DataMatrixPropertyName, 
                TypeDescriptor.CreateProperty(GetType(), DataMatrixPropertyName, typeof(DesignDataMatrix),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_DataMatrix"),
                new TypeConverterAttribute(typeof(DataMatrixConverter))));
            properties.Add(MicroQRCodePropertyName, 
                TypeDescriptor.CreateProperty(GetType(), MicroQRCodePropertyName, typeof(DesignMicroQRCode),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_MicroQRCode"),
                new TypeConverterAttribute(typeof(MicroQRCodeConverter))));
            properties.Add(QRCodePropertyName, 
                TypeDescriptor.CreateProperty(GetType(), QRCodePropertyName, typeof(DesignQRCode),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_QRCode"),
                new TypeConverterAttribute(typeof(QRCodeConverter))));
            properties.Add(Code49PropertyName, 
                TypeDescriptor.CreateProperty(GetType(), Code49PropertyName, typeof(DesignCode49),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_Code49"),
                new TypeConverterAttribute(typeof(Code49Converter))));
            properties.Add(GS1CompositePropertyName, 
                TypeDescriptor.CreateProperty(GetType(), GS1CompositePropertyName, typeof(DesignGS1Composite),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_GS1Composite"),
                new TypeConverterAttribute(typeof(GS1CompositeOptionsConverter))));
            properties.Add(Code128PropertyName,
                TypeDescriptor.CreateProperty(this.GetType(), Code128PropertyName, typeof(DesignCode128),
                    new CategoryAttribute("Misc"),
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                    new LocalizedDescriptionAttribute2("Desc_Code128"),
                    new TypeConverterAttribute(typeof(Code128Converter))));
            properties.Add(MaxiCodePropertyName, 
                TypeDescriptor.CreateProperty(GetType(), MaxiCodePropertyName, typeof(DesignMaxiCode),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_MaxiCode"),
                new TypeConverterAttribute(typeof(MaxiCodeConverter))));
            properties.Add(MicroPDF417PropertyName, 
                TypeDescriptor.CreateProperty(GetType(), MicroPDF417PropertyName, typeof(DesignMicroPDF417),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_MicroPDF417"),
                new TypeConverterAttribute(typeof(MicroPDF417OptionsConverter))));
            properties.Add(PDF417PropertyName, 
                TypeDescriptor.CreateProperty(GetType(), PDF417PropertyName, typeof(DesignPDF417),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_PDF417"),
                new TypeConverterAttribute(typeof(PDF417Converter))));
            properties.Add(RssExpandedStackedProperyName, 
                TypeDescriptor.CreateProperty(GetType(), RssExpandedStackedProperyName, typeof(DesignRssExpandedStacked),
                new CategoryAttribute("Misc"),
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                new LocalizedDescriptionAttribute2("Desc_RssExpandedStacked"),
                new TypeConverterAttribute(typeof(RssExpandedStackedConverter))));
            properties.Add(AztecProperyName,
                TypeDescriptor.CreateProperty(this.GetType(), AztecProperyName, typeof(DesignAztec),
                    new CategoryAttribute("Misc"),
                    new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                    new LocalizedDescriptionAttribute2("Desc_Aztec"),
                    new TypeConverterAttribute(typeof(AztecConverter))));
        }

        #region Barcodes Options nested classes

        /// <summary>
        /// Container of Barcode Rss Expanded Stacked options.
        /// </summary>
        public sealed class DesignRssExpandedStacked : ICloneable
        {
            private int m_RowCount;
      
            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designRssExpandedStacked = this;
                return new DesignRssExpandedStacked
                {
                    RowCount = designRssExpandedStacked.RowCount
                };
            }

            #endregion

            internal DesignRssExpandedStacked()
            {
                RowCount = 2;
            }

            internal DesignRssExpandedStacked(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    // The "rowcount=" prefix is matched case-insensitively and must be followed by
                    // at least one character. Other entries are ignored.
                    if (spec.Length > 9 && spec.Substring(0, 9).ToLower() == "rowcount=")
                    {
                        RowCount = Int32.Parse(spec.Substring(9));
                    }
                }
            }

            /// <summary>
            /// Converts string representation of <see cref="DesignRssExpandedStacked">Rss Expanded Stacked options.</see> options
            /// to <see cref="DesignRssExpandedStacked">Rss Expanded Stacked options.</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                // The default of 2 rows produces an empty string, so only a non-default row count
                // is stored.
                if (RowCount != 2)
                    return "RowCount=" + RowCount.ToString();
                return "";
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DesignRssExpandedStacked"/> class.
            /// </summary>
            /// <param name="rowCount">The row count.</param>
            public DesignRssExpandedStacked(int rowCount)
            {
                RowCount = rowCount;
            }

            /// <summary>
            /// Row count.
            /// If value is increased the images size can be changed.
            /// </summary>
            [
                DefaultValue(2),
                LocalizedDescriptionAttribute2("Desc_RssExpandedStackedOptions_RowCount"),
                NotifyParentProperty(true)]
            public int RowCount
            {
                get { return m_RowCount; }
                set
                {
                    if (m_RowCount == value)
                        return;
                    // Rows must be within 1 to 11. Because of the equality check above, assigning
                    // the value already held never throws.
                    if (value < 1 || value > 11)
                        throw new Exception(CommonResources.RssExpandedStackedOutOfRange);
                    m_RowCount = value;
                }
            }
        }

        /// <summary>
        /// Container of Barcode PDF417 options.
        /// </summary>
        public sealed class DesignPDF417 : ICloneable
        {
            /// <summary>
            /// The property specified the Column value.
            /// </summary>
            private int m_Col;
            /// <summary>
            /// The property specified the Row value.
            /// </summary>
            private int m_Row;
            /// <summary>
            /// The property specified the ErrorLevel value.
            /// </summary>
            private int m_ErrorLevel;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designPDF417 = this;
                return new DesignPDF417
                {
                    Column = designPDF417.Column,
                    ErrorLevel = designPDF417.ErrorLevel,
                    Row = designPDF417.Row,
                    Type = designPDF417.Type
                };
            }

            #endregion

            internal DesignPDF417()
            {
                // A chained assignment sets Row, ErrorLevel and Column all to -1, which is auto.
                int r = Row = ErrorLevel = -1;
                Column = r;
                Type = PDF417Type.Normal;
            }

            /// <summary>
            /// Converts string representation of <see cref="DesignPDF417">PDF417 options</see>
            /// to <see cref="DesignPDF417">PDF417 options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                string str = "";
                if (this.Column != -1)
                {
                    str += ",Col=" + this.Column.ToString();
                }
                if (this.Row != -1)
                {
                    str += ",Row=" + this.Row.ToString();
                }
                if (this.ErrorLevel != -1)
                {
                    str += ",Err=" + this.ErrorLevel.ToString();
                }
                if (this.Type != PDF417Type.Normal)
                {
                    str += ",Simple";
                }
                if (str.Length == 0)
                    return string.Empty;
                // Removes the leading comma. For example, column 5 with the simple type gives
                // "Col=5,Simple".
                return str.Substring(1);
            }

            internal DesignPDF417(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    // Entries shorter than five characters are skipped, and the value starts after
                    // a three-letter key and its separator. For example, "Col=5" gives Column 5.
                    // "Simple" needs no value and is matched only as the whole word.
                    if (spec.Length < 5)
                        continue;
                    String par = spec.Substring(0, 3).ToLower(CultureInfo.CurrentCulture);
                    if (par == "col")
                    {
                        Column = Int32.Parse(spec.Substring(4),CultureInfo.CurrentCulture);
                    }
                    else if (par == "row")
                    {
                        Row = Int32.Parse(spec.Substring(4), CultureInfo.CurrentCulture);
                    }
                    else if (par == "err")
                    {
                        ErrorLevel = Int32.Parse(spec.Substring(4), CultureInfo.CurrentCulture);
                    }
                    else if (spec.ToLower(CultureInfo.CurrentCulture) == "simple")
                    {
                        Type = PDF417Type.Simple;
                    }
                }
            }

            internal DesignPDF417(int col, int row, int err, PDF417Type type)
            {
                this.Column = col;
                this.Row = row;
                this.ErrorLevel = err;
                this.Type = type;
            }

            /// <summary>
            /// The number of data columns in the barcode.
            /// </summary>
            [
                TypeConverter(typeof(NumberConverterAuto)),
                DefaultValue(-1), // AUTO
                LocalizedDescriptionAttribute2("Desc_PDF417Options_Column"),
                NotifyParentProperty(true)]
            public int Column
            {
                get { return m_Col; }
                set
                {
                    if (m_Col == value)
                        return;
                    m_Col = value;
                    // -1 means auto and skips the range check. Any other value must be within 1 to
                    // 30. The field is assigned before the check, so a rejected value stays stored
                    // after the throw.
                    if (m_Col != -1)    // -1 is auto
                    {
                        if (m_Col < 1 || m_Col > 30)
                            throw new Exception(CommonResources.PDF417ColOutOfRange);
                    }
                }
            }
            /// <summary>
            /// The number of data rows in the barcode.
            /// </summary>
            [
                TypeConverter(typeof(NumberConverterAuto)),
                DefaultValue(-1), // AUTO
                LocalizedDescriptionAttribute2("Desc_PDF417Options_Row"),
                NotifyParentProperty(true)]
            public int Row
            {
                get { return m_Row; }
                set
                {
                    if (m_Row == value)
                        return;
                    m_Row = value;
                    // -1 means auto. Any other value must be within 3 to 90. The value is stored
                    // before the check, so it remains even when the setter throws.
                    if (m_Row != -1)    // -1 is auto
                    {
                        if (m_Row < 3 || m_Row > 90)
                            throw new Exception(CommonResources.PDF417RowOutOfRange);
                    }
                }
            }
            /// <summary>
            /// Specifies the error correction level of the barcode.
            /// </summary>
            [
                TypeConverter(typeof(NumberConverterAuto)),
                DefaultValue(-1), // AUTO
                LocalizedDescriptionAttribute2("Desc_PDF417Options_ErrorLevel"),
                NotifyParentProperty(true)]
            public int ErrorLevel
            {
                get { return m_ErrorLevel; }
                set
                {
                    if (m_ErrorLevel == value)
                        return;
                    m_ErrorLevel = value;
                    // -1 means auto. Any other value must be within 0 to 8, and the field keeps
                    // the rejected value if the setter throws.
                    if (m_ErrorLevel != -1)     // -1 is auto.
                    {
                        if (m_ErrorLevel < 0 || m_ErrorLevel > 8)
                            throw new Exception(CommonResources.PDF417ErrorLevelOutOfRange);
                    }
                }
            }

            /// <summary>
            /// The type of the barcode.
            /// </summary>
            [
                DefaultValue(PDF417Type.Normal),
                LocalizedDescriptionAttribute2("Desc_PDF417Options_Type"),
                NotifyParentProperty(true)]
            public PDF417Type Type { get; set; }
        }

        /// <summary>
        /// Container of Barcode Micro PDF417 options.
        /// </summary>
        public sealed class DesignMicroPDF417 : ICloneable
        {
            /// <summary>
            /// The property specified the FileID value.
            /// </summary>
            private int _fileID;
            /// <summary>
            /// The property specified the SegmentIndex value.
            /// </summary>
            private int _segmentIndex;
            /// <summary>
            /// The property specified the SegmentCount value.
            /// </summary>
            private int _segmentCount;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designMicroPDF417 = this;
                return new DesignMicroPDF417
                {
                    CompactionMode = designMicroPDF417.CompactionMode,
                    FileID = designMicroPDF417.FileID,
                    SegmentCount = designMicroPDF417.SegmentCount,
                    SegmentIndex = designMicroPDF417.SegmentIndex,
                    Version = designMicroPDF417.Version
                };
            }
            #endregion

            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignMicroPDF417">Micro PDF417 options</see>
            /// to <see cref="DesignMicroPDF417">Micro PDF417 options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                var strBuilder = new System.Text.StringBuilder();
                if (CompactionMode != MicroPDF417SymbolCompactionMode.Auto)
                {
                    // Entries use the property name as the key. For example, a non-default
                    // compaction mode and a file ID of 5 give "CompactionMode=<name>, FileID=5".
                    strBuilder.Append(string.Format(", {0}={1}", nameof(CompactionMode), CompactionMode));
                }

                if (Version != MicroPDF417SymbolVersion.ColumnPriorAuto)
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(Version), Version));
                }

                if (SegmentIndex != 0)
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(SegmentIndex), SegmentIndex));
                }

                if (SegmentCount != 0)
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(SegmentCount), SegmentCount));
                }

                if (FileID != 0)
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(FileID), FileID));
                }

                // Every entry begins with ", ", so the first two characters are removed. If no
                // entry was added, the builder is empty and an empty string is returned.
                if (strBuilder.Length > 2)
                {
                    return strBuilder.ToString().Substring(2);
                }

                return string.Empty;
            }
            #endregion
            internal DesignMicroPDF417()
            {
                SegmentCount = 0;
                SegmentIndex = 0;
                FileID = 0;
                CompactionMode = MicroPDF417SymbolCompactionMode.Auto;
                Version = MicroPDF417SymbolVersion.ColumnPriorAuto;
            }

            internal DesignMicroPDF417(MicroPDF417SymbolCompactionMode compactionMode, int fileID, int segmentCount, int segmentIndex,MicroPDF417SymbolVersion version)
            {
                CompactionMode = compactionMode;
                FileID = fileID;
                SegmentCount = segmentCount;
                SegmentIndex = segmentIndex;
                Version = version;
            }

            /// <summary>
            /// The ECI mode of the barcode.
            /// </summary>
            [
                DefaultValue(MicroPDF417SymbolCompactionMode.Auto),
                LocalizedDescriptionAttribute2("Desc_MicroPDF417_CompactionMode"),
                NotifyParentProperty(true)]
            public MicroPDF417SymbolCompactionMode CompactionMode { get; set; }

            /// <summary>
            /// The file ID used in structured append mode.
            /// </summary>
            [
                DefaultValue(0),
                LocalizedDescriptionAttribute2("Desc_MicroPDF417_FileID"),
                NotifyParentProperty(true)]
            public int FileID
            {
                get { return _fileID; }
                set
                {
                    if (_fileID == value)
                        return;

                    // The file ID must be within 0 to 899.
                    if (value < 0 || value > 899)
                        throw new Exception(CommonResources.MicroPDF417FileIDOutOfRange);

                    _fileID = value;
                }
            }
            /// <summary>
            /// Amount of segments of the whole symbol.
            /// </summary>
            [
                DefaultValue(0),
                LocalizedDescriptionAttribute2("Desc_MicroPDF417_SegmentCount"),
                NotifyParentProperty(true)]
            public int SegmentCount
            {
                get { return _segmentCount; }
                set
                {
                    if (_segmentCount == value)
                        return;

                    // The segment count must be within 0 to 99999. The index allows at most one
                    // less, 99998, so a valid index can always fall below the largest count.
                    if (value < 0 || value > 99999)
                        throw new Exception(CommonResources.MicroPDF417SegmentCountOutOfRange);

                    _segmentCount = value;
                }
            }
            /// <summary>
            /// The position of this symbol in the sequence of segments.
            /// </summary>
            [
                DefaultValue(0),
                LocalizedDescriptionAttribute2("Desc_MicroPDF417_SegmentIndex"),
                NotifyParentProperty(true)]
            public int SegmentIndex
            {
                get { return _segmentIndex; }
                set
                {
                    if (_segmentIndex == value)
                        return;

                    if (value < 0 || value > 99998)
                        throw new Exception(CommonResources.MicroPDF417SegmentIndexOutOfRange);

                    _segmentIndex = value;
                }
            }
            /// <summary>
            /// The symbol version of the barcode used.
            /// </summary>
            [
                DefaultValue(MicroPDF417SymbolVersion.ColumnPriorAuto),
                LocalizedDescriptionAttribute2("Desc_MicroPDF417_SymbolVersion"),
                NotifyParentProperty(true)]
            public MicroPDF417SymbolVersion Version { get; set; }
        }

        /// <summary>
        /// Container of Barcode MaxiCode options.
        /// </summary>
        public sealed class DesignMaxiCode : ICloneable
        {
            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                return new DesignMaxiCode
                {
                    Mode = Mode
                };
            }

            #endregion
            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignMaxiCode">MaxiCode options</see>
            /// to <see cref="DesignMaxiCode">MaxiCode options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                // Mode4 is the default and produces an empty string. Any other mode is written as
                // "Mode=<name>".
                return Mode != MaxiCodeMode.Mode4 ? "Mode=" + Mode.ToString() : string.Empty;
            }

            #endregion

            internal DesignMaxiCode(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                // Only the exact "Mode=" prefix is accepted, matched case-insensitively. The rest
                // is parsed as an enum name, and Enum.Parse throws on an unknown name.
                if (optionStr.Length > 5 && optionStr.StartsWith("Mode=", StringComparison.OrdinalIgnoreCase))
                {
                    Mode = (MaxiCodeMode)Enum.Parse(typeof(MaxiCodeMode), optionStr.Substring(5));
                }
            }

            internal DesignMaxiCode()
            {
                Mode = MaxiCodeMode.Mode4;
            }

            internal DesignMaxiCode(MaxiCodeMode mode)
            {
                this.Mode = mode;
            }

            /// <summary>
            /// The operating mode of the Maximum code.
            /// </summary>
            [
                DefaultValue(MaxiCodeMode.Mode4),
                LocalizedDescriptionAttribute2("Desc_MaxiCode_Mode"),
                NotifyParentProperty(true)]
            public MaxiCodeMode Mode { get; set; }
        }

        /// <summary>
        /// Container of Barcode Code 128 options.
        /// </summary>
        public sealed class DesignCode128 : ICloneable
        {
            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designCode128 = this;
                return new DesignCode128
                {
                    BarAdjust = designCode128.BarAdjust,
                    Dpi = designCode128.Dpi,
                    ModuleSize = designCode128.ModuleSize
                };
            }
            #endregion

            internal DesignCode128()
            {
                Dpi = 0;
                BarAdjust = 0;
                ModuleSize = 0;
            }

            /// <summary>
            /// Creates instance from string.
            /// </summary>
            /// <param name="optionStr">The option string.</param>
            internal DesignCode128(string optionStr) : this()
            {
                PopulateOptions(optionStr);
            }

            private void PopulateOptions(string optionStr)
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;

                // The format is positional, "Dpi;BarAdjust;ModuleSize", read with the invariant
                // culture. A bad or missing part is ignored, but any fields parsed before it keep
                // their new values. For example, "300;2" sets Dpi to 300 and BarAdjust to 2, and
                // leaves ModuleSize at 0.
                var options = optionStr.Split(';');
                try
                {
                    Dpi = int.Parse(options[0], CultureInfo.InvariantCulture);
                    BarAdjust = int.Parse(options[1], CultureInfo.InvariantCulture);
                    ModuleSize = int.Parse(options[2], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }

            internal DesignCode128(int dpi, int barAdjust, int moduleSize)
            {
                this.Dpi = dpi;
                this.BarAdjust = barAdjust;
                this.ModuleSize = moduleSize;
            }

            /// <summary>
            /// Specifies the horizontal resolution of the output element in dots per inch (DPI).
            /// </summary>
            [DefaultValue(0), LocalizedDescriptionAttribute2("Desc_Code128Options_Dpi")]
            public int Dpi { get; set; }

            /// <summary>
            /// Specifies amount of points (A point is 1/72 of an inch) that is added or removed from every bar.
            /// </summary>
            [DefaultValue(0), LocalizedDescriptionAttribute2("Desc_Code128Options_BarAdjust")]
            public int BarAdjust { get; set; }

            /// <summary>
            /// Specifies the amount of modules horizontal resolution will be adjusted by.
            /// </summary>
            [DefaultValue(0), LocalizedDescriptionAttribute2("Desc_Code128Options_ModuleSize")]
            public int ModuleSize { get; set; }

            /// <summary>
            /// Converts string representation of <see cref="DesignCode128"/>
            /// to <see cref="DesignCode128"/>' string recognized by the barcode drawer.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                // All three values are always written, even at 0, so the default is "0;0;0", never
                // an empty string. This is the same positional form that PopulateOptions reads.
                return string.Empty + Dpi.ToString(CultureInfo.InvariantCulture) + ";" +
                       BarAdjust.ToString(CultureInfo.InvariantCulture) + ";" +
                       ModuleSize.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Container of Barcode GS1 Composite options.
        /// </summary>
        public sealed class DesignGS1Composite : ICloneable
        {
            private string _value = string.Empty;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designGS1Composite = this;
                return new DesignGS1Composite
                {
                    Type = designGS1Composite.Type, 
                    Value = designGS1Composite.Value
                };
            }
            #endregion

            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignGS1Composite">GS1 Composite options</see>
            /// to <see cref="DesignGS1Composite">GS1 Composite options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                var strBuilder = new System.Text.StringBuilder();
                if (Type != GS1CompositeType.None)
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(Type), Type));
                }

                if (!string.IsNullOrEmpty(Value))
                {
                    strBuilder.Append(string.Format(", {0}={1}", nameof(Value), Value));
                }

                if (strBuilder.Length > 2)
                {
                    return strBuilder.ToString().Substring(2);
                }

                return string.Empty;
            }
            #endregion

            internal DesignGS1Composite()
            {
            }

            internal DesignGS1Composite(GS1CompositeType type, string value) : this()
            {
                Type = type;
                Value = value ?? string.Empty;
            }

            /// <summary>
            /// The type of the GS1 Composite Barcode used.
            /// </summary>
            [
                DefaultValue(GS1CompositeType.None),
                LocalizedDescriptionAttribute2("Desc_GS1Composite_Type"),
                NotifyParentProperty(true)]
            public GS1CompositeType Type { get; set; }

            /// <summary>
            /// The value of the GS1 Composite Barcode used.
            /// </summary>
            [
                DefaultValue(""),
                LocalizedDescriptionAttribute2("Desc_GS1Composite_Value"),
                NotifyParentProperty(true)]
            public String Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    if (_value != value)
                    {
                        _value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Container of Barcode Aztec options.
        /// </summary>
        public sealed class DesignAztec : ICloneable
        {
            internal const String ErrorCorrectionPropertyName = "ErrorCorrection";
            internal const String LayersPropertyName = "Layers";
            internal const string EncodingPropertyName = "EncodingCodePage";

            /// <summary>
            /// The default value of the ErrorCorrection.
            /// </summary>
            internal const int DEFAULT_ERRORCORRECTION = 33;

            /// <summary>
            /// The default value of the Layers.
            /// </summary>
            internal const int DEFAULT_LAYERS = 0;

            /// <summary>
            /// The property specified the ErrorCorrection value.
            /// </summary>
            private int _errorCorrection;
            /// <summary>
            /// The property specified the Layers value.
            /// </summary>
            private int _layers;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designAztec = this;
                return new DesignAztec
                {
                    ErrorCorrection = designAztec.ErrorCorrection,
                    Layers = designAztec.Layers,
                    EncodingCodePage = designAztec.EncodingCodePage
                };
            }
            #endregion
            private int _defaultEncoding = 65001;

            /// <summary>
            /// Fields are initialised before the constructor body runs, so _defaultEncoding already
            /// holds 65001 here.
            /// </summary>
            internal DesignAztec()
            {
                ErrorCorrection = DEFAULT_ERRORCORRECTION;
                Layers = DEFAULT_LAYERS;
                EncodingCodePage = _defaultEncoding;
            }

            /// <summary>
            /// Creates instance from string.
            /// </summary>
            /// <param name="optionStr">The option string.</param>
            internal DesignAztec(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    int pos = -1;
                    if ((pos = spec.IndexOf(ErrorCorrectionPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        // The key is found anywhere within the entry, and the value begins after
                        // the key and its "=". For example, "ErrorCorrection=40" gives 40. A value
                        // outside the setter's range throws.
                        ErrorCorrection = Int32.Parse(spec.Substring(pos + ErrorCorrectionPropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(LayersPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        Layers = Int32.Parse(spec.Substring(pos + LayersPropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(EncodingPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        EncodingCodePage = Int32.Parse(spec.Substring(pos + EncodingPropertyName.Length + 1));
                    }
                }
            }

            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignAztec">Aztec options</see>
            /// to <see cref="DesignAztec">Aztec options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                var strBuilder = new System.Text.StringBuilder();
                if (ErrorCorrection != DEFAULT_ERRORCORRECTION)
                {
                    strBuilder.Append(string.Format(", {0}={1}", ErrorCorrectionPropertyName, ErrorCorrection));
                }

                if (Layers != DEFAULT_LAYERS)
                {
                    strBuilder.Append(string.Format(", {0}={1}", LayersPropertyName, Layers));
                }

                // The code page is always written, so a default Aztec object prints as
                // "EncodingCodePage=65001".
                strBuilder.Append(string.Format(", {0}={1}", EncodingPropertyName, EncodingCodePage));

                if (strBuilder.Length > 2)
                {
                    return strBuilder.ToString().Substring(2);
                }

                return string.Empty;
            }
            #endregion
            /// <summary>
            /// This overload always uses code page 65001, whatever the barcode holds. The
            /// three-argument overload carries the barcode's own code page.
            /// </summary>
            internal DesignAztec(int ErrorCorrection, int Layers)
            {
                this.ErrorCorrection = ErrorCorrection;
                this.Layers = Layers;
                EncodingCodePage = _defaultEncoding;
            }

            internal DesignAztec(int ErrorCorrection, int Layers, int EncodingCodePage)
            {
                this.ErrorCorrection = ErrorCorrection;
                this.Layers = Layers;
                this.EncodingCodePage = EncodingCodePage;
            }

            /// <summary>
            /// Specifies the percentage of the error correcting capacity (set by error correcting level).
            /// Must be within the range of [5...95].
            /// </summary>
            [
                DefaultValue(DEFAULT_ERRORCORRECTION), LocalizedDescriptionAttribute2("Desc_AztecOptions_ErrorCorrection"),
                NotifyParentProperty(true)]
            public int ErrorCorrection
            {
                get { return _errorCorrection; }
                set
                {
                    if (_errorCorrection == value)
                        return;

                    // The error correction must be within 5 to 95 percent. The default is 33.
                    if (value < 5 || value > 95)
                        throw new Exception(CommonResources.AztecErrorCorrectionOutOfRange);

                    _errorCorrection = value;
                }
            }
            /// <summary>
            /// Specifies if the barcode is a compact symbol and if so the number of layers of the compact symbol.
            /// Zero (0) sets the auto mode. Negative value is compact mode. Positive - normal mode.
            /// </summary>
            [
                DefaultValue(DEFAULT_LAYERS), LocalizedDescriptionAttribute2("Desc_AztecOptions_Layers"),
                NotifyParentProperty(true)]
            public int Layers
            {
                get { return _layers; }
                set
                {
                    if (_layers == value)
                        return;
                    // The layer count must be within -4 to 32. Zero means auto, negative values
                    // select compact mode and positive values select normal mode.
                    if (value < -4 || value > 32)
                        throw new Exception(CommonResources.AztecLayersOutOfRange);

                    _layers = value;
                }
            }

            /// <summary>
            /// The encoding used for encoding. Must be valid code page of an installed encoding.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_AztecOptions_Encoding"), NotifyParentProperty(true),DisplayName("Encoding"), TypeConverter(typeof(EncodingTypeConverter))]
            public int EncodingCodePage { get; set; }
        }

        /// <summary>
        /// Container of Barcode Data Matrix options.
        /// </summary>
        public sealed class DesignDataMatrix : ICloneable
        {
            internal const String EccModePropertyName = "EccMode";
            internal const String Ecc200SymbolSizePropertyName = "Ecc200SymbolSize";
            internal const String Ecc200EncodingModePropertyName = "Ecc200EncodingMode";
            internal const String Ecc000_140SymbolSizePropertyName = "Ecc000_140SymbolSize";
            internal const String StructuredAppendPropertyName = "StructuredAppend";
            internal const String StructureNumberPropertyName = "StructureNumber";
            internal const String FileIdentifierPropertyName = "FileIdentifier";
            internal const string EncodingPropertyName = "EncodingCodePage";
            /// <summary>
            /// The property specified the StructureNumber value.
            /// </summary>
            private int _structureNumber;
            /// <summary>
            /// The property specified the FileIdentifier value.
            /// </summary>
            private byte _fileIdentifier;
            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designDataMatrix = this;
                return new DesignDataMatrix
                {
                    Ecc000_140SymbolSize = designDataMatrix.Ecc000_140SymbolSize,
                    Ecc200EncodingMode = designDataMatrix.Ecc200EncodingMode,
                    Ecc200SymbolSize = designDataMatrix.Ecc200SymbolSize,
                    EccMode = designDataMatrix.EccMode,
                    FileIdentifier = designDataMatrix.FileIdentifier,
                    StructureNumber = designDataMatrix.StructureNumber,
                    StructuredAppend = designDataMatrix.StructuredAppend,
                    EncodingCodePage = designDataMatrix.EncodingCodePage
                };
            }
            #endregion
            private int _defaultEncoding = 65001;
            /// <summary>
            /// These defaults match the values that ToString leaves out, so a freshly created
            /// instance prints only its code page.
            /// </summary>
            internal DesignDataMatrix()
            {
                EccMode = DataMatrixEccMode.ECC200;
                Ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
                Ecc200EncodingMode = DataMatrixEcc200EncodingMode.Auto;
                Ecc000_140SymbolSize = DataMatrixEcc000_140SymbolSize.Auto;
                StructuredAppend = false;
                StructureNumber = 0;
                FileIdentifier = 0;
                EncodingCodePage = _defaultEncoding;
            }

            /// <summary>
            /// Creates instance from string.
            /// </summary>
            /// <param name="optionStr">The option string.</param>
            internal DesignDataMatrix(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    int pos = -1;
                    // Keys are found with IndexOf anywhere in the entry, not as a prefix. The
                    // value starts one character past the key, skipping the "=". Every key is
                    // tested in turn, so one entry can match several of them.
                    if ((pos = spec.IndexOf(EccModePropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        EccMode = (DataMatrixEccMode)Enum.Parse(typeof(DataMatrixEccMode), spec.Substring(pos + EccModePropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(Ecc200SymbolSizePropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        Ecc200SymbolSize = (DataMatrixEcc200SymbolSize)Enum.Parse(typeof(DataMatrixEcc200SymbolSize), spec.Substring(pos + Ecc200SymbolSizePropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(Ecc200EncodingModePropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        Ecc200EncodingMode = (DataMatrixEcc200EncodingMode)Enum.Parse(typeof(DataMatrixEcc200EncodingMode), spec.Substring(pos + Ecc200EncodingModePropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(Ecc000_140SymbolSizePropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        Ecc000_140SymbolSize = (DataMatrixEcc000_140SymbolSize)Enum.Parse(typeof(DataMatrixEcc000_140SymbolSize), spec.Substring(pos + Ecc000_140SymbolSizePropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(StructuredAppendPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        StructuredAppend = Boolean.Parse(spec.Substring(pos + StructuredAppendPropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(StructureNumberPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        StructureNumber = Int32.Parse(spec.Substring(pos + StructureNumberPropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(FileIdentifierPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        FileIdentifier = Byte.Parse(spec.Substring(pos + FileIdentifierPropertyName.Length + 1));
                    }
                    if ((pos = spec.IndexOf(EncodingPropertyName, StringComparison.InvariantCulture)) >= 0)
                    {
                        EncodingCodePage = Int32.Parse(spec.Substring(pos + EncodingPropertyName.Length + 1));
                    }
                }
            }
            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignDataMatrix">Data Matrix options</see>
            /// to <see cref="DesignDataMatrix">Data Matrix options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                var strBuilder = new System.Text.StringBuilder();
                if (EccMode != DataMatrixEccMode.ECC200)
                {
                    strBuilder.Append(string.Format(", {0}={1}", EccModePropertyName, EccMode));
                }

                if (Ecc200SymbolSize != DataMatrixEcc200SymbolSize.SquareAuto)
                {
                    strBuilder.Append(string.Format(", {0}={1}", Ecc200SymbolSizePropertyName, Ecc200SymbolSize));
                }

                if (Ecc200EncodingMode != DataMatrixEcc200EncodingMode.Auto)
                {
                    strBuilder.Append(string.Format(", {0}={1}", Ecc200EncodingModePropertyName, Ecc200EncodingMode));
                }

                if (Ecc000_140SymbolSize != DataMatrixEcc000_140SymbolSize.Auto)
                {
                    strBuilder.Append(string.Format(", {0}={1}", Ecc000_140SymbolSizePropertyName, Ecc000_140SymbolSize));
                }

                if (StructuredAppend)
                {
                    strBuilder.Append(string.Format(", {0}={1}", StructuredAppendPropertyName, StructuredAppend));
                }

                if (StructureNumber != 0)
                {
                    strBuilder.Append(string.Format(", {0}={1}", StructureNumberPropertyName, StructureNumber));
                }

                if (FileIdentifier != 0)
                {
                    strBuilder.Append(string.Format(", {0}={1}", FileIdentifierPropertyName, FileIdentifier));
                }

                // The code page is always written, even at its default of 65001. ToString
                // therefore never returns an empty string, and the final empty branch cannot be
                // reached.
                strBuilder.Append(string.Format(", {0}={1}", EncodingPropertyName, EncodingCodePage));

                if (strBuilder.Length > 2)
                {
                    return strBuilder.ToString().Substring(2);
                }

                return string.Empty;
            }
            #endregion

            internal DesignDataMatrix(DataMatrixEccMode eccMode, DataMatrixEcc200SymbolSize ecc200SymbolSize,
                                        DataMatrixEcc200EncodingMode ecc200EncodingMode,
                                        DataMatrixEcc000_140SymbolSize ecc000_140SymbolSize,
                                        bool structuredAppend, int structureNumber, byte fileIdentifier)
            {
                EccMode = eccMode;
                Ecc200SymbolSize = ecc200SymbolSize;
                Ecc200EncodingMode = ecc200EncodingMode;
                Ecc000_140SymbolSize = ecc000_140SymbolSize;
                StructuredAppend = structuredAppend;
                // FileIdentifier is assigned before StructureNumber. The two setters are
                // independent, so the order has no effect on the result.
                FileIdentifier = fileIdentifier;
                StructureNumber = structureNumber;
                EncodingCodePage = _defaultEncoding;
            }

            internal DesignDataMatrix(DataMatrixEccMode eccMode, DataMatrixEcc200SymbolSize ecc200SymbolSize,
                                      DataMatrixEcc200EncodingMode ecc200EncodingMode,
                                      DataMatrixEcc000_140SymbolSize ecc000_140SymbolSize,
                                      bool structuredAppend, int structureNumber, byte fileIdentifier, int encodingCodePage)
            {
                EccMode = eccMode;
                Ecc200SymbolSize = ecc200SymbolSize;
                Ecc200EncodingMode = ecc200EncodingMode;
                Ecc000_140SymbolSize = ecc000_140SymbolSize;
                StructuredAppend = structuredAppend;
                FileIdentifier = fileIdentifier;
                EncodingCodePage = encodingCodePage;
                StructureNumber = structureNumber;
            }

            /// <summary>
            /// The ECC mode is bit pattern specifying either ECC 000-140 or ECC 200.
            /// </summary>
            [
                DefaultValue(DataMatrixEccMode.ECC200),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_EccMode"),
                NotifyParentProperty(true)]
            public DataMatrixEccMode EccMode { get; set; }

            /// <summary>
            /// The size and aspect ratio of the symbol when using ECC 200. Leave unset to use automatic symbol sizing (recommended).
            /// </summary>
            [
                LocalizedDescriptionAttribute2("Desc_DataMatrix_Ecc200SymbolSize"),
                NotifyParentProperty(true)]
            public DataMatrixEcc200SymbolSize Ecc200SymbolSize { get; set; }

            /// <summary>
            /// The encoding mode when using ECC 200. Leave unset to use automatic encoding mode (recommended).
            /// </summary>
            [
                DefaultValue(DataMatrixEcc200EncodingMode.Auto),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_Ecc200EncodingMode"),
                NotifyParentProperty(true)]
            public DataMatrixEcc200EncodingMode Ecc200EncodingMode { get; set; }

            /// <summary>
            /// The size and aspect ratio of the symbol when using ECC 000-140. Leave unset to use automatic symbol sizing (recommended).
            /// </summary>
            [
                DefaultValue(DataMatrixEcc000_140SymbolSize.Auto),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_Ecc000_140SymbolSize"),
                NotifyParentProperty(true)]
            public DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize { get; set; }

            /// <summary>
            /// The units making up one structured append message spread across multiple barcodes.
            /// </summary>
            [
                DefaultValue(false),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_StructuredAppend"),
                NotifyParentProperty(true)]
            public bool StructuredAppend { get; set; }

            /// <summary>
            /// The offset of the current barcode in a multiple barcode structured append sequence. Required when using structured append.
            /// </summary>
            [
                DefaultValue(0),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_StructureNumber"),
                NotifyParentProperty(true)]
            public int StructureNumber
            {
                get { return _structureNumber; }
                set
                {
                    if (_structureNumber == value)
                        return;

                    // The structure number must be within 0 to 15.
                    if (value < 0 || value > 15)
                        throw new Exception(CommonResources.DataMatrixStructureNumberOutOfRange);

                    _structureNumber = value;
                }
            }

            /// <summary>
            /// The file identifier used in the structured append scheme. Only applies to EM200 barcodes with Structured Append.
            /// </summary>
            [
                DefaultValue((byte)0),
                LocalizedDescriptionAttribute2("Desc_DataMatrix_FileIdentifier"),
                NotifyParentProperty(true)]
            public byte FileIdentifier
            {
                get { return _fileIdentifier; }
                set
                {
                    if (_fileIdentifier == value)
                        return;

                    // Byte values from 0 to 254 are accepted. Only 255 is rejected.
                    if (value == 255)
                        throw new Exception(CommonResources.DataMatrixFileIdentifierOutOfRange);

                    _fileIdentifier = value;
                }
            }
            /// <summary>
            /// The encoding used for encoding. Must be valid code page of an installed encoding.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_DataMatrix_Encoding"), NotifyParentProperty(true), DisplayName("Encoding"), TypeConverter(typeof(EncodingTypeConverter))]
            public int EncodingCodePage { get; set; }
        }

        /// <summary>
        /// Container of Barcode Code 49 options.
        /// </summary>
        public sealed class DesignCode49 : ICloneable
        {
            /// <summary>
            /// The property specified the Grouping value.
            /// </summary>
            private bool m_Grouping;
            /// <summary>
            /// The property specified the GroupNo value.
            /// </summary>
            private int m_GroupNo;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designCode49 = this;
                return new DesignCode49
                {
                    Group = designCode49.Group, Grouping = designCode49.Grouping
                };
            }

            #endregion

            internal DesignCode49()
            {
                Grouping = false;
                Group = 0;
            }

            internal DesignCode49(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    if (spec.Length > 6 && spec.Substring(0, 6).ToLower(CultureInfo.CurrentCulture) == "group=")
                    {
                        // "Group=" implies grouping. Grouping is switched on first so that the
                        // following Group assignment is not thrown away.
                        Grouping = true;
                        Group = Int32.Parse(spec.Substring(6), CultureInfo.CurrentCulture);
                    }
                }
            }

            /// <summary>
            /// Converts string representation of <see cref="DesignCode49">Code 49 options</see>
            /// to <see cref="DesignCode49">Code 49 options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                // Only the group number is written. An empty string means grouping is off, and the
                // parser infers grouping whenever "Group=" is present.
                if (Grouping)
                    return "Group=" + Group.ToString();
                return string.Empty;
            }

            internal DesignCode49(bool grouping, int groupNo)
            {
                this.Grouping = grouping;
                this.Group = groupNo;
            }

            [DefaultValue(false), LocalizedDescriptionAttribute2("Desc_Code49Options_Grouping"), NotifyParentProperty(true)]
            public bool Grouping
            {
                get { return m_Grouping; }
                set
                {
                    if (m_Grouping == value)
                        return;
                    m_Grouping = value;
                    // Turning grouping off also clears the group number, so a disabled group never
                    // keeps a stale value.
                    if (!m_Grouping)
                    {
                        m_GroupNo = 0;
                    }
                }
            }

            [DefaultValue(0), LocalizedDescriptionAttribute2("Desc_Code49Options_GroupNo"), NotifyParentProperty(true)]
            public int Group
            {
                get { return m_GroupNo; }
                set
                {
                    // While grouping is off, any assigned group number is dropped and 0 is kept.
                    // Grouping has to be set first, which the constructors and Clone do.
                    if (Grouping)
                    {
                        if (m_GroupNo == value)
                            return;
                        m_GroupNo = value;
                    }
                    else
                    {
                        if (m_GroupNo == 0)
                            return;
                        m_GroupNo = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Container of Barcode Micro QRCode options.
        /// </summary>
        public sealed class DesignMicroQRCode : ICloneable
        {
            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                var designMicroQRCode = this;
                return new DesignMicroQRCode
                {
                    ErrorLevel = designMicroQRCode.ErrorLevel, 
                    Mask = designMicroQRCode.Mask, 
                    Version = designMicroQRCode.Version, 
                    EncodingCodePage = designMicroQRCode.EncodingCodePage
                };
            }
            #endregion
            #region Overrides

            /// <summary>
            /// Converts string representation of <see cref="DesignMicroQRCode">Micro QRCode options</see>
            /// to <see cref="DesignMicroQRCode">Micro QRCode options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                string str = "";
               
                if (ErrorLevel != MicroQRCodeErrorLevel.L)
                {
                    str += ",Err=" + ErrorLevel.ToString();
                }
                if (Version != MicroQRVersion.Auto)
                {
                    str += ",Ver=" + Version.ToString();
                }
                if (Mask != MicroQRCodeMask.Auto)
                {
                    str += "," + Mask.ToString();
                }
                // The code page is always written, so the leading-comma branch is the only path
                // actually taken. The default prints as "EncodingCodePage=65001".
                str += ",EncodingCodePage=" + EncodingCodePage.ToString();

                if (str.Length == 0)
                    return string.Empty;
                return str.Substring(1);
            }
            #endregion
            internal DesignMicroQRCode(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "err=")
                    {
                        ErrorLevel = (MicroQRCodeErrorLevel)(TypeDescriptor.GetConverter(typeof(MicroQRCodeErrorLevel)).ConvertFrom(null, CultureInfo.CurrentCulture, spec.Substring(4)));
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "ver=")
                    {
                        Version = (MicroQRVersion)(TypeDescriptor.GetConverter(typeof(MicroQRVersion)).ConvertFrom(null, CultureInfo.CurrentCulture, spec.Substring(4)));
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "mask")
                    {
                        Mask = (MicroQRCodeMask)(TypeDescriptor.GetConverter(typeof(MicroQRCodeMask)).ConvertFrom(null, CultureInfo.CurrentCulture, spec));
                    }
                    else if (spec.Length > 17 && spec.Substring(0, 17).ToLower(CultureInfo.CurrentCulture) == "encodingcodepage=")
                    {
                        EncodingCodePage = Int32.Parse(spec.Substring(17), CultureInfo.CurrentCulture);
                    }
                   
                }
            }

            internal DesignMicroQRCode()
            {
                ErrorLevel = MicroQRCodeErrorLevel.L;
                Version = MicroQRVersion.Auto;
                Mask = MicroQRCodeMask.Auto;
                EncodingCodePage = 65001;
            }
            internal DesignMicroQRCode(int encodingCodePage, MicroQRCodeErrorLevel errorLevel, MicroQRCodeMask mask, MicroQRVersion version)
                   
            {
                EncodingCodePage = encodingCodePage;
                ErrorLevel = errorLevel;
                Mask = mask;
                Version = version;
            }
            /// <summary>
            /// The encoding used for encoding. Must be valid code page of an installed encoding.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_microQRCodeOptions_Encoding"), NotifyParentProperty(true), DisplayName("Encoding"), TypeConverter(typeof(EncodingTypeConverter))]
            public int EncodingCodePage { get; set; }
            /// <summary>
            /// The error correction level of micro QRCode.
            /// </summary>
            [
                DefaultValue(MicroQRCodeErrorLevel.L),
                LocalizedDescriptionAttribute2("Desc_microQRCodeOptions_ErrorLevel"),
                NotifyParentProperty(true)]
            public MicroQRCodeErrorLevel ErrorLevel { get; set; }

            /// <summary>
            /// Specifies how the black and white points in an encoded will be laid out.
            /// </summary>
            [
                DefaultValue(MicroQRCodeMask.Auto),
                LocalizedDescriptionAttribute2("Desc_microQRCodeOptions_Mask"),
                NotifyParentProperty(true)]
            public MicroQRCodeMask Mask { get; set; }

            /// <summary>
            /// The amount of columns and rows in this barcode.
            /// </summary>
            [
                DefaultValue(MicroQRVersion.Auto),
                LocalizedDescriptionAttribute2("Desc_microQRCodeOptions_Version"),
                NotifyParentProperty(true)]
            public MicroQRVersion Version { get; set; }
        }
        /// <summary>
        /// Container of Barcode QRCode options.
        /// </summary>
        public sealed class DesignQRCode : ICloneable
        {
            /// <summary>
            /// The property specified the Version value.
            /// </summary>
            private int m_Version;
            /// <summary>
            /// The property specified the QRCodeModel value.
            /// </summary>
            private QRCodeModel m_Model;
            /// <summary>
            /// The property specified the Connection value.
            /// </summary>
            private bool m_Connection;
            /// <summary>
            /// The property specified the ConnectionNo value.
            /// </summary>
            private int m_ConnectionNo;

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            ///<returns>
            ///A new object that is a copy of this instance.
            ///</returns>
            public object Clone()
            {
                // The object initializer assigns Connection before ConnectionNumber. Without that
                // order, a nonzero number would be reset to 0 in the copy.
                var designQRCode = this;
                return new DesignQRCode
                {
                    Connection = designQRCode.Connection,
                    ErrorLevel = designQRCode.ErrorLevel,
                    ConnectionNumber = designQRCode.ConnectionNumber,
                    Mask = designQRCode.Mask,
                    Model = designQRCode.Model,
                    Version = designQRCode.Version,
                    EncodingCodePage = designQRCode.EncodingCodePage
                };
            }
            #endregion

            /// <summary>
            /// Defaults: Model 2, error level L, auto version (-1), automatic mask, no connection,
            /// and code page 65001. ToString leaves out every one of these except the code page.
            /// </summary>
            internal DesignQRCode()
            {
                Model = QRCodeModel.Model2;
                ErrorLevel = QRCodeErrorLevel.L;
                Version = -1;
                Mask = QRCodeMask.Auto;
                Connection = false;
                ConnectionNumber = 0;
                EncodingCodePage = 65001;
            }

            /// <summary>
            /// Connection is assigned before ConnectionNumber so that a nonzero number from the
            /// barcode is kept and not zeroed. Model is assigned before Version, so the version is
            /// checked against the given model. The fields start out zeroed, so the model is still
            /// its zero value when Version is assigned here.
            /// </summary>
            internal DesignQRCode(bool connection, int connectionNum, int encodingCodePage,QRCodeErrorLevel errorLevel,QRCodeMask mask, QRCodeModel model, int version)
            {
                this.Connection = connection;
                this.ConnectionNumber = connectionNum;
                this.EncodingCodePage = encodingCodePage;
                this.ErrorLevel = errorLevel;
                this.Mask = mask;
                this.Model = model;
                this.Version = version;
            }

            internal DesignQRCode(string optionStr) : this()
            {
                if (string.IsNullOrEmpty(optionStr))
                    return;
                String[] Strs = optionStr.Split(',');
                foreach (String spec in Strs)
                {
                    // Each entry is matched by a case-insensitive prefix. "Model=" holds the
                    // numeric value of the enum, the same form ToString writes, for example
                    // "Model=1".
                    if (spec.Length > 6 && spec.Substring(0, 6).ToLower(CultureInfo.CurrentCulture) == "model=")
                    {
                        Model = (QRCodeModel)int.Parse(spec.Substring(6),CultureInfo.CurrentCulture);
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "err=")
                    {
                        ErrorLevel = (QRCodeErrorLevel)(TypeDescriptor.GetConverter(typeof(QRCodeErrorLevel)).ConvertFrom(null, CultureInfo.CurrentCulture, spec.Substring(4)));
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "ver=")
                    {
                        Version = Int32.Parse(spec.Substring(4), CultureInfo.CurrentCulture);
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "mask")
                    {
                        Mask = (QRCodeMask)(TypeDescriptor.GetConverter(typeof(QRCodeMask)).ConvertFrom(null, CultureInfo.CurrentCulture, spec));
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "con=")
                    {
                        // A "Con=" entry turns connection on before the number is assigned.
                        // Otherwise the number would be discarded by the ConnectionNumber setter.
                        Connection = true;
                        ConnectionNumber = Int32.Parse(spec.Substring(4), CultureInfo.CurrentCulture);
                    }
                    else if (spec.Length > 17 && spec.Substring(0, 17).ToLower(CultureInfo.CurrentCulture) == "encodingcodepage=")
                    {
                        EncodingCodePage = Int32.Parse(spec.Substring(17), CultureInfo.CurrentCulture);
                    }
                    else if (spec.Length > 4 && spec.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "enc=")
                    {
                        EncodingCodePage = Int32.Parse(spec.Substring(4), CultureInfo.CurrentCulture);
                    }
                }
            }

            /// <summary>
            /// Converts string representation of <see cref="DesignQRCode">QRCode options</see>
            /// to <see cref="DesignQRCode">QRCode options</see>' instance.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                string str = "";
                if (Model != QRCodeModel.Model2)
                {
                    str += ",Model=" + ((int)Model).ToString();
                }
                if (ErrorLevel != QRCodeErrorLevel.L)
                {
                    str += ",Err=" + ErrorLevel.ToString();
                }
                if (Version != -1)
                {
                    str += ",Ver=" + Version.ToString();
                }
                if (Mask != QRCodeMask.Auto)
                {
                    str += "," + Mask.ToString();
                }
                if (Connection)
                {
                    str += ",Con=" + ConnectionNumber.ToString();
                }
                // The code page is always written, even at its default, so the output is never
                // empty. For a default QR code the result is "EncodingCodePage=65001".
                str += ",EncodingCodePage=" + EncodingCodePage.ToString();

                if (str.Length == 0)
                    return string.Empty;
                return str.Substring(1);
            }

            /// <summary>
            /// Specifies whether barcode connections between multiple barcodes are created.
            /// Only allowed in Model 2 with auto Version.
            /// </summary>
            [
                DefaultValue(false),
                LocalizedDescriptionAttribute2("Desc_QRCodeOptions_Connection"),
                NotifyParentProperty(true)]
            public bool Connection
            {
                get { return m_Connection; }
                set
                {
                    if (m_Connection == value)
                        return;
                    m_Connection = value;
                    // Turning connection on replaces an auto version with 1, because auto cannot
                    // coexist with connection mode (see Version). Turning it off leaves the
                    // version untouched.
                    if (m_Connection)
                    {
                        if (m_Version == -1)
                        {
                            m_Version = 1;
                        }
                    }
                }
            }

            /// <summary>
            /// Indicates which barcode of multiple barcodes order. Only allowed in 
            /// barcode connection mode. Rang: [0...15]
            /// </summary>
            [DefaultValue(0),
            LocalizedDescriptionAttribute2("Desc_QRCodeOptions_ConnectionNumber"),
            NotifyParentProperty(true)]
            public int ConnectionNumber
            {
                get { return m_ConnectionNo; }
                set
                {
                    // Outside connection mode the number is always forced to 0, whatever value is
                    // assigned. Connection must therefore be set before ConnectionNumber, which is
                    // the order used in Clone, in the option-string constructor and in the
                    // designer's setter.
                    if (m_Connection)
                    {
                        if (m_ConnectionNo == value)
                            return;
                        // Only checked while connection is on. The valid range is 0 to 15, the
                        // same range given in the summary.
                        if (value < 0 || value > 15)
                            throw new Exception(CommonResources.QRCodeConnectionNoOutOfRange);
                        m_ConnectionNo = value;
                    }
                    else
                    {
                        if (m_ConnectionNo == 0)
                            return;
                        m_ConnectionNo = 0;
                    }
                }
            }
            /// <summary>
            /// The encoding used for encoding. Must be valid code page of an installed encoding.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_QRCodeOptions_Encoding"), DisplayName("Encoding"), NotifyParentProperty(true), TypeConverter(typeof(EncodingTypeConverter))]
            public int EncodingCodePage { get; set; }
            /// <summary>
            /// The error correction level of the QRCode.
            /// </summary>
            [
                DefaultValue(QRCodeErrorLevel.L),
                LocalizedDescriptionAttribute2("Desc_QRCodeOptions_ErrorLevel"),
                NotifyParentProperty(true)]
            public QRCodeErrorLevel ErrorLevel { get; set; }

            /// <summary>
            /// Specifies how the black and white points in an encoded will be laid out.
            /// </summary>
            [
                DefaultValue(QRCodeMask.Auto),
                LocalizedDescriptionAttribute2("Desc_QRCodeOptions_Mask"),
                NotifyParentProperty(true)]
            public QRCodeMask Mask { get; set; }

            /// <summary>
            /// Specifies the QRCode model. Model 1 symbol is only available versions 1-14.
            /// </summary>
            [
                DefaultValue(QRCodeModel.Model2),
                LocalizedDescriptionAttribute2("Desc_QRCodeOptions_Model"),
                NotifyParentProperty(true)]
            public QRCodeModel Model
            {
                get { return m_Model; }
                set
                {
                    if (m_Model == value)
                        return;
                    m_Model = value;
                    // Moving to Model 1 clamps any version above 14 down to 14, so the stored
                    // version always stays in Model 1's range. For example, version 20 becomes 14,
                    // while an auto version of -1 is left as it is.
                    if (m_Version > 14)
                    {
                        if (m_Model == QRCodeModel.Model1)
                        {
                            m_Version = 14;
                        }
                    }
                }
            }

            /// <summary>
            /// The amount of columns and rows in this barcode.
            /// </summary>
            [
                TypeConverter(typeof(NumberConverterAuto)),
                DefaultValue(-1), // AUTO
                LocalizedDescriptionAttribute2("Desc_QRCodeOptions_Version"),
                NotifyParentProperty(true)]
            public int Version
            {
                get { return m_Version; }
                set
                {
                    if (m_Version == value)
                        return;
                    // Auto (-1) is refused silently while connection is on, because connection
                    // mode keeps an explicit version. The connection setter switches an auto
                    // version to 1 for the same reason.
                    if (value == -1)        // auto
                    {
                        if (m_Connection)
                            return;
                    }
                    else
                    {
                        // The limit depends on the current model: 1 to 14 for Model 1 and 1 to 40
                        // for Model 2. Setting Model before Version therefore matters, because a
                        // version valid for one model can throw under the other.
                        if (m_Model == QRCodeModel.Model1)
                        {
                            if (value < 1 || value > 14)
                                throw new Exception(CommonResources.QRCodeModel1VersionOutOfRange);
                        }
                        if (m_Model == QRCodeModel.Model2)
                        {
                            if (value < 1 || value > 40)
                                throw new Exception(CommonResources.QRCodeModel2VersionOutOfRange);
                        }
                    }

                    m_Version = value;
                }
            }
        }
        
        /// <summary>
        /// Represents quiet zones for 4 sides: left, right, top and bottom.
        /// </summary>
        public sealed class DesignQuietZone
        {
            internal DesignQuietZone(float left, float right, float top, float bottom)
            {
                Left = left;
                Right = right;
                Top = top;
                Bottom = bottom;
            }

            /// <summary>
            /// Default quiet zone without any values.
            /// </summary>
            internal static readonly DesignQuietZone Default = new DesignQuietZone(0, 0, 0, 0);

            public float Left { get; private set; }

            public float Right { get; private set; }

            public float Top { get; set; }

            public float Bottom { get; set; }
        }

        /// <summary>
        /// Container of Barcode supplement options.
        /// </summary>
        public sealed class DesignSupplementOptions
        {
            internal GrapeCity.ActiveReports.SectionReportModel.Barcode _barcode;

            internal const float DefaultBarHeight = 0f;
            internal const BarCodeCaptionPosition DefaultCaptionPosition = BarCodeCaptionPosition.Above;
            internal const float DefaultSpacing = 0f;
            internal const String DefaultText = "";
            internal const String DefaultDataField = "";

            internal DesignSupplementOptions(float barHeight, BarCodeCaptionPosition captionPosition, string text, string dataField, float spacing)
            {
                BarHeight = barHeight;
                CaptionPosition = captionPosition;
                Text = text;
                DataField = dataField;
                Spacing = spacing;
            }

            public DesignSupplementOptions(GrapeCity.ActiveReports.SectionReportModel.Barcode barcode)
            {
                _barcode = barcode;
                BarHeight = barcode.SupplementBarHeight;
                CaptionPosition = barcode.SupplementCaptionPosition;
                Text = barcode.SupplementText;
                DataField = barcode.SupplementDataField;
                Spacing = barcode.SupplementSpacing;
            }

            #region public properties

            /// <summary>
            /// Gets height of supplemental data bars.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_Barcode_SupplementBarHeight"), DefaultValue(DefaultBarHeight), TypeConverter(typeof(FloatTypeConverter))]
            public float BarHeight { get; private set; }

            /// <summary>
            /// Gets caption position of the supplement.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_Barcode_SupplementCaptionPosition"), DefaultValue(DefaultCaptionPosition)]
            public BarCodeCaptionPosition CaptionPosition { get; private set; }

            /// <summary>
            /// Gets the text of the item.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_Barcode_SupplementText"), DefaultValue(DefaultText)]
            public String Text { get; private set; }

            /// <summary>
            /// Gets the data field of the item.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_Barcode_SupplementDataField"), DefaultValue(DefaultDataField), TypeConverter(typeof(BarCodeSupplementOptionsReportFieldNameConverter))]
            public String DataField { get; private set; }

            /// <summary>
            /// Gets spacing between standard barcode and the supplemental barcode values.
            /// </summary>
            [LocalizedDescriptionAttribute2("Desc_Barcode_SupplementSpacing"), DefaultValue(DefaultSpacing), TypeConverter(typeof(FloatTypeConverter))]
            public float Spacing { get; private set; }

            #endregion

            /// <summary>
            /// Converts string representation of <see cref="DesignSupplementOptions">Supplement options</see>.
            /// </summary>
            /// <returns>The string representation.</returns>
            public override string ToString()
            {
                return string.Empty;
            }
        }

        #endregion

        private const string QuietZonePropertyName = "QuietZone";

        /// <summary>
        /// Specify name of the property with supplement options.
        /// </summary>
        private const string SupplementOptionsPropertyName = "SupplementOptions";

        /// <summary>
        /// Specify name of the property with data matrix barcode options.
        /// </summary>
        private const string DataMatrixPropertyName = "DataMatrix";

        /// <summary>
        /// Specify name of the property with Micro QRCode barcode options.
        /// </summary>
        private const string MicroQRCodePropertyName = "MicroQRCode";

        /// <summary>
        /// Specify name of the property with QRCode barcode options.
        /// </summary>
        private const string QRCodePropertyName = "QRCode";

        /// <summary>
        /// Specift name of the property with Code49.
        /// </summary>
        private const string Code49PropertyName = "Code49";

        /// <summary>
        /// Specift name of the property with GS1 Composite.
        /// </summary>
        private const string GS1CompositePropertyName = "GS1Composite";

        /// <summary>
        /// Specify name of the property with Code128 barcode options.
        /// </summary>
        private const string Code128PropertyName = "Code128";

        /// <summary>
        /// Specify name of the property with maxicode barcode options.
        /// </summary>
        private const string MaxiCodePropertyName = "MaxiCode";

        /// <summary>
        /// Specify name of the property with micro pdf417 barcode options.
        /// </summary>
        private const string MicroPDF417PropertyName = "MicroPDF417";

        /// <summary>
        /// Specify name of the property with pdf417 barcode options.
        /// </summary>
        private const string PDF417PropertyName = "PDF417";

        /// <summary>
        /// Specify name of the property with rss expanded stacked barcode options.
        /// </summary>
        private const string RssExpandedStackedProperyName = "RssExpandedStacked";

        private const string AztecProperyName = "Aztec";

        /// <summary>
        /// An list of properties that will removed.
        /// </summary>
        private static readonly String[] RemovePropertyNames = { AztecProperyName, DataMatrixPropertyName, MicroQRCodePropertyName, QRCodePropertyName, Code49PropertyName, GS1CompositePropertyName, Code128PropertyName, MaxiCodePropertyName, MicroPDF417PropertyName, PDF417PropertyName, RssExpandedStackedProperyName };

        /// <summary>
        /// An list of properties with custom type converters for float properties.
        /// </summary>
        private static readonly String[] FloatPropertyNames = { "BarHeight" };

        /// <summary>
        /// Gets quiet zone of the barcode.
        /// </summary>
        public DesignQuietZone QuietZone
        {
            get
            {
                // Each read returns a new snapshot. Changes made to that snapshot reach the
                // barcode only when it is assigned back through the setter.
                return new DesignQuietZone(Barcode.QuietZoneLeft, Barcode.QuietZoneRight,
                    Barcode.QuietZoneTop, Barcode.QuietZoneBottom);
            }
            set
            {
                Barcode.QuietZoneLeft = value.Left;
                Barcode.QuietZoneRight = value.Right;
                Barcode.QuietZoneTop = value.Top;
                Barcode.QuietZoneBottom = value.Bottom;
            }
        }

        /// <summary>
        /// Gets supplement options of the barcode.
        /// </summary>
        public DesignSupplementOptions SupplementOptions
        {
            get
            {
                // This snapshot keeps a reference to the barcode. The setter copies all five
                // values back.
                return new DesignSupplementOptions(Barcode);
            }
            set
            {
                Barcode.SupplementBarHeight = value.BarHeight;
                Barcode.SupplementCaptionPosition = value.CaptionPosition;
                Barcode.SupplementText = value.Text;
                Barcode.SupplementDataField = value.DataField;
                Barcode.SupplementSpacing = value.Spacing;
            }
        }

        /// <summary>
        /// Gets the designer barcode.
        /// </summary>
        private Barcode Barcode
        {
            get
            {
                return (Barcode)Component;
            }
        }

        /// <summary>
        /// Determines whether <see cref="QuietZone"/> property is assigned with default value.
        /// </summary>
        /// <returns><see langword="true"/> if value of <see cref="QuietZone"/> differs from default, otherwise <see langword="false"/>.</returns>
        public bool ShouldSerializeQuietZone()
        {
            // The comparison uses the all-zero default, so a quiet zone with any nonzero side is
            // serialized.
            return Barcode.QuietZoneLeft != DesignQuietZone.Default.Left
                || Barcode.QuietZoneRight != DesignQuietZone.Default.Right
                || Barcode.QuietZoneTop != DesignQuietZone.Default.Top
                || Barcode.QuietZoneBottom != DesignQuietZone.Default.Bottom;
        }

        /// <summary>
        /// Determines whether <see cref="SupplementOptions"/> property is assigned with default value.
        /// </summary>
        /// <returns><see langword="true"/> if value of <see cref="SupplementOptions"/> differs from default, otherwise <see langword="false"/>.</returns>
        public bool ShouldSerializeSupplementOptions()
        {
            // Null and empty text count as equal here, so a null DataField or Text is still
            // treated as the default.
            return SupplementOptions.BarHeight != 0
                || SupplementOptions.CaptionPosition != BarCodeCaptionPosition.Above
                || !EqualsStringValues(SupplementOptions.DataField, "")
                || SupplementOptions.Spacing != 0
                || !EqualsStringValues(SupplementOptions.Text, "");
        }

        private static bool EqualsStringValues(string a, string b)
        {
            // Two strings are equal when both are null or empty, or when they match exactly.
            return string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b) || a == b;
        }

        internal override IWizardNavigator CreateWizardCore()
        {
            return BarcodeWizard.CreateWizard(this);
        }

        /// <summary>
        /// Container of Barcode Rss Expanded Stacked options.
        /// </summary>
        public DesignRssExpandedStacked RssExpandedStacked
        {
            get
            {
                // Only the row count is carried across between the barcode and the wrapper.
                return new DesignRssExpandedStacked(Barcode.RssExpandedStacked.RowCount);
            }
            set
            {
                Barcode.RssExpandedStacked.RowCount = value.RowCount;
            }
        }

        /// <summary>
        /// Container of Barcode PDF417 options.
        /// </summary>
        public DesignPDF417 PDF417
        {
            get
            {
                return new DesignPDF417(this.Barcode.PDF417.Column, this.Barcode.PDF417.Row,
                    this.Barcode.PDF417.ErrorLevel, this.Barcode.PDF417.Type);
            }
            set
            {
                // Column and Row are written before Type and ErrorLevel. The wrapper has already
                // checked each value against its own range.
                Barcode.PDF417.Column = value.Column;
                Barcode.PDF417.Row = value.Row;
                Barcode.PDF417.Type = value.Type;
                Barcode.PDF417.ErrorLevel = value.ErrorLevel;
            }
        }

        /// <summary>
        /// Container of Barcode Micro PDF417 options.
        /// </summary>
        public DesignMicroPDF417 MicroPDF417
        {
            get
            {
                return new DesignMicroPDF417(Barcode.MicroPDF417.CompactionMode,
                Barcode.MicroPDF417.FileID, Barcode.MicroPDF417.SegmentCount,
                Barcode.MicroPDF417.SegmentIndex, Barcode.MicroPDF417.Version);
            }
            set
            {
                Barcode.MicroPDF417.CompactionMode = value.CompactionMode;
                Barcode.MicroPDF417.FileID = value.FileID;
                Barcode.MicroPDF417.SegmentCount = value.SegmentCount;
                Barcode.MicroPDF417.SegmentIndex = value.SegmentIndex;
                Barcode.MicroPDF417.Version = value.Version;
            }
        }

        /// <summary>
        /// Container of Barcode MaxiCode options.
        /// </summary>
        public DesignMaxiCode MaxiCode
        {
            get
            {
                return new DesignMaxiCode(Barcode.MaxiCode.Mode);
            }
            set
            {
                Barcode.MaxiCode.Mode = value.Mode;
            }
        }

        /// <summary>
        /// Container of Barcode Code 128 options.
        /// </summary>
        public DesignCode128 Code128
        {
            get
            {
                return new DesignCode128(this.Barcode.Code128.Dpi, Barcode.Code128.BarAdjust,
                    Barcode.Code128.ModuleSize);
            }
            set
            {
                Barcode.Code128.Dpi = value.Dpi;
                Barcode.Code128.BarAdjust = value.BarAdjust;
                Barcode.Code128.ModuleSize = value.ModuleSize;
            }
        }

        /// <summary>
        /// Container of Barcode GS1 Composite options.
        /// </summary>
        public DesignGS1Composite GS1Composite
        {
            get
            {
                return new DesignGS1Composite(Barcode.GS1Composite.Type, Barcode.GS1Composite.Value);
            }
            set
            {
                Barcode.GS1Composite.Type = value.Type;
                Barcode.GS1Composite.Value = value.Value;
            }
        }

        /// <summary>
        /// Container of Barcode Aztec options.
        /// </summary>
        public DesignAztec Aztec
        {
            get
            {
                // The three-argument overload keeps the barcode's code page. The two-argument
                // overload would reset it to 65001.
                return new DesignAztec(this.Barcode.Aztec.ErrorCorrection, this.Barcode.Aztec.Layers, this.Barcode.Aztec.EncodingCodePage);
            }
            set
            {
                Barcode.Aztec.ErrorCorrection = value.ErrorCorrection;
                Barcode.Aztec.Layers = value.Layers;
                Barcode.Aztec.EncodingCodePage = value.EncodingCodePage;
            }
        }

        /// <summary>
        /// Container of Barcode Data Matrix options.
        /// </summary>
        public DesignDataMatrix DataMatrix
        {
            get
            {
                var barcode = Barcode;
                return new DesignDataMatrix(barcode.DataMatrix.EccMode, barcode.DataMatrix.Ecc200SymbolSize,
                    barcode.DataMatrix.Ecc200EncodingMode, barcode.DataMatrix.Ecc000_140SymbolSize,
                    barcode.DataMatrix.StructuredAppend, barcode.DataMatrix.StructureNumber,
                    barcode.DataMatrix.FileIdentifier,
                    barcode.DataMatrix.EncodingCodePage);
            }
            set
            {
                // A GS1 Data Matrix style keeps only ECC 200. Any other ECC mode is replaced with
                // ECC 200, and its symbol size and encoding mode are reset to automatic, before
                // anything is written to the barcode.
                if (Barcode.Style == BarCodeStyle.GS1DataMatrix && value.EccMode != DataMatrixEccMode.ECC200)
                {
                    value.EccMode = DataMatrixEccMode.ECC200;
                    value.Ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
                    value.Ecc200EncodingMode = DataMatrixEcc200EncodingMode.Auto;
                }
                Barcode.DataMatrix.EccMode = value.EccMode;
                Barcode.DataMatrix.Ecc200SymbolSize = value.Ecc200SymbolSize;
                Barcode.DataMatrix.Ecc200EncodingMode = value.Ecc200EncodingMode;
                Barcode.DataMatrix.Ecc000_140SymbolSize = value.Ecc000_140SymbolSize;
                Barcode.DataMatrix.StructuredAppend = value.StructuredAppend;
                Barcode.DataMatrix.StructureNumber = value.StructureNumber;
                Barcode.DataMatrix.FileIdentifier = value.FileIdentifier;
                Barcode.DataMatrix.EncodingCodePage = value.EncodingCodePage;
            }
        }
        /// <summary>
        /// Container of Barcode Micro QRCode options.
        /// </summary>
        public DesignMicroQRCode MicroQRCode
        {
            get
            {

                // The grid edits a fresh copy, and every field is written back together when the
                // setter runs.
                return new DesignMicroQRCode(Barcode.MicroQRCode.EncodingCodePage,
                    Barcode.MicroQRCode.ErrorLevel, Barcode.MicroQRCode.Mask, Barcode.MicroQRCode.Version);

            }
            set
            {

                Barcode.MicroQRCode.EncodingCodePage = value.EncodingCodePage;
                Barcode.MicroQRCode.ErrorLevel = value.ErrorLevel;
                Barcode.MicroQRCode.Mask = value.Mask;
                Barcode.MicroQRCode.Version = value.Version;
            }

        }

        /// <summary>
        /// Container of Barcode QRCode options.
        /// </summary>
        public DesignQRCode QRCode
        {
            get
            {
                return new DesignQRCode(Barcode.QRCode.Connection, Barcode.QRCode.ConnectionNumber,
                    Barcode.QRCode.EncodingCodePage, Barcode.QRCode.ErrorLevel, Barcode.QRCode.Mask,
                    Barcode.QRCode.Model, Barcode.QRCode.Version);

            }
            set
            {
                // For a GS1 QR Code style, connection mode and Model 1 are forced back to Model 2
                // without connection, and the version is taken from the barcode's current version
                // rather than the edited one. Connection is cleared before the version is
                // assigned, so an auto version of -1 is accepted instead of being ignored while
                // connection is still on.
                if (Barcode.Style == BarCodeStyle.GS1QRCode)
                {
                    if (value.Connection || value.Model != QRCodeModel.Model2)
                    {
                        value.Model = QRCodeModel.Model2;
                        value.Connection = false;
                        value.Version = Barcode.QRCode.Version;
                    }
                    // The connection number is reset for every GS1 QR Code edit, even when
                    // connection and model were already valid, so no stale number is written back.
                    value.ConnectionNumber = 0;
                }
                // Connection is written before ConnectionNumber because the barcode's connection
                // number may depend on whether connection is on, as it does in DesignQRCode, where
                // a number assigned while connection is off is forced to zero.
                Barcode.QRCode.Connection = value.Connection;
                Barcode.QRCode.ConnectionNumber = value.ConnectionNumber;
                Barcode.QRCode.EncodingCodePage = value.EncodingCodePage;
                Barcode.QRCode.ErrorLevel = value.ErrorLevel;
                Barcode.QRCode.Mask = value.Mask;
                // Model is written before Version so that any version limit tied to the model is
                // checked against the new model rather than the old one.
                Barcode.QRCode.Model = value.Model;
                Barcode.QRCode.Version = value.Version;
            }

        }

        /// <summary>
        /// Container of Barcode Code 49 options.
        /// </summary>
        public DesignCode49 Code49
        {
            get
            {

                return new DesignCode49(Barcode.Code49.Grouping, Barcode.Code49.Group);
            }
            set
            {

                // Grouping is assigned before Group so that a nonzero group number is not
                // discarded.
                Barcode.Code49.Grouping = value.Grouping;
                Barcode.Code49.Group = value.Group;
            }
        }
    }
}
