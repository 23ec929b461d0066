/*
 * Converts a barcode report item in both directions between the JSON design model's Barcode and
 * the page report model's CustomReportItem, where each barcode setting is kept as a string custom
 * property under one of the "dd:" key constants below. ToCustomReportItem runs the common item
 * conversion, then flattens the top-level values and each non-null option group into one list that
 * it appends to CustomProperties. ToJsonDesign reads each key, turns its text back into a bool,
 * int, float, Length or enum, and removes it, and only then runs the common conversion. The key
 * constants are all the two directions share, so a value survives a round trip only when both
 * sides use the same key and compatible text.
 */
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Holds only constants and static methods, so no state carries over from one call to the next.
    /// ToCustomReportItem builds a new item from its argument, while ToJsonDesign also changes the
    /// item it is given by removing each barcode key it consumes.
    /// </summary>
    internal class BarcodeMapper
    {
        #region Constants
        /// <summary>
        /// These key strings are the names stored in the report definition's custom properties.
        /// Both directions use the same constants, so changing one breaks the reading of
        /// definitions saved with the old name.
        /// </summary>
        private const string BarHeight = "dd:BarHeight";

        /// <summary>
        /// Written from the design value's ToString text and read back through ToBoolean, with
        /// ChartDefaults.CaptionGrouping passed as the fallback.
        /// </summary>
        private const string CaptionGrouping = "dd:CaptionGrouping";

        /// <summary>
        /// Carried as a plain string in both directions, with no conversion.
        /// </summary>
        private const string CaptionLocation = "dd:CaptionLocation";

        /// <summary>
        /// The key text says ComputeChecksum while the design property is CheckSum. Stored
        /// definitions depend only on the key text, so the constant's value must stay as it is even
        /// if the constant is renamed.
        /// </summary>
        private const string Checksum = "dd:ComputeChecksum";

        /// <summary>
        /// Holds the DataElementStyle enum member name that ToString writes, which Enum.Parse turns
        /// back into the enum when the item is read.
        /// </summary>
        private const string DataElementStyle = "dd:DataElementStyle";

        /// <summary>
        /// Read back through ToBoolean, with ChartDefaults.Code49OptionsGrouping as the fallback.
        /// </summary>
        private const string Code49OptionsGrouping = "dd:Code49Options.Grouping";

        /// <summary>
        /// Read back with int.Parse, so the stored text must be integer text.
        /// </summary>
        private const string Code49OptionsGroupNumber = "dd:Code49Options.GroupNumber";

        /// <summary>
        /// StructureNumber and the two keys after it are the nullable DataMatrix values:
        /// StructureNumber and FileIdentifier are read with int.Parse, and StructuredAppend goes
        /// through ToBoolean with its ChartDefaults fallback.
        /// </summary>
        private const string DataMatrixOptionsStructureNumber = "dd:DataMatrixOptions.StructureNumber";

        private const string DataMatrixOptionsStructuredAppend = "dd:DataMatrixOptions.StructuredAppend";

        private const string DataMatrixOptionsFileIdentifier = "dd:DataMatrixOptions.FileIdentifier";

        /// <summary>
        /// This key and the next four hold DataMatrix strings that pass through unchanged in both
        /// directions, with no parsing or normalization.
        /// </summary>
        private const string DataMatrixOptionsEcc000_140SymbolSize = "dd:DataMatrixOptions.Ecc000_140SymbolSize";

        private const string DataMatrixOptionsEcc200EncodingMode = "dd:DataMatrixOptions.Ecc200EncodingMode";

        private const string DataMatrixOptionsEcc200SymbolSize = "dd:DataMatrixOptions.Ecc200SymbolSize";

        private const string DataMatrixOptionsEccMode = "dd:DataMatrixOptions.EccMode";

        private const string DataMatrixOptionsEncoding = "dd:DataMatrixOptions.Encoding";

        /// <summary>
        /// ModuleSize and BarAdjust, like the unprefixed Resolution key below, are read back with
        /// int.Parse.
        /// </summary>
        private const string Ean128Fnc1OptionsModuleSize = "dd:Ean128Fnc1Options.ModuleSize";

        private const string Ean128Fnc1OptionsBarAdjust = "dd:Ean128Fnc1Options.BarAdjust";

        /// <summary>
        /// This key carries no "Ean128Fnc1Options." prefix, unlike the other keys of its group. It
        /// is read and written under exactly this name.
        /// </summary>
        private const string Ean128Fnc1OptionsResolution = "dd:Resolution";

        /// <summary>
        /// The GS1 composite type is stored under ".Type", although the design property is named
        /// CompositeType.
        /// </summary>
        private const string GS1CompositeOptionsType = "dd:GS1CompositeOptions.Type";

        private const string GS1CompositeOptionsValue = "dd:GS1CompositeOptions.Value";

        /// <summary>
        /// Text passed through unchanged in both directions.
        /// </summary>
        private const string InvalidBarcodeText = "dd:InvalidBarcodeText";

        /// <summary>
        /// The only key of MaxiCodeOptions, so it is written inline in ToCustomReportItem and not
        /// through an Apply helper.
        /// </summary>
        private const string MaxiCodeOptionsMode = "dd:MaxiCodeOptions.Mode";

        /// <summary>
        /// CompactionMode and Version are strings, while the SegmentIndex, SegmentCount and FileID
        /// keys that follow are read with int.Parse.
        /// </summary>
        private const string MicroPDF417OptionsCompactionMode = "dd:MicroPDF417Options.CompactionMode";

        private const string MicroPDF417OptionsVersion = "dd:MicroPDF417Options.Version";

        private const string MicroPDF417OptionsSegmentIndex = "dd:MicroPDF417Options.SegmentIndex";

        private const string MicroPDF417OptionsSegmentCount = "dd:MicroPDF417Options.SegmentCount";

        private const string MicroPDF417OptionsFileID = "dd:MicroPDF417Options.FileID";

        /// <summary>
        /// All four MicroQR keys are strings, Version included, unlike the QR Version key, which is
        /// read with int.Parse.
        /// </summary>
        private const string MicroQRCodeOptionsMask = "dd:MicroQRCodeOptions.Mask";

        private const string MicroQRCodeOptionsVersion = "dd:MicroQRCodeOptions.Version";

        private const string MicroQRCodeOptionsErrorLevel = "dd:MicroQRCodeOptions.ErrorLevel";

        private const string MicroQRCodeOptionsEncoding = "dd:MicroQRCodeOptions.Encoding";

        /// <summary>
        /// Written as the design model holds it and passed through NormalizeLengthExpression when
        /// read.
        /// </summary>
        private const string NarrowBarWidth = "dd:NarrowBarWidth";

        /// <summary>
        /// Written as invariant-culture text and read back through ParseRatio.
        /// </summary>
        private const string NWRatio = "dd:NWRatio";
        
        /// <summary>
        /// Columns and Rows hold integer text, while ErrorCorrectionLevel and Type are strings, and
        /// Type is filled from the Pdf417Type property.
        /// </summary>
        private const string Pdf417OptionsColumns = "dd:Pdf417Options.Columns";

        private const string Pdf417OptionsRows = "dd:Pdf417Options.Rows";
        
        private const string Pdf417OptionsErrorCorrectionLevel = "dd:Pdf417Options.ErrorCorrectionLevel";
        
        private const string Pdf417OptionsType = "dd:Pdf417Options.Type";

        /// <summary>
        /// Model, Mask, ErrorLevel and Encoding are strings. Version and ConnectionNumber are read
        /// with int.Parse, and Connection goes through ToBoolean.
        /// </summary>
        private const string QRCodeOptionsModel = "dd:QRCodeOptions.Model";

        private const string QRCodeOptionsMask = "dd:QRCodeOptions.Mask";
        
        private const string QRCodeOptionsVersion = "dd:QRCodeOptions.Version";
        
        private const string QRCodeOptionsConnection = "dd:QRCodeOptions.Connection";
        
        private const string QRCodeOptionsConnectionNumber = "dd:QRCodeOptions.ConnectionNumber";
        
        private const string QRCodeOptionsErrorLevel = "dd:QRCodeOptions.ErrorLevel";
        
        private const string QRCodeOptionsEncoding = "dd:QRCodeOptions.Encoding";

        /// <summary>
        /// Each of the four side keys is read back as a Length built from its normalized text.
        /// </summary>
        private const string QuietZoneLeft = "dd:QuietZone.Left";

        private const string QuietZoneRight = "dd:QuietZone.Right";

        private const string QuietZoneTop = "dd:QuietZone.Top";

        private const string QuietZoneBottom = "dd:QuietZone.Bottom";

        /// <summary>
        /// Carried as a plain string in both directions.
        /// </summary>
        private const string Rotation = "dd:Rotation";

        /// <summary>
        /// The only key of RssExpandedStacked, read back with int.Parse.
        /// </summary>
        private const string RssExpandedStackedRowCount = "dd:RssExpandedStacked.RowCount";

        /// <summary>
        /// The property names repeat "Supplement" inside the key. For example,
        /// SupplementOptions.Value is stored as "dd:SupplementOptions.SupplementValue".
        /// </summary>
        private const string SupplementOptionsSupplementValue = "dd:SupplementOptions.SupplementValue";

        private const string SupplementOptionsSupplementCaptionLocation = "dd:SupplementOptions.SupplementCaptionLocation";

        /// <summary>
        /// BarHeight and Spacing are read back as Length values, while Value and CaptionLocation
        /// stay strings.
        /// </summary>
        private const string SupplementOptionsSupplementBarHeight = "dd:SupplementOptions.SupplementBarHeight";

        private const string SupplementOptionsSupplementSpacing = "dd:SupplementOptions.SupplementSpacing";

        /// <summary>
        /// Symbology and Value are plain strings with no conversion in either direction.
        /// </summary>
        private const string Symbology = "dd:Symbology";

        private const string Value = "dd:Value";

        /// <summary>
        /// ErrorCorrection and Layers are read with int.Parse, while Encoding is a string.
        /// </summary>
        private const string AztecOptionsErrorCorrection = "dd:AztecOptions.ErrorCorrection";

        private const string AztecOptionsLayers = "dd:AztecOptions.Layers";

        private const string AztecOptionsEncoding = "dd:AztecOptions.Encoding";
        #endregion

        #region ApplyMethods
        /// <summary>
        /// Turns the stored ratio text into a float in two tries. For example, "2.5" is read as 2.5
        /// by the invariant parse under any current culture. "2,5" fails that parse and goes on to
        /// float.Parse, which under a culture with a comma decimal separator gives 2.5.
        /// </summary>
        private static float ParseRatio(string text)
        {
            // Only read when TryParse succeeds. Otherwise the second parse supplies the value or
            // throws.
            float result;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : float.Parse(text);
        }
        

        /// <summary>
        /// Every Apply method follows the same rule. A nullable value that has no value becomes
        /// null, and AddIfNotNullOrEmpty skips it, so only set values produce a key. A set value is
        /// written with ToString. For example, Grouping = true is written as "True" and GroupNumber
        /// = 3 as "3".
        /// </summary>
        private static IEnumerable<CustomPropertyDefinition> ApplyCode49Options (Code49Options from)
        {
            // On reading, Grouping goes back through ToBoolean and GroupNumber through int.Parse.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(Code49OptionsGrouping, from.Grouping.HasValue ? from.Grouping.ToString() : null)
                .AddIfNotNullOrEmpty(Code49OptionsGroupNumber, from.GroupNumber.HasValue ? from.GroupNumber.ToString() : null);
                
            // The caller appends this collection with AddRange, and only when the barcode's
            // Code49Options is non-null.
            return collection;
        }

        /// <summary>
        /// String options are passed through unchanged. A null or empty string writes no key.
        /// </summary>
        private static IEnumerable<CustomPropertyDefinition> ApplyDataMatrixOptions(DataMatrixOptions from)
        {
            // The five string settings are copied as they are. The three nullable ones are turned
            // into text, and on reading FileIdentifier and StructureNumber go back through
            // int.Parse and StructuredAppend through ToBoolean.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(DataMatrixOptionsEccMode, from.EccMode)
                .AddIfNotNullOrEmpty(DataMatrixOptionsEcc000_140SymbolSize, from.Ecc000_140SymbolSize)
                .AddIfNotNullOrEmpty(DataMatrixOptionsEcc200EncodingMode, from.Ecc200EncodingMode)
                .AddIfNotNullOrEmpty(DataMatrixOptionsEcc200SymbolSize, from.Ecc200SymbolSize)
                .AddIfNotNullOrEmpty(DataMatrixOptionsEncoding, from.Encoding)
                .AddIfNotNullOrEmpty(DataMatrixOptionsFileIdentifier, from.FileIdentifier.HasValue ? from.FileIdentifier.ToString() : null)
                .AddIfNotNullOrEmpty(DataMatrixOptionsStructureNumber, from.StructureNumber.HasValue ? from.StructureNumber.ToString() : null)
                .AddIfNotNullOrEmpty(DataMatrixOptionsStructuredAppend, from.StructuredAppend.HasValue ? from.StructuredAppend.ToString() : null);
                
            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyEan128Fnc1Options(Ean128Fnc1Options from)
        {
            // Resolution is written under the unprefixed key. All three values are read back with
            // int.Parse, so each written text must be integer text, for example "5", for the item
            // to load again.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(Ean128Fnc1OptionsResolution, from.Resolution.HasValue ? from.Resolution.ToString() : null)
                .AddIfNotNullOrEmpty(Ean128Fnc1OptionsModuleSize, from.ModuleSize.HasValue ? from.ModuleSize.ToString() : null)
                .AddIfNotNullOrEmpty(Ean128Fnc1OptionsBarAdjust, from.BarAdjust.HasValue ? from.BarAdjust.ToString() : null);
                
            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyMicroPDF417Options(MicroPDF417Options from)
        {
            // CompactionMode and Version are copied as strings. The three nullable counts are
            // written as text and parsed back with int.Parse.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(MicroPDF417OptionsCompactionMode, from.CompactionMode)
                .AddIfNotNullOrEmpty(MicroPDF417OptionsVersion, from.Version)
                .AddIfNotNullOrEmpty(MicroPDF417OptionsSegmentIndex, from.SegmentIndex.HasValue ? from.SegmentIndex.ToString() : null)
                .AddIfNotNullOrEmpty(MicroPDF417OptionsSegmentCount, from.SegmentCount.HasValue ? from.SegmentCount.ToString() : null)
                .AddIfNotNullOrEmpty(MicroPDF417OptionsFileID, from.FileID.HasValue ? from.FileID.ToString() : null)
                ;
                
            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyMicroQRCodeOptions(MicroQRCodeOptions from)
        {
            // All four values pass through as text with no conversion in either direction, so
            // there is nothing to parse when the item is read.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(MicroQRCodeOptionsVersion, from.Version)
                .AddIfNotNullOrEmpty(MicroQRCodeOptionsErrorLevel, from.ErrorLevel)
                .AddIfNotNullOrEmpty(MicroQRCodeOptionsMask, from.Mask)
                .AddIfNotNullOrEmpty(MicroQRCodeOptionsEncoding, from.Encoding);
                
            return collection;
        }

        /// <summary>
        /// Columns and Rows are written as integer text. For example, 4 columns gives "4", which
        /// int.Parse turns back into 4 when the item is read.
        /// </summary>
        private static IEnumerable<CustomPropertyDefinition> ApplyPdf417Options(Pdf417Options from)
        {
            // ErrorCorrectionLevel and Pdf417Type are strings, and Pdf417Type is stored under the
            // ".Type" key.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(Pdf417OptionsColumns, from.Columns.HasValue ? from.Columns.ToString() : null)
                .AddIfNotNullOrEmpty(Pdf417OptionsRows, from.Rows.HasValue ? from.Rows.ToString() : null)
                .AddIfNotNullOrEmpty(Pdf417OptionsErrorCorrectionLevel, from.ErrorCorrectionLevel)
                .AddIfNotNullOrEmpty(Pdf417OptionsType, from.Pdf417Type)
                ;
                
            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyQRCodeOptions(QRCodeOptions from)
        {
            // Connection is read back through ToBoolean with
            // ChartDefaults.QRCodeOptionsConnection, and ConnectionNumber and Version through
            // int.Parse. ErrorLevel, Mask, Model and Encoding stay strings.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(QRCodeOptionsConnection, from.Connection.HasValue ? from.Connection.ToString() : null)
                .AddIfNotNullOrEmpty(QRCodeOptionsConnectionNumber, from.ConnectionNumber.HasValue ? from.ConnectionNumber.ToString() : null)
                .AddIfNotNullOrEmpty(QRCodeOptionsVersion, from.Version.HasValue ? from.Version.ToString() : null)
                .AddIfNotNullOrEmpty(QRCodeOptionsErrorLevel, from.ErrorLevel)
                .AddIfNotNullOrEmpty(QRCodeOptionsMask, from.Mask)
                .AddIfNotNullOrEmpty(QRCodeOptionsModel, from.Model)
                .AddIfNotNullOrEmpty(QRCodeOptionsEncoding, from.Encoding);
                
            return collection;
        }

        /// <summary>
        /// Each side is written on its own, so a quiet zone with only Left set produces a single
        /// "dd:QuietZone.Left" entry.
        /// </summary>
        private static IEnumerable<CustomPropertyDefinition> ApplyQuietZone(QuietZone from)
        {
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(QuietZoneLeft, from.Left.HasValue ? from.Left.ToString() : null)
                .AddIfNotNullOrEmpty(QuietZoneRight, from.Right.HasValue ? from.Right.ToString() : null)
                .AddIfNotNullOrEmpty(QuietZoneTop, from.Top.HasValue ? from.Top.ToString() : null)
                .AddIfNotNullOrEmpty(QuietZoneBottom, from.Bottom.HasValue ? from.Bottom.ToString() : null);
                
            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplySupplementOptions(SupplementOptions from)
        {
            // Value and CaptionLocation are written as they are. BarHeight and Spacing are written
            // from the ToString of their nullable values and are rebuilt as Length when the item
            // is read.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(SupplementOptionsSupplementValue, from.Value)
                .AddIfNotNullOrEmpty(SupplementOptionsSupplementBarHeight, from.BarHeight.HasValue ? from.BarHeight.ToString() : null)
                .AddIfNotNullOrEmpty(SupplementOptionsSupplementSpacing, from.Spacing.HasValue ? from.Spacing.ToString() : null)
                .AddIfNotNullOrEmpty(SupplementOptionsSupplementCaptionLocation, from.CaptionLocation)
                ;

            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyGS1CompositeOptions(GS1CompositeOptions from)
        {
            // CompositeType goes to the ".Type" key. Both values are strings and need no
            // conversion either way.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(GS1CompositeOptionsType, from.CompositeType)
                .AddIfNotNullOrEmpty(GS1CompositeOptionsValue, from.Value);

            return collection;
        }

        private static IEnumerable<CustomPropertyDefinition> ApplyAztecOptions(AztecOptions from)
        {
            // ErrorCorrection and Layers must write integer text, because the reader parses them
            // with int.Parse. Encoding is a string.
            var collection = new CustomPropertyDefinitionCollection()
                .AddIfNotNullOrEmpty(AztecOptionsErrorCorrection, from.ErrorCorrection.HasValue ? from.ErrorCorrection.ToString() : null)
                .AddIfNotNullOrEmpty(AztecOptionsLayers, from.Layers.HasValue ? from.Layers.ToString() : null)
                .AddIfNotNullOrEmpty(AztecOptionsEncoding, from.Encoding);

            return collection;
        }
        #endregion

        /// <summary>
        /// Builds a custom report item from the JSON design barcode. The common report item
        /// conversion runs first, and the barcode-specific properties are appended after it.
        /// </summary>
        internal static global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem ToCustomReportItem(Barcode from)
        {
            // A null AccessibleDescription is replaced with ExpressionInfo.EmptyString, so the
            // report item never receives null here.
            var to = new CustomReportItem
            {
                AccessibleDescription = from.AccessibleDescription ?? ExpressionInfo.EmptyString
            };

            // The common conversion runs before Type is assigned, so the item ends up with the
            // Type chosen by GetCustomReportItemRomType.
            ReportModelConverter.ConvertReportItem(to, from);

            // Set the control type
            to.Type = ReportModelConverter.GetCustomReportItemRomType(from.Type);

            // Barcode properties are collected in a separate list and added to CustomProperties in
            // one AddRange at the end. Any custom properties the common conversion already placed
            // on the item stay ahead of them.
            var collection = new CustomPropertyDefinitionCollection();
            // Top-level values are appended first, in this order, ahead of every option group.
            // NWRation is formatted with the invariant culture, so the first attempt in ParseRatio
            // reads it back. DataElementStyle.ToString gives the enum member name, which
            // Enum.Parse accepts on the way back. MaxiCodeOptions and RssExpandedStacked each
            // carry one key, so they are handled inline with a null check instead of through an
            // Apply helper.
            collection
            .AddIfNotNullOrEmpty(BarHeight, from.BarHeight)
            .AddIfNotNullOrEmpty(InvalidBarcodeText, from.InvalidBarcodeText)
            .AddIfNotNullOrEmpty(Symbology, from.Symbology)
            .AddIfNotNullOrEmpty(Value, from.Value)
            .AddIfNotNullOrEmpty(NarrowBarWidth, from.NarrowBarWidth)
            .AddIfNotNullOrEmpty(NWRatio, Convert.ToString(from.NWRation, CultureInfo.InvariantCulture))
            .AddIfNotNullOrEmpty(Rotation, from.Rotation)
            .AddIfNotNullOrEmpty(CaptionGrouping, from.CaptionGrouping.ToString())
            .AddIfNotNullOrEmpty(CaptionLocation, from.CaptionLocation)
            .AddIfNotNullOrEmpty(Checksum, from.CheckSum.ToString())
            .AddIfNotNullOrEmpty(DataElementStyle, from.DataElementStyle.ToString())
            .AddIfNotNullOrEmpty(MaxiCodeOptionsMode, from.MaxiCodeOptions != null ? from.MaxiCodeOptions.Mode : null)
            .AddIfNotNullOrEmpty(RssExpandedStackedRowCount, from.RssExpandedStacked != null ? from.RssExpandedStacked.RowCount.ToString() : null);
            
            // Each option group is mapped only when it is non-null. The order of these calls is
            // the order in which the group's keys are appended to the list.
            if (from.Gs1CompositeOptions != null)
                collection.AddRange(ApplyGS1CompositeOptions(from.Gs1CompositeOptions));
            // When both groups are set, the Code49 keys follow the GS1 keys.
            if (from.Code49Options != null)
                collection.AddRange(ApplyCode49Options(from.Code49Options));
            if (from.DataMatrixOptions != null)
                collection.AddRange(ApplyDataMatrixOptions(from.DataMatrixOptions));
            if (from.Ean128Fnc1Options != null)
                collection.AddRange(ApplyEan128Fnc1Options(from.Ean128Fnc1Options));
            // This group and the Pdf417 group below use separate keys and helpers, so setting one
            // writes nothing for the other.
            if (from.MicroPdf417Options != null)
                collection.AddRange(ApplyMicroPDF417Options(from.MicroPdf417Options));
            if (from.MicroQrCodeOptions != null)
                collection.AddRange(ApplyMicroQRCodeOptions(from.MicroQrCodeOptions));
            if (from.Pdf417Options != null)
                collection.AddRange(ApplyPdf417Options(from.Pdf417Options));
            if (from.QrCodeOptions != null)
                collection.AddRange(ApplyQRCodeOptions(from.QrCodeOptions));
            // A null QuietZone writes none of its four side keys, and ToJsonDesign then leaves
            // QuietZone null.
            if (from.QuietZone != null)
                collection.AddRange(ApplyQuietZone(from.QuietZone));
            if (from.SupplementOptions != null)
                collection.AddRange(ApplySupplementOptions(from.SupplementOptions));
            // AztecOptions is appended last, so its keys close the list.
            if (from.AztecOptions != null)
                collection.AddRange(ApplyAztecOptions(from.AztecOptions));

            to.CustomProperties.AddRange(collection);
            return to;
        }

        /// <summary>
        /// Builds the JSON design barcode from a custom report item. Each known "dd:" key is read,
        /// applied to the target and removed from the source list. The common conversion runs last,
        /// so it only sees the properties that none of the barcode keys matched.
        /// </summary>
        internal static Barcode ToJsonDesign(CustomReportItem from)
        {
            var to = new Barcode();
            // Copied as it is, null included. The write direction instead puts
            // ExpressionInfo.EmptyString in place of null.
            to.AccessibleDescription = from.AccessibleDescription;

            // A key that is absent leaves its target property at the Barcode default. Nothing is
            // written for it, so a missing key and an unset value look the same after a round
            // trip.
            from.CustomProperties.SetIfNotNullAndRemove(BarHeight, _ => to.BarHeight = _);
            // These strings are stored exactly as read, with no normalization.
            from.CustomProperties.SetIfNotNullAndRemove(InvalidBarcodeText, _ => to.InvalidBarcodeText = _);
            from.CustomProperties.SetIfNotNullAndRemove(Symbology, _ => to.Symbology = _);
            from.CustomProperties.SetIfNotNullAndRemove(Value, _ => to.Value = _);
            // Length text is normalized before it is stored, so the design model holds the
            // normalized form and not the raw text from the report definition.
            from.CustomProperties.SetIfNotNullAndRemove(NarrowBarWidth, _ => to.NarrowBarWidth = (string)_.NormalizeLengthExpression());
            // The ratio is read with the invariant culture first, and text it cannot read falls
            // back to the current culture, which throws on text neither can read.
            from.CustomProperties.SetIfNotNullAndRemove(NWRatio, _ => to.NWRation = ParseRatio(_));
            // Rotation is kept as text, and its value is not checked here.
            from.CustomProperties.SetIfNotNullAndRemove(Rotation, _ => to.Rotation = _);
            // The ChartDefaults value is passed to ToBoolean together with the stored text. It is
            // the fallback that ToBoolean receives for this key.
            from.CustomProperties.SetIfNotNullAndRemove(CaptionGrouping, _ => to.CaptionGrouping = _.ToBoolean(ChartDefaults.CaptionGrouping));
            // Kept as text. The supplement's caption location has its own key further down.
            from.CustomProperties.SetIfNotNullAndRemove(CaptionLocation, _ => to.CaptionLocation = _);
            // The Checksum constant reads the "dd:ComputeChecksum" key into CheckSum, with
            // ChartDefaults.Checksum as the fallback passed to ToBoolean.
            from.CustomProperties.SetIfNotNullAndRemove(Checksum, _ => to.CheckSum = _.ToBoolean(ChartDefaults.Checksum));
            // Enum.Parse is case-sensitive here and throws ArgumentException when the stored name
            // is not a DataElementStyle member.
            from.CustomProperties.SetIfNotNullAndRemove(DataElementStyle, _ => to.DataElementStyle = (DataElementStyle)Enum.Parse(typeof(DataElementStyle), _));

            // Every option group follows the same pattern. The first key found for a group creates
            // the group object with that one value set, and later keys for the same group set
            // further properties on that object. A group is therefore only created when at least
            // one of its keys is present, which mirrors the writer, where a null group writes no
            // keys.
            from.CustomProperties.SetIfNotNullAndRemove(Code49OptionsGrouping, _ => { if (to.Code49Options == null) to.Code49Options = new Code49Options{ Grouping = _.ToBoolean(ChartDefaults.Code49OptionsGrouping) }; else to.Code49Options.Grouping = _.ToBoolean(ChartDefaults.Code49OptionsGrouping); });
            // int.Parse throws FormatException on non-numeric text and OverflowException outside
            // the Int32 range. For example, "12" gives 12, while "12.0" or "" throws. The same
            // applies to every int.Parse call below.
            from.CustomProperties.SetIfNotNullAndRemove(Code49OptionsGroupNumber, _ => { if (to.Code49Options == null) to.Code49Options = new Code49Options{ GroupNumber = int.Parse(_) }; else to.Code49Options.GroupNumber = int.Parse(_); });
            // The keys are read here in a different order from the one ApplyDataMatrixOptions
            // writes them in. Each call names its own key, so the order only decides which call
            // creates the object. For example, with only the Encoding key present, the Encoding
            // call creates DataMatrixOptions with only Encoding set.
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsEccMode, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ EccMode = _ }; else to.DataMatrixOptions.EccMode = _; });
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsEcc200SymbolSize, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ Ecc200SymbolSize = _ }; else to.DataMatrixOptions.Ecc200SymbolSize = _; });
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsEcc200EncodingMode, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ Ecc200EncodingMode = _ }; else to.DataMatrixOptions.Ecc200EncodingMode = _; });
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsEcc000_140SymbolSize, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ Ecc000_140SymbolSize = _ }; else to.DataMatrixOptions.Ecc000_140SymbolSize = _; });
            // StructuredAppend goes through ToBoolean with
            // ChartDefaults.DataMatrixOptionsStructuredAppend as the fallback, the same way as the
            // other boolean keys.
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsStructuredAppend, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ StructuredAppend = _.ToBoolean(ChartDefaults.DataMatrixOptionsStructuredAppend) }; else to.DataMatrixOptions.StructuredAppend = _.ToBoolean(ChartDefaults.DataMatrixOptionsStructuredAppend); });
            // StructureNumber and FileIdentifier are integers, so a stored value that is not
            // integer text stops the whole conversion with an exception.
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsStructureNumber, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ StructureNumber = int.Parse(_) }; else to.DataMatrixOptions.StructureNumber = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsFileIdentifier, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ FileIdentifier = int.Parse(_) }; else to.DataMatrixOptions.FileIdentifier = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(DataMatrixOptionsEncoding, _ => { if (to.DataMatrixOptions == null) to.DataMatrixOptions = new DataMatrixOptions{ Encoding = _ }; else to.DataMatrixOptions.Encoding = _; });
            // This reads the unprefixed "dd:Resolution" key. That is the same name the writer uses
            // for Ean128Fnc1Options.Resolution.
            from.CustomProperties.SetIfNotNullAndRemove(Ean128Fnc1OptionsResolution, _ => { if (to.Ean128Fnc1Options == null) to.Ean128Fnc1Options = new Ean128Fnc1Options{ Resolution = int.Parse(_) }; else to.Ean128Fnc1Options.Resolution = int.Parse(_); });
            // The Ean128Fnc1Options object is created by the first of its three keys that is
            // present, and Resolution is checked first.
            from.CustomProperties.SetIfNotNullAndRemove(Ean128Fnc1OptionsModuleSize, _ => { if (to.Ean128Fnc1Options == null) to.Ean128Fnc1Options = new Ean128Fnc1Options{ ModuleSize = int.Parse(_) }; else to.Ean128Fnc1Options.ModuleSize = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(Ean128Fnc1OptionsBarAdjust, _ => { if (to.Ean128Fnc1Options == null) to.Ean128Fnc1Options = new Ean128Fnc1Options{ BarAdjust = int.Parse(_) }; else to.Ean128Fnc1Options.BarAdjust = int.Parse(_); });
            // The ".Type" key fills CompositeType, matching how ApplyGS1CompositeOptions writes
            // it.
            from.CustomProperties.SetIfNotNullAndRemove(GS1CompositeOptionsType, _ => { if (to.Gs1CompositeOptions == null) to.Gs1CompositeOptions = new GS1CompositeOptions{ CompositeType = _ }; else to.Gs1CompositeOptions.CompositeType = _; });
            from.CustomProperties.SetIfNotNullAndRemove(GS1CompositeOptionsValue, _ => { if (to.Gs1CompositeOptions == null) to.Gs1CompositeOptions = new GS1CompositeOptions{ Value = _ }; else to.Gs1CompositeOptions.Value = _; });
            // MaxiCodeOptions has only this key, so when it is present the group is created with
            // Mode set.
            from.CustomProperties.SetIfNotNullAndRemove(MaxiCodeOptionsMode, _ => { if (to.MaxiCodeOptions == null) to.MaxiCodeOptions = new MaxiCodeOptions{ Mode = _ }; else to.MaxiCodeOptions.Mode = _; });
            // For example, with only a SegmentCount of "2" present, the SegmentCount call creates
            // MicroPdf417Options with SegmentCount 2, and its other properties keep what a new
            // MicroPDF417Options holds.
            from.CustomProperties.SetIfNotNullAndRemove(MicroPDF417OptionsCompactionMode, _ => { if (to.MicroPdf417Options == null) to.MicroPdf417Options = new MicroPDF417Options{ CompactionMode = _ }; else to.MicroPdf417Options.CompactionMode = _; });
            from.CustomProperties.SetIfNotNullAndRemove(MicroPDF417OptionsVersion, _ => { if (to.MicroPdf417Options == null) to.MicroPdf417Options = new MicroPDF417Options{ Version = _ }; else to.MicroPdf417Options.Version = _; });
            from.CustomProperties.SetIfNotNullAndRemove(MicroPDF417OptionsSegmentIndex, _ => { if (to.MicroPdf417Options == null) to.MicroPdf417Options = new MicroPDF417Options{ SegmentIndex = int.Parse(_) }; else to.MicroPdf417Options.SegmentIndex = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(MicroPDF417OptionsSegmentCount, _ => { if (to.MicroPdf417Options == null) to.MicroPdf417Options = new MicroPDF417Options{ SegmentCount = int.Parse(_) }; else to.MicroPdf417Options.SegmentCount = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(MicroPDF417OptionsFileID, _ => { if (to.MicroPdf417Options == null) to.MicroPdf417Options = new MicroPDF417Options{ FileID = int.Parse(_) }; else to.MicroPdf417Options.FileID = int.Parse(_); });
            // The MicroQR values are all assigned as text, so none of these four calls can throw
            // on their content.
            from.CustomProperties.SetIfNotNullAndRemove(MicroQRCodeOptionsVersion, _ => { if (to.MicroQrCodeOptions == null) to.MicroQrCodeOptions = new MicroQRCodeOptions{ Version = _ }; else to.MicroQrCodeOptions.Version = _; });
            from.CustomProperties.SetIfNotNullAndRemove(MicroQRCodeOptionsErrorLevel, _ => { if (to.MicroQrCodeOptions == null) to.MicroQrCodeOptions = new MicroQRCodeOptions{ ErrorLevel = _ }; else to.MicroQrCodeOptions.ErrorLevel = _; });
            from.CustomProperties.SetIfNotNullAndRemove(MicroQRCodeOptionsMask, _ => { if (to.MicroQrCodeOptions == null) to.MicroQrCodeOptions = new MicroQRCodeOptions{ Mask = _ }; else to.MicroQrCodeOptions.Mask = _; });
            from.CustomProperties.SetIfNotNullAndRemove(MicroQRCodeOptionsEncoding, _ => { if (to.MicroQrCodeOptions == null) to.MicroQrCodeOptions = new MicroQRCodeOptions{ Encoding = _ }; else to.MicroQrCodeOptions.Encoding = _; });
            // Columns and Rows are parsed as integers, and ErrorCorrectionLevel and Pdf417Type
            // below stay strings.
            from.CustomProperties.SetIfNotNullAndRemove(Pdf417OptionsColumns, _ => { if (to.Pdf417Options == null) to.Pdf417Options = new Pdf417Options{ Columns = int.Parse(_) }; else to.Pdf417Options.Columns = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(Pdf417OptionsRows, _ => { if (to.Pdf417Options == null) to.Pdf417Options = new Pdf417Options{ Rows = int.Parse(_) }; else to.Pdf417Options.Rows = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(Pdf417OptionsErrorCorrectionLevel, _ => { if (to.Pdf417Options == null) to.Pdf417Options = new Pdf417Options{ ErrorCorrectionLevel = _ }; else to.Pdf417Options.ErrorCorrectionLevel = _; });
            from.CustomProperties.SetIfNotNullAndRemove(Pdf417OptionsType, _ => { if (to.Pdf417Options == null) to.Pdf417Options = new Pdf417Options{ Pdf417Type = _ }; else to.Pdf417Options.Pdf417Type = _; });
            // Connection uses ChartDefaults.QRCodeOptionsConnection as the fallback passed to
            // ToBoolean.
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsConnection, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ Connection = _.ToBoolean(ChartDefaults.QRCodeOptionsConnection) }; else to.QrCodeOptions.Connection = _.ToBoolean(ChartDefaults.QRCodeOptionsConnection); });
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsConnectionNumber, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ ConnectionNumber = int.Parse(_) }; else to.QrCodeOptions.ConnectionNumber = int.Parse(_); });
            // QR Version is parsed as an integer, unlike the MicroQR Version, which stays a
            // string.
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsVersion, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ Version = int.Parse(_) }; else to.QrCodeOptions.Version = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsErrorLevel, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ ErrorLevel = _ }; else to.QrCodeOptions.ErrorLevel = _; });
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsMask, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ Mask = _ }; else to.QrCodeOptions.Mask = _; });
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsModel, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ Model = _ }; else to.QrCodeOptions.Model = _; });
            from.CustomProperties.SetIfNotNullAndRemove(QRCodeOptionsEncoding, _ => { if (to.QrCodeOptions == null) to.QrCodeOptions = new QRCodeOptions{ Encoding = _ }; else to.QrCodeOptions.Encoding = _; });
            // Quiet zone sides are wrapped in Length after normalization. Each side that is
            // present sets only its own edge, so a missing side stays unset.
            from.CustomProperties.SetIfNotNullAndRemove(QuietZoneLeft, _ => { if (to.QuietZone == null) to.QuietZone = new QuietZone{ Left = new Length((string)_.NormalizeLengthExpression()) }; else to.QuietZone.Left = new Length((string)_.NormalizeLengthExpression()); });
            // Right, Top and Bottom follow the same pattern as Left. For example, with only Top
            // present, the Top call creates the QuietZone.
            from.CustomProperties.SetIfNotNullAndRemove(QuietZoneRight, _ => { if (to.QuietZone == null) to.QuietZone = new QuietZone{ Right = new Length((string)_.NormalizeLengthExpression()) }; else to.QuietZone.Right = new Length((string)_.NormalizeLengthExpression()); });
            from.CustomProperties.SetIfNotNullAndRemove(QuietZoneTop, _ => { if (to.QuietZone == null) to.QuietZone = new QuietZone{ Top = new Length((string)_.NormalizeLengthExpression()) }; else to.QuietZone.Top = new Length((string)_.NormalizeLengthExpression()); });
            from.CustomProperties.SetIfNotNullAndRemove(QuietZoneBottom, _ => { if (to.QuietZone == null) to.QuietZone = new QuietZone{ Bottom = new Length((string)_.NormalizeLengthExpression()) }; else to.QuietZone.Bottom = new Length((string)_.NormalizeLengthExpression()); });
            // RssExpandedStacked is created here from its single RowCount key.
            from.CustomProperties.SetIfNotNullAndRemove(RssExpandedStackedRowCount, _ => { if (to.RssExpandedStacked == null) to.RssExpandedStacked = new RssExpandedStacked{ RowCount = int.Parse(_) }; else to.RssExpandedStacked.RowCount = int.Parse(_); });
            // The design property Value comes from the key ending in "SupplementValue".
            from.CustomProperties.SetIfNotNullAndRemove(SupplementOptionsSupplementValue, _ => { if (to.SupplementOptions == null) to.SupplementOptions = new SupplementOptions{ Value = _ }; else to.SupplementOptions.Value = _; });
            // The supplement bar height and spacing are parsed into Length, the same way as the
            // quiet zone sides.
            from.CustomProperties.SetIfNotNullAndRemove(SupplementOptionsSupplementBarHeight, _ => { if (to.SupplementOptions == null) to.SupplementOptions = new SupplementOptions{ BarHeight = new Length((string)_.NormalizeLengthExpression()) }; else to.SupplementOptions.BarHeight = new Length((string)_.NormalizeLengthExpression()); });
            from.CustomProperties.SetIfNotNullAndRemove(SupplementOptionsSupplementSpacing, _ => { if (to.SupplementOptions == null) to.SupplementOptions = new SupplementOptions{ Spacing = new Length((string)_.NormalizeLengthExpression()) }; else to.SupplementOptions.Spacing = new Length((string)_.NormalizeLengthExpression()); });
            // Supplement caption location stays text, separate from the barcode's own
            // CaptionLocation.
            from.CustomProperties.SetIfNotNullAndRemove(SupplementOptionsSupplementCaptionLocation, _ => { if (to.SupplementOptions == null) to.SupplementOptions = new SupplementOptions{ CaptionLocation = _ }; else to.SupplementOptions.CaptionLocation =_; });
            // ErrorCorrection and Layers are parsed as integers, so integer text is needed for
            // both.
            from.CustomProperties.SetIfNotNullAndRemove(AztecOptionsErrorCorrection, _ => { if (to.AztecOptions == null) to.AztecOptions = new AztecOptions{ ErrorCorrection = int.Parse(_) }; else to.AztecOptions.ErrorCorrection = int.Parse(_); });
            from.CustomProperties.SetIfNotNullAndRemove(AztecOptionsLayers, _ => { if (to.AztecOptions == null) to.AztecOptions = new AztecOptions{ Layers = int.Parse(_) }; else to.AztecOptions.Layers = int.Parse(_); });
            // Encoding is the last barcode key consumed, so the common conversion below runs with
            // every barcode key already removed.
            from.CustomProperties.SetIfNotNullAndRemove(AztecOptionsEncoding, _ => { if (to.AztecOptions == null) to.AztecOptions = new AztecOptions{ Encoding = _ }; else to.AztecOptions.Encoding = _; });

            // Convert the common report item properties to the Json design
            ReportModelConverter.ConvertReportItem(to, from);

            // All barcode keys that were present have been removed from the source item's
            // CustomProperties by this point.
            return to;
        }
    }
}
