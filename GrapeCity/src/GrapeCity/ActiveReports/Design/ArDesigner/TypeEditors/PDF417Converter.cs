/*
 * Lets a property grid edit PDF417 options. Column, Row, ErrorLevel and Type are listed first, an
 * edit rebuilds a DesignPDF417 from those four values, and text is parsed by its string
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  internal class PDF417Converter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Parses the text that the value's ToString produced back into an object.
      return new DesignPDF417(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Column and Row come first, then ErrorLevel and Type; other properties follow
      // alphabetically.
      return TypeDescriptor.GetProperties(value).Sort(new string[] { "Column", "Row", "ErrorLevel", "Type" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // ErrorLevel, Column and Row are unboxed as int and Type as PDF417Type; a mismatched boxed
      // type throws InvalidCastException.
      return new DesignPDF417
      {
        ErrorLevel = (int) propertyValues["ErrorLevel"],
        Column = (int) propertyValues["Column"],
        Row = (int) propertyValues["Row"],
        Type = (PDF417Type) propertyValues["Type"],
      };
    }
  }
}
