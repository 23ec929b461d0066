/*
 * Lets a property grid edit Data Matrix options. The grid lists the eight sub-properties in a
 * fixed order. When one of them changes, all eight are passed positionally to a new
 * DesignDataMatrix. Text is handed to the string constructor.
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
  internal class DataMatrixConverter : TypeConverterBase
  {
   /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Text goes straight to the string constructor; parsing rules live in DesignDataMatrix.
      return new DesignDataMatrix(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // The error-correction mode leads, followed by symbol sizes, encoding, the structured-append
      // group and the code page, matching the order used by CreateInstance.
      return TypeDescriptor.GetProperties(value).Sort(
          new string[]
          {
            "EccMode",
            "Ecc200SymbolSize",
            "Ecc200EncodingMode",
            "Ecc000_140SymbolSize",
            "StructuredAppend",
            "StructureNumber",
            "FileIdentifier",
            "EncodingCodePage"
          });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Arguments are positional, so this order must match the DesignDataMatrix constructor.
      // FileIdentifier must be boxed as a byte, because unboxing a boxed int to byte throws
      // InvalidCastException.
      return new DesignDataMatrix(
          (DataMatrixEccMode)propertyValues["EccMode"],
          (DataMatrixEcc200SymbolSize)propertyValues["Ecc200SymbolSize"],
          (DataMatrixEcc200EncodingMode)propertyValues["Ecc200EncodingMode"],
          (DataMatrixEcc000_140SymbolSize)propertyValues["Ecc000_140SymbolSize"],
          (bool)propertyValues["StructuredAppend"],
          (int)propertyValues["StructureNumber"],
          (byte)propertyValues["FileIdentifier"],
          (int)propertyValues["EncodingCodePage"]);
    }
  }
}
