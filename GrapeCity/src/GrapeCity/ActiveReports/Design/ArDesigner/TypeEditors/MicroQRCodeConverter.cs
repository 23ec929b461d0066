/*
 * Lets a property grid edit Micro QR options and adjusts the error level to fit the chosen version
 * before rebuilding the object. Sub-properties come from ExpandableObjectConverter without
 * re-sorting, and text is parsed by the string constructor.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.BarCodes;
using System.Collections;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  class MicroQRCodeConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Parses the text form that the value's ToString produced.
      return new DesignMicroQRCode(value.ToString());
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // The edited level is the starting point; the checks below may replace it based on Version.
      MicroQRCodeErrorLevel errorLevel = (MicroQRCodeErrorLevel)propertyValues["ErrorLevel"];
      // Version and level are compared by their enum names, so renaming those members would
      // silently skip these rules. For example, M1 with level M becomes None.
      if (propertyValues["Version"].ToString() == "M1")
      {
        errorLevel = MicroQRCodeErrorLevel.None;
      }
      // For M2 or M3, a requested Q is lowered to L; for example, M3 with Q yields L.
      if (propertyValues["Version"].ToString() == "M2" || propertyValues["Version"].ToString() == "M3")
      {
        if (propertyValues["ErrorLevel"].ToString() == "Q")
        {
          errorLevel = MicroQRCodeErrorLevel.L;
        }
      }
      // Any version other than M1 cannot keep None; for example, M4 with None yields L.
      if (propertyValues["Version"].ToString() != "M1" && propertyValues["ErrorLevel"].ToString() == "None")
      {
        errorLevel = MicroQRCodeErrorLevel.L;
      }
      // The adjusted level replaces the edited one, while the other three values are passed
      // unchanged in constructor order.
      return new DesignMicroQRCode(
         (int)propertyValues["EncodingCodePage"],
         errorLevel,
         (MicroQRCodeMask)propertyValues["Mask"],
         (MicroQRVersion)propertyValues["Version"]);
    }
  }
}
