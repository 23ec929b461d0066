/*
 * Lets a property grid edit MaxiCode options. Mode is shown first among the sub-properties, a
 * change rebuilds the object from Mode alone, and text is parsed by DesignMaxiCode's string
 * constructor.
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
  internal class MaxiCodeConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Accepts the text form produced by the value's ToString.
      return new DesignMaxiCode(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Unlike most sibling converters, this asks the base converter for the properties, so the
      // attribute filter passed in is applied before Mode is moved to the front.
      return base.GetProperties(context, value, attributes).Sort(new string[] { "Mode" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Only Mode is carried over; every other setting of the rebuilt object comes from this
      // constructor.
      return new DesignMaxiCode((MaxiCodeMode)propertyValues["Mode"]);
    }
  }
}
