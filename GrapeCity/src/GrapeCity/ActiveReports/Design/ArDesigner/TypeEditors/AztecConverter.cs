/*
 * Lets a property grid edit Aztec barcode options. Text becomes a DesignAztec through its string
 * constructor, the expanded sub-properties are listed in a fixed order, and edited sub-property
 * values are rebuilt into a new DesignAztec.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  internal class AztecConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      return new DesignAztec(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Sort puts ErrorCorrection, Layers and EncodingCodePage first in that order; any remaining
      // properties follow alphabetically.
      return TypeDescriptor.GetProperties(value).Sort(new string[] { "ErrorCorrection", "Layers", "EncodingCodePage" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override Object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Each value is unboxed directly to int, so a missing key or a boxed value of another type
      // throws instead of falling back to a default.
      return new DesignAztec(
        (int)propertyValues["ErrorCorrection"],
        (int)propertyValues["Layers"],
        (int)propertyValues["EncodingCodePage"]);
    }
  }
}
