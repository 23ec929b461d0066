/*
 * Exposes a barcode report item's settings as typed properties for the designer and keeps every
 * value in the wrapped CustomReportItem. Name, position, size and a few data properties pass
 * straight through to the item. Every barcode-specific option is stored as text in the item's
 * CustomProperties collection under a "dd:" key. Typed getters parse that text back and return a
 * per-property default when the key is absent or cannot be parsed. Setters check ranges and then
 * call SetCustomProperty, which replaces or removes the entry and reports the edit to the change
 * service. Some setters read or write a related option, so assignment order matters between the
 * Code 49 grouping and group number, and between the QR connection, version and model.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel.Design.Serialization;
using Microsoft.VisualStudio.Shell.Design.Serialization;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
  using BarcodeConstants = GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants;
  /// <summary>
  /// Holds no barcode state of its own: each property read goes back to _customReportItem, so two
  /// wrappers around the same item always see the same values.
  /// </summary>
  internal sealed class BarcodeComponent : Component
  {
    /// <summary>
    /// The report item whose properties and CustomProperties collection this wrapper reads and
    /// writes; it is set once in the constructor.
    /// </summary>
    private readonly CustomReportItem _customReportItem;
    /// <summary>
    /// Receives OnComponentChanged from every custom-property write; it stays null when the item or
    /// its site is missing.
    /// </summary>
    private readonly IComponentChangeService _changeService;

    /// <summary>
    /// Stores the item first, then looks up IComponentChangeService only when both the item and its
    /// Site are present; otherwise the constructor returns early and leaves the service field null.
    /// </summary>
    internal BarcodeComponent(CustomReportItem customReportItem)
    {
      this._customReportItem = customReportItem;
      if (this._customReportItem == null)
        return;
      if (this._customReportItem.Site == null)
        return;
      this._changeService = this._customReportItem.Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
    }

    /// <summary>
    /// Name through DataElementOutput forward directly to the same-named members of the wrapped
    /// item and add no validation or change notification of their own.
    /// </summary>
    public string Name
    {
      get => this._customReportItem.Name;
      set => this._customReportItem.Name = value;
    }

    public Length Top
    {
      get => this._customReportItem.Top;
      set => this._customReportItem.Top = value;
    }

    public Length Left
    {
      get => this._customReportItem.Left;
      set => this._customReportItem.Left = value;
    }

    public Length Height
    {
      get => this._customReportItem.Height;
      set => this._customReportItem.Height = value;
    }

    public Length Width
    {
      get => this._customReportItem.Width;
      set => this._customReportItem.Width = value;
    }

    public int ZIndex
    {
      get => this._customReportItem.ZIndex;
      set => this._customReportItem.ZIndex = value;
    }

    public ExpressionInfo ToolTip
    {
      get => this._customReportItem.ToolTip;
      set => this._customReportItem.ToolTip = value;
    }

    public ExpressionInfo Label
    {
      get => this._customReportItem.Label;
      set => this._customReportItem.Label = value;
    }

    public ExpressionInfo Bookmark
    {
      get => this._customReportItem.Bookmark;
      set => this._customReportItem.Bookmark = value;
    }

    public string DataElementName
    {
      get => this._customReportItem.DataElementName;
      set => this._customReportItem.DataElementName = value;
    }

    public DataElementOutput DataElementOutput
    {
      get => this._customReportItem.DataElementOutput;
      set => this._customReportItem.DataElementOutput = value;
    }

    /// <summary>
    /// Zero is the default when the key is absent or unreadable, and zero is also accepted by the
    /// setter.
    /// </summary>
    public float NWRatio
    {
      get => this.GetCustomPropertyAsFloat("dd:NWRatio", 0);
      set
      {
        // Zero passes, and so does any ratio from 2 through 3 inclusive. For example, 2.5 is
        // stored and 1.5 throws before anything is written. The value is written with XmlConvert,
        // so the text does not depend on the culture.
        if ((double) value != 0.0 && ((double) value < 2.0 || (double) value > 3.0))
          throw new ArgumentOutOfRangeException("", CommonResources.NWRatioOutOfRange);
        this.SetCustomProperty("dd:NWRatio", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Parses with the invariant culture, so text such as "2.5" written by XmlConvert reads back as
    /// 2.5 under any UI culture. Unparseable text and a missing key both yield defaultValue.
    /// </summary>
    private float GetCustomPropertyAsFloat(string key, float defaultValue)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      if (customProperty != null)
      {
        try
        {
          return Convert.ToSingle(customProperty.Value.ToString(), (IFormatProvider) CultureInfo.InvariantCulture);
        }
        catch (FormatException ex)
        {
        }
        catch (InvalidCastException ex)
        {
        }
      }
      return defaultValue;
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length SupplementSpacing
    {
      // Lengths are stored as their ToString text and rebuilt with the Length string constructor
      // in GetCustomPropertyAsLength. With no entry, the getter returns the designer's supplement
      // spacing default.
      get => this.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementSpacing", DesignerDefaults.SupplementSpacingDefault);
      set
      {
        ReportDesignHelpers.ValidateLength("SupplementSpacing", value);
        this.SetCustomProperty("dd:SupplementOptions.SupplementSpacing", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length QuietZoneLeft
    {
      // The left and right quiet zones share one default, while the top and bottom zones each read
      // their own constant.
      get => this.GetCustomPropertyAsLength("dd:QuietZone.Left", BarcodeConstants.QuietZoneDefault);
      set
      {
        ReportDesignHelpers.ValidateLength("QuietZoneLeft", value);
        this.SetCustomProperty("dd:QuietZone.Left", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length QuietZoneRight
    {
      get => this.GetCustomPropertyAsLength("dd:QuietZone.Right", BarcodeConstants.QuietZoneDefault);
      set
      {
        ReportDesignHelpers.ValidateLength("QuietZoneRight", value);
        this.SetCustomProperty("dd:QuietZone.Right", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length QuietZoneTop
    {
      get => this.GetCustomPropertyAsLength("dd:QuietZone.Top", BarcodeConstants.QuietZoneTopDefault);
      set
      {
        ReportDesignHelpers.ValidateLength("QuietZoneTop", value);
        this.SetCustomProperty("dd:QuietZone.Top", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length QuietZoneBottom
    {
      get => this.GetCustomPropertyAsLength("dd:QuietZone.Bottom", BarcodeConstants.QuietZoneBottomDefault);
      set
      {
        ReportDesignHelpers.ValidateLength("QuietZoneBottom", value);
        this.SetCustomProperty("dd:QuietZone.Bottom", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length NarrowBarWidth
    {
      // An absent key yields Length.Empty, unlike the quiet zones and supplement options, which
      // have concrete defaults.
      get => this.GetCustomPropertyAsLength("dd:NarrowBarWidth", Length.Empty);
      set
      {
        ReportDesignHelpers.ValidateLength("NarrowBarWidth", value);
        this.SetCustomProperty("dd:NarrowBarWidth", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length BarHeight
    {
      get => this.GetCustomPropertyAsLength("dd:BarHeight", Length.Empty);
      set
      {
        ReportDesignHelpers.ValidateLength("BarHeight", value);
        this.SetCustomProperty("dd:BarHeight", value.ToString());
      }
    }

    [TypeConverter(typeof (NullableLengthConverter))]
    public Length SupplementBarHeight
    {
      get => this.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementBarHeight", DesignerDefaults.BarcodeBarHeight);
      set
      {
        ReportDesignHelpers.ValidateLength("SupplementBarHeight", value);
        this.SetCustomProperty("dd:SupplementOptions.SupplementBarHeight", value.ToString());
      }
    }

    /// <summary>
    /// Parsing goes through the Length string constructor with no try block, so unlike the numeric
    /// helpers this one does not catch a parse failure here.
    /// </summary>
    private Length GetCustomPropertyAsLength(string key, Length defaultValue)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      return customProperty != null ? new Length(customProperty.Value.ToString()) : defaultValue;
    }

    public ExpressionInfo Value
    {
      // Expression properties keep the stored ExpressionInfo as is, without converting it to text.
      // Assigning an empty expression removes the key, so the getter then returns null again.
      get => this.GetCustomPropertyAsExpressionInfo("dd:Value", (ExpressionInfo) null);
      set => this.SetCustomProperty("dd:Value", value);
    }

    public ExpressionInfo SupplementValue
    {
      get => this.GetCustomPropertyAsExpressionInfo("dd:SupplementOptions.SupplementValue", (ExpressionInfo) null);
      set => this.SetCustomProperty("dd:SupplementOptions.SupplementValue", value);
    }

    public ExpressionInfo InvalidBarcodeText
    {
      // Unlike Value, the default here is an expression built from empty text rather than null.
      get => this.GetCustomPropertyAsExpressionInfo("dd:InvalidBarcodeText", ExpressionInfo.FromString(""));
      set => this.SetCustomProperty("dd:InvalidBarcodeText", value);
    }

    /// <summary>
    /// Returns the stored expression object itself, so the caller sees exactly what
    /// SetCustomProperty added.
    /// </summary>
    private ExpressionInfo GetCustomPropertyAsExpressionInfo(string key, ExpressionInfo defaultValue)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      return customProperty != null ? customProperty.Value : defaultValue;
    }

    public bool CaptionGrouping
    {
      // CaptionGrouping and CheckSum default to true, while the other boolean options default to
      // false through GetCustomPropertyAsBoolean's optional argument.
      get => this.GetCustomPropertyAsBoolean("dd:CaptionGrouping", true);
      set => this.SetCustomProperty("dd:CaptionGrouping", XmlConvert.ToString(value));
    }

    public bool CheckSum
    {
      get => this.GetCustomPropertyAsBoolean("dd:ComputeChecksum", true);
      set => this.SetCustomProperty("dd:ComputeChecksum", XmlConvert.ToString(value));
    }

    public bool Code49Grouping
    {
      get => this.GetCustomPropertyAsBoolean("dd:Code49Options.Grouping");
      set
      {
        // The grouping flag is stored before the group number is touched. That way the
        // Code49GroupNumber setter below reads the new false value, skips its range check and
        // writes 0.
        this.SetCustomProperty("dd:Code49Options.Grouping", XmlConvert.ToString(value));
        if (value)
          return;
        this.Code49GroupNumber = 0;
      }
    }

    /// <summary>
    /// Reads the stored text with Convert.ToBoolean. XmlConvert writes "true" or "false", and both
    /// parse back. Anything else, or a missing key, returns defaultValue.
    /// </summary>
    private bool GetCustomPropertyAsBoolean(string key, bool defaultValue = false)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      if (customProperty != null)
      {
        try
        {
          return Convert.ToBoolean(customProperty.Value.ToString());
        }
        catch (FormatException ex)
        {
        }
        catch (InvalidCastException ex)
        {
        }
      }
      return defaultValue;
    }

    public int RssExpandedStackedRowCount
    {
      get => this.GetCustomPropertyAsInteger("dd:RssExpandedStacked.RowCount", 2);
      set
      {
        // Accepts row counts from 1 to 11 inclusive; the default, 2, lies inside that range.
        if (value < 1 || value > 11)
          throw new ArgumentOutOfRangeException("", CommonResources.RssExpandedStackedOutOfRange);
        this.SetCustomProperty("dd:RssExpandedStacked.RowCount", XmlConvert.ToString(value));
      }
    }

    public int Ean128Fnc1Dpi
    {
      // This option is stored under the "dd:Resolution" key, not under an Ean128Fnc1Options key,
      // and defaults to 96.
      get => this.GetCustomPropertyAsInteger("dd:Resolution", 96);
      set => this.SetCustomProperty("dd:Resolution", XmlConvert.ToString(value));
    }

    public int Pdf417OptionsColumns
    {
      // -1 is both the default and a value the validator lets through, so an unset entry and an
      // explicit -1 read the same.
      get => this.GetCustomPropertyAsInteger("dd:Pdf417Options.Columns", -1);
      set
      {
        this.ValidatePdf417OptionsColumns(value);
        this.SetCustomProperty("dd:Pdf417Options.Columns", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Internal so other designer code can run the same check without writing. It accepts -1 or 1
    /// to 30; for example, 0 and 31 throw.
    /// </summary>
    internal void ValidatePdf417OptionsColumns(int value)
    {
      if (value == -1)
        return;
      if (value < 1 || value > 30)
        throw new ArgumentOutOfRangeException("", CommonResources.PDF417ColOutOfRange);
    }

    public int Pdf417OptionsRows
    {
      get => this.GetCustomPropertyAsInteger("dd:Pdf417Options.Rows", -1);
      set
      {
        this.ValidatePdf417OptionsRows(value);
        this.SetCustomProperty("dd:Pdf417Options.Rows", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Accepts -1 or 3 to 90 rows; for example, 2 throws and 90 passes.
    /// </summary>
    internal void ValidatePdf417OptionsRows(int value)
    {
      if (value == -1)
        return;
      if (value < 3 || value > 90)
        throw new ArgumentOutOfRangeException("", CommonResources.PDF417RowOutOfRange);
    }

    public int Ean128Fnc1ModuleSize
    {
      get => this.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.ModuleSize");
      set => this.SetCustomProperty("dd:Ean128Fnc1Options.ModuleSize", XmlConvert.ToString(value));
    }

    public int Ean128Fnc1BarAdjust
    {
      get => this.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.BarAdjust");
      set => this.SetCustomProperty("dd:Ean128Fnc1Options.BarAdjust", XmlConvert.ToString(value));
    }

    public int Code49GroupNumber
    {
      get => this.GetCustomPropertyAsInteger("dd:Code49Options.GroupNumber");
      set
      {
        // Validation uses the current Code49Grouping value. With grouping on, the number must be 0
        // to 8; with grouping off, any input is accepted and then replaced by 0.
        this.ValidateCode49GroupNumber(value, this.Code49Grouping);
        if (!this.Code49Grouping)
          value = 0;
        this.SetCustomProperty("dd:Code49Options.GroupNumber", XmlConvert.ToString(value));
      }
    }

    internal void ValidateCode49GroupNumber(int value, bool grouping)
    {
      if (!grouping)
        return;
      if (value < 0 || value > 8)
        throw new ArgumentOutOfRangeException("", CommonResources.Code49GroupNoOutOfRange);
    }

    /// <summary>
    /// Convert.ToByte throws OverflowException for text outside 0 to 255, and that exception is not
    /// among the ones caught here.
    /// </summary>
    private byte GetCustomPropertyAsByte(string key, byte defaultValue)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      if (customProperty != null)
      {
        try
        {
          return Convert.ToByte(customProperty.Value.ToString());
        }
        catch (FormatException ex)
        {
        }
        catch (InvalidCastException ex)
        {
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// Returns the parsed integer when the entry exists and reads as a whole number; otherwise it
    /// returns defaultValue.
    /// </summary>
    private int GetCustomPropertyAsInteger(string key, int defaultValue = 0, bool raiseCdfExceptionForUndefinedProperty = false)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      if (customProperty != null)
      {
        try
        {
          return Convert.ToInt32(customProperty.Value.ToString());
        }
        catch (FormatException ex)
        {
        }
        catch (InvalidCastException ex)
        {
        }
      }
      // With the flag set and no usable value, the default is written to the QR encoding key even
      // though this is a read. The only caller passing true is QRCodeEncodingCodePage, which reads
      // that same key, so its first read persists the default and raises a change notification.
      if (raiseCdfExceptionForUndefinedProperty)
        this.SetCustomProperty("dd:QRCodeOptions.Encoding", defaultValue.ToString());
      return defaultValue;
    }

    /// <summary>
    /// Enum names are matched case-insensitively. Empty text, which is also what a missing key
    /// yields, skips parsing, and an unknown name falls back to defaultValue.
    /// </summary>
    private T GetCustomPropertyAsEnum<T>(string key, T defaultValue)
    {
      string customPropertyAsString = this.GetCustomPropertyAsString(key);
      if (!string.IsNullOrEmpty(customPropertyAsString))
      {
        try
        {
          return (T) Enum.Parse(typeof (T), customPropertyAsString, true);
        }
        catch (ArgumentException ex)
        {
        }
      }
      return defaultValue;
    }

    public BarCodeCaptionPosition CaptionLocation
    {
      get => this.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:CaptionLocation", BarCodeCaptionPosition.None);
      // Enum setters store the member name from Enum.GetName, which is the text the matching
      // getter parses back.
      set => this.SetCustomProperty("dd:CaptionLocation", Enum.GetName(typeof (BarCodeCaptionPosition), (object) value));
    }

    // Symbology
    public BarCodeStyle Symbology
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:Symbology");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (BarCodeStyle) Enum.Parse(typeof (BarCodeStyle), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        // Ansi39 is returned when no symbology is stored or the stored name does not match a
        // BarCodeStyle member. DataMatrixEccMode depends on this getter.
        return BarCodeStyle.Ansi39;
      }
      set => this.SetCustomProperty("dd:Symbology", Enum.GetName(typeof (BarCodeStyle), (object) value));
    }

    public Pdf417Type Pdf417OptionsType
    {
      get
      {
        // Whether the key is missing, holds empty text or holds a name that is not a Pdf417Type
        // member, the result is Pdf417Type.Normal.
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:Pdf417Options.Type");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            Pdf417Type pdf417Type;
            try
            {
              pdf417Type = (Pdf417Type) Enum.Parse(typeof (Pdf417Type), customPropertyAsString, true);
            }
            catch (ArgumentException ex)
            {
              pdf417Type = Pdf417Type.Normal;
            }
            return pdf417Type;
          }
          catch (ArgumentException ex)
          {
          }
        }
        return Pdf417Type.Normal;
      }
      set => this.SetCustomProperty("dd:Pdf417Options.Type", Enum.GetName(typeof (Pdf417Type), (object) value));
    }

    public Rotation Rotation
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:Rotation");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (Rotation) Enum.Parse(typeof (Rotation), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        return Rotation.None;
      }
      set => this.SetCustomProperty("dd:Rotation", Enum.GetName(typeof (Rotation), (object) value));
    }

    public BarCodeCaptionPosition SupplementCaptionLocation
    {
      // This default is Above, while the main CaptionLocation defaults to None.
      get => this.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:SupplementOptions.SupplementCaptionLocation", BarCodeCaptionPosition.Above);
      set => this.SetCustomProperty("dd:SupplementOptions.SupplementCaptionLocation", Enum.GetName(typeof (BarCodeCaptionPosition), (object) value));
    }
    public ErrorCorrectionLevel Pdf417OptionsErrorCorrectionLevel
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:Pdf417Options.ErrorCorrectionLevel");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (ErrorCorrectionLevel) Enum.Parse(typeof (ErrorCorrectionLevel), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        // Level0 is returned when nothing usable is stored.
        return ErrorCorrectionLevel.Level0;
      }
      set => this.SetCustomProperty("dd:Pdf417Options.ErrorCorrectionLevel", Enum.GetName(typeof (ErrorCorrectionLevel), (object) value));
    }

    public DataElementStyle DataElementStyle
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:DataElementStyle");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (DataElementStyle) Enum.Parse(typeof (DataElementStyle), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        return DataElementStyle.Auto;
      }
      set => this.SetCustomProperty("dd:DataElementStyle", Enum.GetName(typeof (DataElementStyle), (object) value));
    }

    /// <summary>
    /// A missing key returns string.Empty, which the enum getters treat the same as an unparseable
    /// name.
    /// </summary>
    private string GetCustomPropertyAsString(string key)
    {
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      return customProperty != null ? customProperty.Value.ToString() : string.Empty;
    }

    public bool QRCodeConnection
    {
      get => this.GetCustomPropertyAsBoolean("dd:QRCodeOptions.Connection");
      set
      {
        // Turning connection on while the version is -1 first sets version 1, which QRCodeVersion
        // validates against the current model. It runs before the flag is stored, so the version
        // setter still sees the old connection state.
        if (value && this.QRCodeVersion == -1)
          this.QRCodeVersion = 1;
        this.SetCustomProperty("dd:QRCodeOptions.Connection", XmlConvert.ToString(value));
      }
    }

    public int QRCodeConnectionNumber
    {
      get => this.GetCustomPropertyAsInteger("dd:QRCodeOptions.ConnectionNumber");
      set
      {
        // With connection on, numbers 0 to 15 are kept and others throw. With connection off, the
        // range check is skipped and 0 is stored instead.
        this.ValidateQRCodeConnectionNumber(value, this.QRCodeConnection);
        if (!this.QRCodeConnection)
          value = 0;
        this.SetCustomProperty("dd:QRCodeOptions.ConnectionNumber", XmlConvert.ToString(value));
      }
    }

    internal void ValidateQRCodeConnectionNumber(int value, bool connection)
    {
      if (!connection)
        return;
      if (value < 0 || value > 15)
        throw new ArgumentOutOfRangeException("", CommonResources.QRCodeConnectionNoOutOfRange);
    }

    public int QRCodeVersion
    {
      // The default is -1, and both ValidateQRCodeVersion and the connection logic treat -1 as a
      // special case.
      get => this.GetCustomPropertyAsInteger("dd:QRCodeOptions.Version", -1);
      set
      {
        this.ValidateQRCodeVersion(value, this.QRCodeModel);
        // While connection is on, assigning -1 is ignored and the stored version stays, which
        // keeps the version QRCodeConnection put in place.
        if (value == -1 && this.QRCodeConnection)
          return;
        this.SetCustomProperty("dd:QRCodeOptions.Version", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// -1 passes for any model. Model1 allows 1 to 14 and Model2 allows 1 to 40. For example, 20
    /// throws under Model1 but is kept under Model2. Models other than these two get no range
    /// check.
    /// </summary>
    internal void ValidateQRCodeVersion(int value, Model model)
    {
      if (value == -1)
        return;
      if (model == Model.Model1 && (value < 1 || value > 14))
        throw new ArgumentOutOfRangeException("", CommonResources.QRCodeModel1VersionOutOfRange);
      if (model == Model.Model2 && (value < 1 || value > 40))
        throw new ArgumentOutOfRangeException("", CommonResources.QRCodeModel2VersionOutOfRange);
    }

    [TypeConverter(typeof (EncodingTypeConverter))]
    public int QRCodeEncodingCodePage
    {
      // Passes true for the third argument, so reading with no usable stored value writes the
      // default code page back under this key.
      get => this.GetCustomPropertyAsInteger("dd:QRCodeOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault.CodePage, true);
      set
      {
        // Code pages below 37 or above 65001 are replaced with the default, not rejected. For
        // example, 20 becomes the default's CodePage and 932 is kept. Unlike the enum setters,
        // this one stores value.ToString() in the current culture.
        value = value >= 37 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        value = value <= 65001 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        this.SetCustomProperty("dd:QRCodeOptions.Encoding", value.ToString());
      }
    }

    public GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel QRCodeErrorLevel
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:QRCodeOptions.ErrorLevel");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel) Enum.Parse(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        // When the stored name is missing or unknown, the result is level L.
        return GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel.L;
      }
      set => this.SetCustomProperty("dd:QRCodeOptions.ErrorLevel", Enum.GetName(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel), (object) value));
    }

    public Mask QRCodeMask
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:QRCodeOptions.Mask");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (Mask) Enum.Parse(typeof (Mask), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        return Mask.Auto;
      }
      set => this.SetCustomProperty("dd:QRCodeOptions.Mask", Enum.GetName(typeof (Mask), (object) value));
    }

    public Model QRCodeModel
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:QRCodeOptions.Model");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (Model) Enum.Parse(typeof (Model), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        // Model2 is returned when nothing usable is stored, so the version range check uses 1 to
        // 40 by default.
        return Model.Model2;
      }
      set
      {
        // The model is stored first, so that when the version is then set to 14 it is validated
        // against Model1. For example, switching from Model2 with version 30 to Model1 leaves
        // version 14. Versions of 14 or less, including -1, are left unchanged.
        this.SetCustomProperty("dd:QRCodeOptions.Model", Enum.GetName(typeof (Model), (object) value));
        if (this.QRCodeVersion <= 14 || value != Model.Model1)
          return;
        this.QRCodeVersion = 14;
      }
    }

    [TypeConverter(typeof (MicroQRCodeErrorLevelEnumConverter))]
    public MicroQRErrorLevel MicroQRCodeErrorLevel
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:MicroQRCodeOptions.ErrorLevel");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (MicroQRErrorLevel) Enum.Parse(typeof (MicroQRErrorLevel), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        // Micro QR options use their own keys and enums, separate from the QR code options above;
        // the error level defaults to L.
        return MicroQRErrorLevel.L;
      }
      set => this.SetCustomProperty("dd:MicroQRCodeOptions.ErrorLevel", Enum.GetName(typeof (MicroQRErrorLevel), (object) value));
    }

    public MicroQRMask MicroQRCodeMask
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:MicroQRCodeOptions.Mask");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (MicroQRMask) Enum.Parse(typeof (MicroQRMask), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        return MicroQRMask.Auto;
      }
      set => this.SetCustomProperty("dd:MicroQRCodeOptions.Mask", Enum.GetName(typeof (MicroQRMask), (object) value));
    }

    public MicroQRVersion MicroQRCodeVersion
    {
      get
      {
        string customPropertyAsString = this.GetCustomPropertyAsString("dd:MicroQRCodeOptions.Version");
        if (!string.IsNullOrEmpty(customPropertyAsString))
        {
          try
          {
            return (MicroQRVersion) Enum.Parse(typeof (MicroQRVersion), customPropertyAsString, true);
          }
          catch (ArgumentException ex)
          {
          }
        }
        return MicroQRVersion.Auto;
      }
      set => this.SetCustomProperty("dd:MicroQRCodeOptions.Version", Enum.GetName(typeof (MicroQRVersion), (object) value));
    }

    [TypeConverter(typeof (EncodingTypeConverter))]
    public int MicroQRCodeEncodingCodePage
    {
      // Unlike QRCodeEncodingCodePage, this read never writes the default back.
      get => this.GetCustomPropertyAsInteger("dd:MicroQRCodeOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault.CodePage);
      set
      {
        value = value >= 37 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        value = value <= 65001 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        this.SetCustomProperty("dd:MicroQRCodeOptions.Encoding", value.ToString());
      }
    }

    /// <summary>
    /// Removes any existing entry before adding, so each key appears at most once in
    /// CustomProperties. An empty expression is not re-added, which leaves the key absent so
    /// getters return their defaults. The previous value, or null if there was none, and the new
    /// value are passed to OnComponentChanged with no member descriptor.
    /// </summary>
    private void SetCustomProperty(string key, ExpressionInfo value)
    {
      object oldValue = (object) null;
      CustomPropertyDefinition customProperty = this._customReportItem.CustomProperties[key];
      if (customProperty != null)
      {
        oldValue = customProperty.Value;
        this._customReportItem.CustomProperties.Remove(customProperty);
      }
      if (!BarcodeComponent.IsEmptyExpression(value))
        this._customReportItem.CustomProperties.Add((CustomPropertyDefinition) new CustomPropertyDefinition(key, value));
      this._changeService.OnComponentChanged((object) this._customReportItem, (MemberDescriptor) null, oldValue, (object) value);
    }

    /// <summary>
    /// Null or empty text becomes a null expression, so assigning such text removes the key instead
    /// of storing an empty entry.
    /// </summary>
    private void SetCustomProperty(string key, string value)
    {
      ExpressionInfo value1 = (ExpressionInfo) null;
      if (!string.IsNullOrEmpty(value))
        value1 = ExpressionInfo.FromString(value);
      this.SetCustomProperty(key, value1);
    }

    /// <summary>
    /// Treats three cases as empty: null, an expression made from empty text, and one made from
    /// text that is only a pair of double quotes. Any of these leads SetCustomProperty to remove
    /// the key.
    /// </summary>
    private static bool IsEmptyExpression(ExpressionInfo exprInfo)
    {
      return exprInfo == (ExpressionInfo) null || exprInfo == ExpressionInfo.FromString("") || exprInfo == ExpressionInfo.FromString("\"\"");
    }
    public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize
    {
      get => this.GetCustomPropertyAsEnum<DataMatrixEcc000_140SymbolSize>("dd:DataMatrixOptions.Ecc000_140SymbolSize", DataMatrixEcc000_140SymbolSize.Auto);
      set => this.SetCustomProperty("dd:DataMatrixOptions.Ecc000_140SymbolSize", Enum.GetName(typeof (DataMatrixEcc000_140SymbolSize), (object) value));
    }

    public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode
    {
      get => this.GetCustomPropertyAsEnum<DataMatrixEcc200EncodingMode>("dd:DataMatrixOptions.Ecc200EncodingMode", DataMatrixEcc200EncodingMode.Auto);
      set => this.SetCustomProperty("dd:DataMatrixOptions.Ecc200EncodingMode", Enum.GetName(typeof (DataMatrixEcc200EncodingMode), (object) value));
    }

    public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize
    {
      // SquareAuto is the default symbol size when nothing usable is stored.
      get => this.GetCustomPropertyAsEnum<DataMatrixEcc200SymbolSize>("dd:DataMatrixOptions.Ecc200SymbolSize", DataMatrixEcc200SymbolSize.SquareAuto);
      set => this.SetCustomProperty("dd:DataMatrixOptions.Ecc200SymbolSize", Enum.GetName(typeof (DataMatrixEcc200SymbolSize), (object) value));
    }

    public DataMatrixEccMode DataMatrixEccMode
    {
      get => this.GetCustomPropertyAsEnum<DataMatrixEccMode>("dd:DataMatrixOptions.EccMode", DataMatrixEccMode.ECC200);
      set
      {
        // While the symbology is GS1DataMatrix, any mode other than ECC200 is silently ignored and
        // nothing is written. The check reads the current Symbology, so setting the symbology
        // first changes whether this assignment takes effect.
        if (this.Symbology == BarCodeStyle.GS1DataMatrix && value != DataMatrixEccMode.ECC200)
          return;
        this.SetCustomProperty("dd:DataMatrixOptions.EccMode", Enum.GetName(typeof (DataMatrixEccMode), (object) value));
      }
    }

    public byte DataMatrixFileIdentifier
    {
      get => this.GetCustomPropertyAsByte("dd:DataMatrixOptions.FileIdentifier", (byte) 0);
      set
      {
        this.ValidateDataMatrixFileIdentifier(value);
        this.SetCustomProperty("dd:DataMatrixOptions.FileIdentifier", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Rejects only 255; every other byte value is accepted.
    /// </summary>
    internal void ValidateDataMatrixFileIdentifier(byte value)
    {
      if (value == byte.MaxValue)
        throw new ArgumentOutOfRangeException("", CommonResources.DataMatrixFileIdentifierOutOfRange);
    }

    public int DataMatrixStructureNumber
    {
      get => this.GetCustomPropertyAsInteger("dd:DataMatrixOptions.StructureNumber");
      set
      {
        this.ValidateDataMatrixStructureNumber(value);
        this.SetCustomProperty("dd:DataMatrixOptions.StructureNumber", XmlConvert.ToString(value));
      }
    }

    internal void ValidateDataMatrixStructureNumber(int value)
    {
      // Structure numbers from 0 to 15 are allowed, and the default of 0 is among them.
      if (value < 0 || value > 15)
        throw new ArgumentOutOfRangeException("", CommonResources.DataMatrixStructureNumberOutOfRange);
    }

    public bool DataMatrixStructuredAppend
    {
      get => this.GetCustomPropertyAsBoolean("dd:DataMatrixOptions.StructuredAppend");
      set => this.SetCustomProperty("dd:DataMatrixOptions.StructuredAppend", XmlConvert.ToString(value));
    }

    [TypeConverter(typeof (EncodingTypeConverter))]
    public int DataMatrixEncodingCodePage
    {
      // The code page is limited to the same range as the QR and Aztec encodings, so out-of-range
      // input falls back to the default.
      get => this.GetCustomPropertyAsInteger("dd:DataMatrixOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault.CodePage);
      set
      {
        value = value >= 37 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        value = value <= 65001 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        this.SetCustomProperty("dd:DataMatrixOptions.Encoding", value.ToString());
      }
    }
    public SymbolCompactionMode MicroPDF417CompactionMode
    {
      get => this.GetCustomPropertyAsEnum<SymbolCompactionMode>("dd:MicroPDF417Options.CompactionMode", SymbolCompactionMode.Auto);
      set => this.SetCustomProperty("dd:MicroPDF417Options.CompactionMode", Enum.GetName(typeof (SymbolCompactionMode), (object) value));
    }

    public SymbolVersion MicroPDF417Version
    {
      // ColumnPriorAuto is the version used when the key is absent or holds an unknown name.
      get => this.GetCustomPropertyAsEnum<SymbolVersion>("dd:MicroPDF417Options.Version", SymbolVersion.ColumnPriorAuto);
      set => this.SetCustomProperty("dd:MicroPDF417Options.Version", Enum.GetName(typeof (SymbolVersion), (object) value));
    }

    public int MicroPDF417SegmentIndex
    {
      get => this.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentIndex");
      set
      {
        this.ValidateMicroPDF417SegmentIndex(value);
        this.SetCustomProperty("dd:MicroPDF417Options.SegmentIndex", XmlConvert.ToString(value));
      }
    }

    public int MicroPDF417SegmentCount
    {
      get => this.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentCount");
      set
      {
        this.ValidateMicroPDF417SegmentCount(value);
        this.SetCustomProperty("dd:MicroPDF417Options.SegmentCount", XmlConvert.ToString(value));
      }
    }

    public int MicroPDF417FileID
    {
      get => this.GetCustomPropertyAsInteger("dd:MicroPDF417Options.FileID");
      set
      {
        this.ValidateMicroPDF417MicroPDF417FileID(value);
        this.SetCustomProperty("dd:MicroPDF417Options.FileID", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Allows file IDs from 0 to 899, so 900 throws.
    /// </summary>
    private void ValidateMicroPDF417MicroPDF417FileID(int value)
    {
      if (value < 0 || value > 899)
        throw new ArgumentOutOfRangeException("", CommonResources.MicroPDF417FileIDOutOfRange);
    }

    /// <summary>
    /// Segment indexes may run from 0 to 99998, one below the largest segment count allowed in
    /// ValidateMicroPDF417SegmentCount.
    /// </summary>
    private void ValidateMicroPDF417SegmentIndex(int value)
    {
      if (value < 0 || value > 99998)
        throw new ArgumentOutOfRangeException("", CommonResources.MicroPDF417SegmentIndexOutOfRange);
    }

    /// <summary>
    /// Segment counts may run from 0 to 99999. Count and index are checked separately, with no
    /// check that one fits the other.
    /// </summary>
    private void ValidateMicroPDF417SegmentCount(int value)
    {
      if (value < 0 || value > 99999)
        throw new ArgumentOutOfRangeException("", CommonResources.MicroPDF417SegmentCountOutOfRange);
    }

    public CompositeType GS1CompositeType
    {
      // The composite type defaults to None; GS1CompositeValue below is stored under its own key
      // whatever this type is.
      get => this.GetCustomPropertyAsEnum<CompositeType>("dd:GS1CompositeOptions.Type", CompositeType.None);
      set => this.SetCustomProperty("dd:GS1CompositeOptions.Type", Enum.GetName(typeof (CompositeType), (object) value));
    }

    public ExpressionInfo GS1CompositeValue
    {
      get => this.GetCustomPropertyAsExpressionInfo("dd:GS1CompositeOptions.Value", (ExpressionInfo) null);
      set => this.SetCustomProperty("dd:GS1CompositeOptions.Value", value);
    }

    public MaxiCodeMode MaxiCodeMode
    {
      // Mode4 is returned when no usable mode name is stored.
      get => this.GetCustomPropertyAsEnum<MaxiCodeMode>("dd:MaxiCodeOptions.Mode", MaxiCodeMode.Mode4);
      set => this.SetCustomProperty("dd:MaxiCodeOptions.Mode", Enum.GetName(typeof (MaxiCodeMode), (object) value));
    }

    public int AztecErrorCorrection
    {
      // The default of 33 lies inside the 5 to 95 range that ValidateAztecErrorCorrection
      // enforces.
      get => this.GetCustomPropertyAsInteger("dd:AztecOptions.ErrorCorrection", 33);
      set
      {
        this.ValidateAztecErrorCorrection(value);
        this.SetCustomProperty("dd:AztecOptions.ErrorCorrection", XmlConvert.ToString(value));
      }
    }

    internal void ValidateAztecErrorCorrection(int value)
    {
      if (value < 5 || value > 95)
        throw new ArgumentOutOfRangeException("", CommonResources.AztecErrorCorrectionOutOfRange);
    }

    public int AztecLayers
    {
      get => this.GetCustomPropertyAsInteger("dd:AztecOptions.Layers");
      set
      {
        this.ValidateAztecLayers(value);
        this.SetCustomProperty("dd:AztecOptions.Layers", XmlConvert.ToString(value));
      }
    }

    /// <summary>
    /// Layer values from -4 through 32 are accepted. Negative values pass, and the default, 0, is
    /// in range.
    /// </summary>
    internal void ValidateAztecLayers(int value)
    {
      if (value < -4 || value > 32)
        throw new ArgumentOutOfRangeException("", CommonResources.AztecLayersOutOfRange);
    }

    [TypeConverter(typeof (EncodingTypeConverter))]
    public int AztecEncodingCodePage
    {
      get => this.GetCustomPropertyAsInteger("dd:AztecOptions.Encoding", BarcodeConstants.BarCodeEncodingDefault.CodePage);
      set
      {
        // Uses the same code page fallback as the other encoding setters. For example, 70000 is
        // above 65001 and becomes the default's CodePage.
        value = value >= 37 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        value = value <= 65001 ? value : BarcodeConstants.BarCodeEncodingDefault.CodePage;
        this.SetCustomProperty("dd:AztecOptions.Encoding", value.ToString());
      }
    }
  }

  
}
