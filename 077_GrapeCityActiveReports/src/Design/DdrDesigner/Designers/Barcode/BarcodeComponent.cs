/*
 * Exposes the barcode settings of one report item as typed properties for designer editing. Layout
 * and data-element members forward straight to the item. Barcode options are stored as named
 * custom properties whose values are expressions. The typed getters parse the stored text and fall
 * back to a default for each property when the key is missing or cannot be parsed. Every option
 * write goes through SetCustomProperty, which replaces the definition, drops it when the new value
 * is empty, and notifies the change service found at construction. Several setters check ranges or
 * read other options (Code49 grouping, QR connection, QR model, symbology), so the order in which
 * related options are assigned changes what ends up stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.PageReportModel.BarCodes.DataMatrix;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Thin wrapper over one custom report item. Besides the item and the change service it keeps
    /// no state, so every read goes back to the item's custom property collection and every write
    /// changes that collection immediately.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed class BarcodeComponent : Component
    {
        /// <summary>
        /// The wrapped item. Every property reads and writes through it, so it must be non-null
        /// before any property is used.
        /// </summary>
        private readonly CustomReportItem _customReportItem;
        /// <summary>
        /// Resolved once from the item's site. It stays null when the item or its site is null;
        /// edits still change the item then, but no change notification is raised.
        /// </summary>
        private readonly IComponentChangeService _changeService;

        /// <summary>
        /// The change service is looked up only here, so an item that gets a site after this
        /// instance exists gets no notifications through it.
        /// </summary>
        internal BarcodeComponent(CustomReportItem customReportItem)
        {
            _customReportItem = customReportItem;

            if (_customReportItem == null)
            {
                return;
            }
            if (_customReportItem.Site == null)
            {
                return;
            }
            _changeService = _customReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
        }


        /// <summary>
        /// Name, position, size, z-order, tooltip, label, bookmark and the data element settings
        /// forward straight to the item's own members rather than to custom properties. They
        /// therefore bypass SetCustomProperty and raise no change notification from this class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Name
        {
            get
            {
                return _customReportItem.Name;
            }
            set
            {
                _customReportItem.Name = value;
            }

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Top
        {
            get
            {
                return _customReportItem.Top;
            }
            set
            {
                _customReportItem.Top = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Left
        {
            get
            {
                return _customReportItem.Left;
            }
            set
            {
                _customReportItem.Left = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Height
        {
            get
            {
                return _customReportItem.Height;
            }
            set
            {
                _customReportItem.Height = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length Width
        {
            get
            {
                return _customReportItem.Width;
            }
            set
            {
                _customReportItem.Width = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ZIndex
        {
            get
            {
                return _customReportItem.ZIndex;
            }
            set
            {
                _customReportItem.ZIndex = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo ToolTip
        {
            get
            {
                return _customReportItem.ToolTip;
            }
            set
            {
                _customReportItem.ToolTip = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Label
        {
            get
            {
                return _customReportItem.Label;
            }
            set
            {
                _customReportItem.Label = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Bookmark
        {
            get
            {
                return _customReportItem.Bookmark;
            }
            set
            {
                _customReportItem.Bookmark = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DataElementName
        {
            get
            {
                return _customReportItem.DataElementName;
            }
            set
            {
                _customReportItem.DataElementName = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataElementOutput DataElementOutput
        {
            get
            {
                return _customReportItem.DataElementOutput;
            }
            set
            {
                _customReportItem.DataElementOutput = value;
            }
        }

        /// <summary>
        /// Zero is the unset value and is always accepted; any other ratio must lie between 2 and 3
        /// inclusive. For example, 2.5 is stored as "2.5", while 1.5 throws before anything is
        /// written. The getter returns 0 when the key is missing or its text does not parse.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float NWRatio
        {
            get
            {
                return GetCustomPropertyAsFloat("dd:NWRatio", 0F);
            }
            set
            {
                if (value != 0F)
                {
                    if ((value < 2F) || (value > 3F))
                    {
                        // The exception carries an empty parameter name and a localized message.
                        // Every range check in this class throws in this same form.
                        throw new ArgumentOutOfRangeException(string.Empty, CommonResources.NWRatioOutOfRange);
                    }
                }
                // XmlConvert writes culture-independent text, which matches the invariant culture
                // used when GetCustomPropertyAsFloat reads it back.
                SetCustomProperty("dd:NWRatio", XmlConvert.ToString(value));
            }

        }

        /// <summary>
        /// Converts the stored expression's text to a float using the invariant culture. A missing
        /// definition, or text that is not a plain number, yields defaultValue instead of an
        /// exception, because the format and cast failures are caught and ignored.
        /// </summary>
        private float GetCustomPropertyAsFloat(string name, float defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                try
                {
                    return Convert.ToSingle(customPropertyDefinition.Value.ToString(), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }

            return defaultValue;
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length SupplementSpacing
        {
            get
            {
                return GetCustomPropertyAsLength("dd:SupplementOptions.SupplementSpacing", DesignerDefaults.SupplementSpacingDefault);
            }
            set
            {
                // If ValidateLength throws, SetCustomProperty is never reached, so the previously
                // stored spacing stays in place. The same order holds for every length setter
                // below.
                DesignerHelpers.ValidateLength("SupplementSpacing", value);
                SetCustomProperty("dd:SupplementOptions.SupplementSpacing", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length QuietZoneLeft
        {
            get
            {
                // The left and right quiet zones share one default constant, while top and bottom
                // each use their own.
                return GetCustomPropertyAsLength("dd:QuietZone.Left", BarcodeConstants.QuietZoneDefault);
            }
            set
            {
                DesignerHelpers.ValidateLength("QuietZoneLeft", value);
                SetCustomProperty("dd:QuietZone.Left", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length QuietZoneRight
        {
            get
            {
                return GetCustomPropertyAsLength("dd:QuietZone.Right", BarcodeConstants.QuietZoneDefault);
            }
            set
            {
                DesignerHelpers.ValidateLength("QuietZoneRight", value);
                SetCustomProperty("dd:QuietZone.Right", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length QuietZoneTop
        {
            get
            {
                return GetCustomPropertyAsLength("dd:QuietZone.Top", BarcodeConstants.QuietZoneTopDefault);
            }
            set
            {
                DesignerHelpers.ValidateLength("QuietZoneTop", value);
                SetCustomProperty("dd:QuietZone.Top", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length QuietZoneBottom
        {
            get
            {
                return GetCustomPropertyAsLength("dd:QuietZone.Bottom", BarcodeConstants.QuietZoneBottomDefault);
            }
            set
            {
                DesignerHelpers.ValidateLength("QuietZoneBottom", value);
                SetCustomProperty("dd:QuietZone.Bottom", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length NarrowBarWidth
        {
            get
            {
                // Unlike the quiet zones, narrow bar width and bar height fall back to
                // Length.Empty rather than a named default when unset.
                return GetCustomPropertyAsLength("dd:NarrowBarWidth", Length.Empty);
            }
            set
            {
                DesignerHelpers.ValidateLength("NarrowBarWidth", value);
                SetCustomProperty("dd:NarrowBarWidth", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length BarHeight
        {
            get
            {
                return GetCustomPropertyAsLength("dd:BarHeight", Length.Empty);
            }
            set
            {
                DesignerHelpers.ValidateLength("BarHeight", value);
                SetCustomProperty("dd:BarHeight", value.ToString());
            }
        }

        [TypeConverter(typeof(NullableLengthConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Length SupplementBarHeight
        {
            get
            {
                // The supplement bar height falls back to the designer's general barcode bar
                // height, not to Length.Empty like BarHeight.
                return GetCustomPropertyAsLength("dd:SupplementOptions.SupplementBarHeight", DesignerDefaults.BarcodeBarHeight);
            }
            set
            {
                DesignerHelpers.ValidateLength("SupplementBarHeight", value);
                SetCustomProperty("dd:SupplementOptions.SupplementBarHeight", value.ToString());
            }
        }

        /// <summary>
        /// Builds a Length from the stored text without a try/catch, unlike the numeric helpers, so
        /// whatever the Length constructor does with unexpected text reaches the caller directly.
        /// </summary>
        private Length GetCustomPropertyAsLength(string name, Length defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                return new Length(customPropertyDefinition.Value.ToString());
            }

            return defaultValue;
        }


        /// <summary>
        /// The barcode's data expression; null when unset. Assigning null or an expression that
        /// IsEmptyExpression treats as empty removes the custom property, so the getter returns
        /// null again.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Value
        {
            get
            {
                return GetCustomPropertyAsExpressionInfo("dd:Value", null);
            }
            set
            {
                SetCustomProperty("dd:Value", value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo SupplementValue
        {
            get
            {
                // The supplement value follows the same store-or-remove rule as Value and also
                // reads as null when absent.
                return GetCustomPropertyAsExpressionInfo("dd:SupplementOptions.SupplementValue", null);
            }
            set
            {
                SetCustomProperty("dd:SupplementOptions.SupplementValue", value);
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo InvalidBarcodeText
        {
            get
            {
                // Defaults to an expression built from an empty string. Assigning an expression
                // that IsEmptyExpression treats as empty removes the definition, after which this
                // default is reported again.
                return GetCustomPropertyAsExpressionInfo("dd:InvalidBarcodeText", ExpressionInfo.FromString(""));
            }
            set
            {
                SetCustomProperty("dd:InvalidBarcodeText", value);
            }
        }

        /// <summary>
        /// Returns the stored expression object itself rather than its text, so expressions keep
        /// their expression form instead of being flattened to a string.
        /// </summary>
        private ExpressionInfo GetCustomPropertyAsExpressionInfo(string name, ExpressionInfo defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                return customPropertyDefinition.Value;
            }

            return defaultValue;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool CaptionGrouping
        {
            get
            {
                // Caption grouping and the checksum flag both default to true when unset or
                // unparseable, so removing either key turns the option on.
                return GetCustomPropertyAsBoolean("dd:CaptionGrouping", true);
            }
            set
            {
                SetCustomProperty("dd:CaptionGrouping", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool CheckSum
        {
            get
            {
                // The checksum flag is kept under the ComputeChecksum key, not under a key
                // matching the property name.
                return GetCustomPropertyAsBoolean("dd:ComputeChecksum", true);
            }
            set
            {
                SetCustomProperty("dd:ComputeChecksum", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Code49Grouping
        {
            get
            {
                return GetCustomPropertyAsBoolean("dd:Code49Options.Grouping", false);
            }
            set
            {
                SetCustomProperty("dd:Code49Options.Grouping", XmlConvert.ToString(value));

                // Grouping is stored before this check, and that order matters: the GroupNumber
                // setter reads Code49Grouping, sees false, skips validation and forces the stored
                // number to 0. Turning grouping on leaves the existing group number untouched.
                if (!value)
                {
                    Code49GroupNumber = 0;
                }
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any letter case, which covers the
        /// lowercase text that XmlConvert writes. Any other text falls back to defaultValue.
        /// </summary>
        private bool GetCustomPropertyAsBoolean(string name, bool defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                try
                {
                    return Convert.ToBoolean(customPropertyDefinition.Value.ToString());
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            return defaultValue;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int RssExpandedStackedRowCount
        {
            get
            {
                // Row count defaults to 2 when unset.
                return GetCustomPropertyAsInteger("dd:RssExpandedStacked.RowCount", 2);
            }
            set
            {
                // Accepts 1 through 11 inclusive. For example, 11 is stored as "11", while 0 or 12
                // throws and leaves the old count in place.
                if ((value < 1) || (value > 11))
                {
                    throw new ArgumentOutOfRangeException(string.Empty, CommonResources.RssExpandedStackedOutOfRange);
                }
                SetCustomProperty("dd:RssExpandedStacked.RowCount", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Ean128Fnc1Dpi
        {
            get
            {
                // Stored under the plain Resolution key with a default of 96. There is no range
                // check, so any integer, including zero or a negative number, is written as given.
                return GetCustomPropertyAsInteger("dd:Resolution", 96);
            }
            set
            {
                SetCustomProperty("dd:Resolution", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Pdf417OptionsColumns
        {
            get
            {
                // -1 is the unset default for both columns and rows, and each validator lets it
                // through unchanged.
                return GetCustomPropertyAsInteger("dd:Pdf417Options.Columns", -1);
            }
            set
            {
                ValidatePdf417OptionsColumns(value);
                SetCustomProperty("dd:Pdf417Options.Columns", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Internal, so code elsewhere in the assembly can check a column count without assigning
        /// it. -1 passes; otherwise 1 to 30 is allowed, so 0 and 31 throw.
        /// </summary>
        internal void ValidatePdf417OptionsColumns(int value)
        {
            if (value != -1)
            {
                if ((value < 1) || (value > 30))
                {
                    throw new ArgumentOutOfRangeException(string.Empty, CommonResources.PDF417ColOutOfRange);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Pdf417OptionsRows
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:Pdf417Options.Rows", -1);
            }
            set
            {
                ValidatePdf417OptionsRows(value);
                SetCustomProperty("dd:Pdf417Options.Rows", XmlConvert.ToString(value));
            }
        }

        internal void ValidatePdf417OptionsRows(int value)
        {
            if (value != -1)
            {
                // Rows allow -1 or 3 to 90, so 2 and 91 throw while 3 and 90 pass.
                if ((value < 3) || (value > 90))
                {
                    throw new ArgumentOutOfRangeException(string.Empty, CommonResources.PDF417RowOutOfRange);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Ean128Fnc1ModuleSize
        {
            get
            {
                // Module size and bar adjust default to 0 and are stored without any range check.
                return GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.ModuleSize", 0);
            }
            set
            {
                SetCustomProperty("dd:Ean128Fnc1Options.ModuleSize", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Ean128Fnc1BarAdjust
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.BarAdjust", 0);
            }
            set
            {
                SetCustomProperty("dd:Ean128Fnc1Options.BarAdjust", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Code49GroupNumber
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:Code49Options.GroupNumber", 0);
            }
            set
            {
                // Validation uses the grouping flag as currently stored. With grouping on, 0 to 8
                // is allowed and 9 throws. With grouping off nothing is checked and the value is
                // replaced by 0, so setting 5 stores "0". Set Code49Grouping first for a non-zero
                // number to persist.
                ValidateCode49GroupNumber(value, Code49Grouping);
                if (!Code49Grouping)
                {
                    value = 0;
                }
                SetCustomProperty("dd:Code49Options.GroupNumber", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// The range is enforced only when code49Grouping is true; with false, every value passes,
        /// including negatives.
        /// </summary>
        internal void ValidateCode49GroupNumber(int value, bool code49Grouping)
        {
            if (code49Grouping)
            {
                if ((value < 0) || (value > 8))
                {
                    throw new ArgumentOutOfRangeException(string.Empty, CommonResources.Code49GroupNoOutOfRange);
                }
            }
        }

        /// <summary>
        /// Reads the DataMatrix file identifier. Convert.ToByte parses the text with the current
        /// culture, and a number outside 0 to 255 raises OverflowException, which is not among the
        /// caught types.
        /// </summary>
        private byte GetCustomPropertyAsByte(string name, byte defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                try
                {
                    return Convert.ToByte(customPropertyDefinition.Value.ToString());
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Parses the stored text as a 32-bit integer and falls back to defaultValue when the key
        /// is missing or the text is not numeric. A number beyond the Int32 range raises
        /// OverflowException, which the handlers below do not catch.
        /// </summary>
        private int GetCustomPropertyAsInteger(string name, int defaultValue, bool insertDefault = false)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                try
                {
                    return Convert.ToInt32(customPropertyDefinition.Value.ToString());
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }

            // With insertDefault set, the default is written back under the QR code encoding key,
            // the key QRCodeEncodingCodePage reads. Reading that property can therefore change the
            // item and raise a change notification when a change service exists.
            if (insertDefault)
            {
                SetCustomProperty("dd:QRCodeOptions.Encoding", defaultValue.ToString());
            }

            return defaultValue;
        }

        /// <summary>
        /// Parses case-insensitively, so "above" and "Above" both match, and an unknown name falls
        /// back to defaultValue. Enum.Parse also accepts numeric text, so a stored "7" yields the
        /// value 7 even if no member carries it.
        /// </summary>
        private T GetCustomPropertyAsEnum<T>(string name, T defaultValue)
        {
            string customPropertyAsString = GetCustomPropertyAsString(name);
            if (!string.IsNullOrEmpty(customPropertyAsString))
            {
                try
                {
                    return (T) Enum.Parse(typeof (T), customPropertyAsString, true);
                }
                catch (ArgumentException)
                {
                }
            }

            return defaultValue;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BarCodeCaptionPosition CaptionLocation
        {
            get
            {
                return GetCustomPropertyAsEnum("dd:CaptionLocation", BarCodeCaptionPosition.None);
            }
            set
            {
                // Enum.GetName returns null for a value that names no member. The string overload
                // turns null into removal, so such a value resets the caption location to its
                // default of None.
                SetCustomProperty("dd:CaptionLocation", Enum.GetName(typeof(BarCodeCaptionPosition), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BarCodeStyle Symbology
        {
            get
            {
                // Repeats the parse-or-default steps of GetCustomPropertyAsEnum inline, with
                // Ansi39 returned when the key is missing, empty or names no member.
                string customPropertyAsString = GetCustomPropertyAsString("dd:Symbology");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (BarCodeStyle) Enum.Parse(typeof (BarCodeStyle), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return BarCodeStyle.Ansi39;
            }
            set
            {
                SetCustomProperty("dd:Symbology", Enum.GetName(typeof(BarCodeStyle), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Pdf417Type Pdf417OptionsType
        {
            get
            {
                // An unrecognized name is caught by the inner handler and mapped to Normal, the
                // same value returned when the key is missing or empty.
                string customPropertyAsString = GetCustomPropertyAsString("dd:Pdf417Options.Type");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        Pdf417Type type;
                        try
                        {
                            type = (Pdf417Type)Enum.Parse(typeof(Pdf417Type), customPropertyAsString, true);
                        }
                        catch (ArgumentException)
                        {
                            type = Pdf417Type.Normal;
                        }

                        return type;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Pdf417Type.Normal;
            }
            set
            {
                SetCustomProperty("dd:Pdf417Options.Type", Enum.GetName(typeof(Pdf417Type), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Rotation Rotation
        {
            get
            {
                // Uses the same inline parse-or-default pattern as Symbology, falling back to no
                // rotation.
                string customPropertyAsString = GetCustomPropertyAsString("dd:Rotation");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (Rotation)Enum.Parse(typeof(Rotation), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Rotation.None;
            }
            set
            {
                SetCustomProperty("dd:Rotation", Enum.GetName(typeof(Rotation), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BarCodeCaptionPosition SupplementCaptionLocation
        {
            get
            {
                // Unlike CaptionLocation, the supplement caption defaults to Above when unset.
                return GetCustomPropertyAsEnum("dd:SupplementOptions.SupplementCaptionLocation", BarCodeCaptionPosition.Above);
            }
            set
            {
                SetCustomProperty("dd:SupplementOptions.SupplementCaptionLocation", Enum.GetName(typeof(BarCodeCaptionPosition), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ErrorCorrectionLevel Pdf417OptionsErrorCorrectionLevel
        {
            get
            {
                // Falls back to Level0 when the key is missing or the stored name matches no
                // member.
                string customPropertyAsString = GetCustomPropertyAsString("dd:Pdf417Options.ErrorCorrectionLevel");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return ErrorCorrectionLevel.Level0;
            }
            set
            {
                SetCustomProperty("dd:Pdf417Options.ErrorCorrectionLevel", Enum.GetName(typeof(ErrorCorrectionLevel), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataElementStyle DataElementStyle
        {
            get
            {
                // Falls back to Auto when the key is missing or unparseable.
                string customPropertyAsString = GetCustomPropertyAsString("dd:DataElementStyle");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (DataElementStyle)Enum.Parse(typeof(DataElementStyle), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return DataElementStyle.Auto;
            }
            set
            {
                SetCustomProperty("dd:DataElementStyle", Enum.GetName(typeof(DataElementStyle), value));
            }
        }

        /// <summary>
        /// Returns string.Empty when the key is missing. The enum getters test the result with
        /// IsNullOrEmpty, so a missing key and a stored empty text lead to the same default.
        /// </summary>
        private string GetCustomPropertyAsString(string name)
        {
            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                return customPropertyDefinition.Value.ToString();
            }

            return string.Empty;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool QRCodeConnection
        {
            get
            {
                return GetCustomPropertyAsBoolean("dd:QRCodeOptions.Connection", false);
            }
            set
            {
                // Turning connection on while the version is -1 first assigns version 1. The
                // version is written while connection still reads false, so this setter never
                // stores connection on together with an automatic version. Turning connection off
                // changes neither the version nor the connection number.
                if (value)
                {
                    if (QRCodeVersion == -1)
                    {
                        QRCodeVersion = 1;
                    }
                }
                SetCustomProperty("dd:QRCodeOptions.Connection", XmlConvert.ToString(value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int QRCodeConnectionNumber
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:QRCodeOptions.ConnectionNumber", 0);
            }
            set
            {
                // Validated against the stored connection flag: with connection on, 0 to 15 is
                // allowed. With it off, the value is replaced by 0, so the flag must be set before
                // the number for a non-zero number to stick. For example, with connection off,
                // setting 3 stores "0".
                ValidateQRCodeConnectionNumber(value, QRCodeConnection);
                if (!QRCodeConnection)
                {
                    value = 0;
                }
                SetCustomProperty("dd:QRCodeOptions.ConnectionNumber", XmlConvert.ToString(value));
            }
        }

        internal void ValidateQRCodeConnectionNumber(int value, bool connection)
        {
            if (connection)
            {
                if ((value < 0) || (value > 15))
                {
                    throw new ArgumentOutOfRangeException(string.Empty, CommonResources.QRCodeConnectionNoOutOfRange);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int QRCodeVersion
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:QRCodeOptions.Version", -1);
            }
            set
            {
                // -1 means automatic and skips the range check; any other value is checked against
                // the model currently stored, so set QRCodeModel before the version.
                ValidateQRCodeVersion(value, QRCodeModel);
                // While connection is on, assigning -1 returns without storing, so a fixed version
                // such as 5 stays 5 instead of reverting to automatic.
                if (value == -1)
                {
                    if (QRCodeConnection)
                    {
                        return;
                    }
                }
                SetCustomProperty("dd:QRCodeOptions.Version", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Model1 allows 1 to 14 and Model2 allows 1 to 40, so 20 passes under Model2 but throws
        /// under Model1. A model that matches neither branch skips the range check entirely.
        /// </summary>
        internal void ValidateQRCodeVersion(int value, Model model)
        {
            if (value != -1)
            {
                if (model == Model.Model1)
                {
                    if ((value < 1) || (value > 14))
                    {
                        throw new ArgumentOutOfRangeException(string.Empty, CommonResources.QRCodeModel1VersionOutOfRange);
                    }
                }

                if (model == Model.Model2)
                {
                    if ((value < 1) || (value > 40))
                    {
                        throw new ArgumentOutOfRangeException(string.Empty, CommonResources.QRCodeModel2VersionOutOfRange);
                    }
                }
            }
        }

        [TypeConverter(typeof(EncodingTypeConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int QRCodeEncodingCodePage
        {
            get
            {
                // Unlike the other encoding getters, a missing or unparseable key causes the
                // default to be written into the item, not just returned.
                return GetCustomPropertyAsInteger("dd:QRCodeOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault, insertDefault: true);
            }
            set
            {
                // Out-of-range code pages are replaced rather than rejected: 0 or 36 becomes the
                // default, as does 65002, while 37 and 65001 are kept as given. No exception is
                // thrown for any int.
                value = (value < 37) ? BarcodeConstants.BarCodeEncodingDefault : value;
                value = (value > 65001) ? BarcodeConstants.BarCodeEncodingDefault : value;

                SetCustomProperty("dd:QRCodeOptions.Encoding", value.ToString());
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ErrorLevel QRCodeErrorLevel
        {
            get
            {
                // Falls back to error level L when unset or unrecognized.
                string customPropertyAsString = GetCustomPropertyAsString("dd:QRCodeOptions.ErrorLevel");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (ErrorLevel)Enum.Parse(typeof(ErrorLevel), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return ErrorLevel.L;
            }
            set
            {
                SetCustomProperty("dd:QRCodeOptions.ErrorLevel", Enum.GetName(typeof(ErrorLevel), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Mask QRCodeMask
        {
            get
            {
                // Falls back to automatic mask selection when unset or unrecognized.
                string customPropertyAsString = GetCustomPropertyAsString("dd:QRCodeOptions.Mask");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (Mask)Enum.Parse(typeof(Mask), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Mask.Auto;
            }
            set
            {
                SetCustomProperty("dd:QRCodeOptions.Mask", Enum.GetName(typeof(Mask), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Model QRCodeModel
        {
            get
            {
                // Model2 is the default whenever the key is missing or its text names no model.
                string customPropertyAsString = GetCustomPropertyAsString("dd:QRCodeOptions.Model");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (Model)Enum.Parse(typeof(Model), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Model.Model2;
            }
            set
            {
                // The model is stored before the version check so that the clamp to 14 is
                // validated under Model1. For example, version 30 under Model2, then Model1
                // assigned, leaves version 14. A version of 14 or less, or a switch to Model2,
                // leaves the version unchanged.
                SetCustomProperty("dd:QRCodeOptions.Model", Enum.GetName(typeof(Model), value));
                if (QRCodeVersion > 14)
                {
                    if (value == Model.Model1)
                    {
                        QRCodeVersion = 14;
                    }
                }
            }
        }

        [TypeConverter(typeof(MicroQRCodeErrorLevelEnumConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MicroQRErrorLevel MicroQRCodeErrorLevel
        {
            get
            {
                // The Micro QR options use their own keys and enums, independent of the QR
                // settings above; error level falls back to L, while mask and version fall back to
                // Auto.
                string customPropertyAsString = GetCustomPropertyAsString("dd:MicroQRCodeOptions.ErrorLevel");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (MicroQRErrorLevel)Enum.Parse(typeof(MicroQRErrorLevel), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return MicroQRErrorLevel.L;
            }
            set
            {
                SetCustomProperty("dd:MicroQRCodeOptions.ErrorLevel", Enum.GetName(typeof(MicroQRErrorLevel), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MicroQRMask MicroQRCodeMask
        {
            get
            {
                string customPropertyAsString = GetCustomPropertyAsString("dd:MicroQRCodeOptions.Mask");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (MicroQRMask)Enum.Parse(typeof(MicroQRMask), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return MicroQRMask.Auto;
            }
            set
            {
                SetCustomProperty("dd:MicroQRCodeOptions.Mask", Enum.GetName(typeof(MicroQRMask), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MicroQRVersion MicroQRCodeVersion
        {
            get
            {
                string customPropertyAsString = GetCustomPropertyAsString("dd:MicroQRCodeOptions.Version");
                if (!string.IsNullOrEmpty(customPropertyAsString))
                {
                    try
                    {
                        return (MicroQRVersion)Enum.Parse(typeof(MicroQRVersion), customPropertyAsString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return MicroQRVersion.Auto;
            }
            set
            {
                SetCustomProperty("dd:MicroQRCodeOptions.Version", Enum.GetName(typeof(MicroQRVersion), value));
            }
        }

        [TypeConverter(typeof(EncodingTypeConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MicroQRCodeEncodingCodePage
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:MicroQRCodeOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault);
            }
            set
            {
                // Applies the same clamp as the QR code page, but the matching getter only returns
                // the default when the key is missing and never writes it back.
                value = (value < 37) ? BarcodeConstants.BarCodeEncodingDefault : value;
                value = (value > 65001) ? BarcodeConstants.BarCodeEncodingDefault : value;

                SetCustomProperty("dd:MicroQRCodeOptions.Encoding", value.ToString());
            }
        }

        /// <summary>
        /// Central write path for every custom property. It removes any existing definition, adds a
        /// new one only when the value is not empty, then reports the change. Removing first keeps
        /// this path from adding a second definition for the same name, and an empty value leaves
        /// the key absent so the getters fall back to their defaults.
        /// </summary>
        private void SetCustomProperty(string name, ExpressionInfo value)
        {
            object oldValue = null;

            CustomPropertyDefinition customPropertyDefinition = _customReportItem.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                // The previous expression is captured before removal so it can be passed as the
                // old value in the notification; it stays null when the key was absent.
                oldValue = customPropertyDefinition.Value;
                _customReportItem.CustomProperties.Remove(customPropertyDefinition);
            }

            if (!IsEmptyExpression(value))
            {
                _customReportItem.CustomProperties.Add(new CustomPropertyDefinition(name, value));
            }

            if (_changeService != null)
            {
                // The member descriptor is passed as null, so listeners learn that the item
                // changed but not which property. The notification is sent even when the new value
                // equals the old one, and also when the key was removed.
                _changeService.OnComponentChanged(_customReportItem, null, oldValue, value);
            }
        }

        /// <summary>
        /// Null or empty text becomes a null expression, which the other overload treats as empty,
        /// so the key is removed rather than stored as blank.
        /// </summary>
        private void SetCustomProperty(string name, string value)
        {
            ExpressionInfo expressionInfo = null;
            if (!string.IsNullOrEmpty(value))
            {
                expressionInfo = ExpressionInfo.FromString(value);
            }
            
            SetCustomProperty(name, expressionInfo);
        }

        /// <summary>
        /// Counts as empty: null, an expression built from an empty string, and an expression built
        /// from two double-quote characters. The last two are compared with the == operator on
        /// ExpressionInfo.
        /// </summary>
        private static bool IsEmptyExpression(ExpressionInfo expression)
        {
            return  
                expression == null ||
                expression == ExpressionInfo.FromString("") ||
                expression == ExpressionInfo.FromString("\"\"");
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize
        {
            get
            {
                // The DataMatrix symbol size and encoding mode options fall back to their
                // automatic members when unset; the ECC200 size uses SquareAuto.
                return GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc000_140SymbolSize", DataMatrixEcc000_140SymbolSize.Auto);
            }
            set
            {
                SetCustomProperty("dd:DataMatrixOptions.Ecc000_140SymbolSize", Enum.GetName(typeof(DataMatrixEcc000_140SymbolSize), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode
        {
            get
            {
                return GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc200EncodingMode", DataMatrixEcc200EncodingMode.Auto);
            }
            set
            {
                SetCustomProperty("dd:DataMatrixOptions.Ecc200EncodingMode", Enum.GetName(typeof(DataMatrixEcc200EncodingMode), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize
        {
            get
            {
                return GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc200SymbolSize", DataMatrixEcc200SymbolSize.SquareAuto);
            }
            set
            {
                SetCustomProperty("dd:DataMatrixOptions.Ecc200SymbolSize", Enum.GetName(typeof(DataMatrixEcc200SymbolSize), value));
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DataMatrixEccMode DataMatrixEccMode
        {
            get
            {
                return GetCustomPropertyAsEnum("dd:DataMatrixOptions.EccMode", DataMatrixEccMode.ECC200);
            }
            set
            {
                // When the symbology is GS1DataMatrix, any mode other than ECC200 is silently
                // ignored, with no exception and no notification, so assign Symbology before this
                // property. With any other symbology every mode is stored.
                if (Symbology == BarCodeStyle.GS1DataMatrix && value != DataMatrixEccMode.ECC200)
                {
                    return;
                }
                SetCustomProperty("dd:DataMatrixOptions.EccMode", Enum.GetName(typeof(DataMatrixEccMode), value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public byte DataMatrixFileIdentifier
        {
            get
            {
                // Defaults to 0 when unset or unparseable.
                return GetCustomPropertyAsByte("dd:DataMatrixOptions.FileIdentifier", 0);
            }
            set
            {
                ValidateDataMatrixFileIdentifier(value);
                SetCustomProperty("dd:DataMatrixOptions.FileIdentifier", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Every byte except 255 is accepted, so the valid range is 0 to 254.
        /// </summary>
        internal void ValidateDataMatrixFileIdentifier(byte value)
        {
            if (value == 255)
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.DataMatrixFileIdentifierOutOfRange);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int DataMatrixStructureNumber
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:DataMatrixOptions.StructureNumber", 0);
            }
            set
            {
                ValidateDataMatrixStructureNumber(value);
                SetCustomProperty("dd:DataMatrixOptions.StructureNumber", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Structure numbers 0 to 15 are accepted and 16 throws. The check does not depend on
        /// DataMatrixStructuredAppend, so a number can be stored whether or not structured append
        /// is on.
        /// </summary>
        internal void ValidateDataMatrixStructureNumber(int value)
        {
            if ((value < 0) || (value > 15))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.DataMatrixStructureNumberOutOfRange);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DataMatrixStructuredAppend
        {
            get
            {
                return GetCustomPropertyAsBoolean("dd:DataMatrixOptions.StructuredAppend", false);
            }
            set
            {
                SetCustomProperty("dd:DataMatrixOptions.StructuredAppend", XmlConvert.ToString(value));
            }
        }

        [TypeConverter(typeof(EncodingTypeConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int DataMatrixEncodingCodePage
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:DataMatrixOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault);
            }
            set
            {
                // Applies the same code page clamp as the QR options: values below 37 or above
                // 65001 become the default.
                value = (value < 37) ? BarcodeConstants.BarCodeEncodingDefault : value;
                value = (value > 65001) ? BarcodeConstants.BarCodeEncodingDefault : value;

                SetCustomProperty("dd:DataMatrixOptions.Encoding", value.ToString());
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SymbolCompactionMode MicroPDF417CompactionMode
        {
            get
            {
                // Compaction mode falls back to Auto, and the version falls back to
                // ColumnPriorAuto.
                return GetCustomPropertyAsEnum("dd:MicroPDF417Options.CompactionMode", SymbolCompactionMode.Auto);
            }
            set
            {
                SetCustomProperty("dd:MicroPDF417Options.CompactionMode", Enum.GetName(typeof(SymbolCompactionMode), value));
            }
        }

        public SymbolVersion MicroPDF417Version
        {
            get
            {
                return GetCustomPropertyAsEnum("dd:MicroPDF417Options.Version", SymbolVersion.ColumnPriorAuto);
            }
            set
            {
                SetCustomProperty("dd:MicroPDF417Options.Version", Enum.GetName(typeof(SymbolVersion), value));
            }
        }

        public int MicroPDF417SegmentIndex
        {
            get
            {
                // Segment index, segment count and file ID all default to 0 and are each
                // range-checked on their own; index is not compared with count here.
                return GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentIndex", 0);
            }
            set
            {
                ValidateMicroPDF417SegmentIndex(value);
                SetCustomProperty("dd:MicroPDF417Options.SegmentIndex", XmlConvert.ToString(value));
            }
        }

        public int MicroPDF417SegmentCount
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentCount", 0);
            }
            set
            {
                ValidateMicroPDF417SegmentCount(value);
                SetCustomProperty("dd:MicroPDF417Options.SegmentCount", XmlConvert.ToString(value));
            }
        }

        public int MicroPDF417FileID
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:MicroPDF417Options.FileID", 0);
            }
            set
            {
                ValidateMicroPDF417MicroPDF417FileID(value);
                SetCustomProperty("dd:MicroPDF417Options.FileID", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// File IDs from 0 to 899 pass, so 900 throws.
        /// </summary>
        private void ValidateMicroPDF417MicroPDF417FileID(int value)
        {
            if ((value < 0) || (value > 899))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.MicroPDF417FileIDOutOfRange);
            }
        }

        /// <summary>
        /// Segment index allows 0 to 99998, one less than the largest segment count.
        /// </summary>
        private void ValidateMicroPDF417SegmentIndex(int value)
        {
            if ((value < 0) || (value > 99998))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.MicroPDF417SegmentIndexOutOfRange);
            }
        }

        /// <summary>
        /// Segment count allows 0 to 99999.
        /// </summary>
        private void ValidateMicroPDF417SegmentCount(int value)
        {
            if ((value < 0) || (value > 99999))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.MicroPDF417SegmentCountOutOfRange);
            }
        }

        public CompositeType GS1CompositeType
        {
            get
            {
                // The composite type falls back to None. The composite value follows the same
                // store-or-remove rule as Value and reads as null when absent.
                return GetCustomPropertyAsEnum("dd:GS1CompositeOptions.Type", CompositeType.None);
            }
            set
            {
                SetCustomProperty("dd:GS1CompositeOptions.Type", Enum.GetName(typeof(CompositeType), value));
            }
        }

        public ExpressionInfo GS1CompositeValue
        {
            get
            {
                return GetCustomPropertyAsExpressionInfo("dd:GS1CompositeOptions.Value", null);
            }
            set
            {
                SetCustomProperty("dd:GS1CompositeOptions.Value", value);
            }
        }

        public MaxiCodeMode MaxiCodeMode
        {
            get
            {
                // MaxiCode mode falls back to Mode4 when unset or unrecognized.
                return GetCustomPropertyAsEnum("dd:MaxiCodeOptions.Mode", MaxiCodeMode.Mode4);
            }
            set
            {
                SetCustomProperty("dd:MaxiCodeOptions.Mode", Enum.GetName(typeof(MaxiCodeMode), value));
            }
        }

        public int AztecErrorCorrection
        {
            get
            {
                // Aztec error correction defaults to 33 when unset or non-numeric.
                return GetCustomPropertyAsInteger("dd:AztecOptions.ErrorCorrection", 33);
            }
            set
            {
                ValidateAztecErrorCorrection(value);
                SetCustomProperty("dd:AztecOptions.ErrorCorrection", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Accepts 5 to 95 inclusive, so 4 and 96 throw while the default 33 passes.
        /// </summary>
        internal void ValidateAztecErrorCorrection(int value)
        {
            if ((value < 5) || (value > 95))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.AztecErrorCorrectionOutOfRange);
            }
        }

        public int AztecLayers
        {
            get
            {
                // Layers default to 0.
                return GetCustomPropertyAsInteger("dd:AztecOptions.Layers", 0);
            }
            set
            {
                ValidateAztecLayers(value);
                SetCustomProperty("dd:AztecOptions.Layers", XmlConvert.ToString(value));
            }
        }

        /// <summary>
        /// Accepts -4 to 32 inclusive, so negative values down to -4 are valid and -5 throws.
        /// </summary>
        internal void ValidateAztecLayers(int value)
        {
            if ((value < -4) || (value > 32))
            {
                throw new ArgumentOutOfRangeException(string.Empty, CommonResources.AztecLayersOutOfRange);
            }
        }

        [TypeConverter(typeof(EncodingTypeConverter))]
        public int AztecEncodingCodePage
        {
            get
            {
                return GetCustomPropertyAsInteger("dd:AztecOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault);
            }
            set
            {
                // Same clamp as the other encoding code pages; the getter returns the default
                // without writing it back when the key is missing.
                value = (value < 37) ? BarcodeConstants.BarCodeEncodingDefault : value;
                value = (value > 65001) ? BarcodeConstants.BarCodeEncodingDefault : value;

                SetCustomProperty("dd:AztecOptions.Encoding", value.ToString());
            }
        }
    }
}
