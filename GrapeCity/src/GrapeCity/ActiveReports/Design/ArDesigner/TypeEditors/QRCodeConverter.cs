/*
 * Lets a property grid edit QR code options. The seven sub-properties are listed in a fixed order
 * inside a read-only collection. When one changes, all seven are copied into a new DesignQRCode.
 * Text is parsed by the string constructor.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.BarCodes;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

  /// <summary>
  /// Provides convertion, getting properties and creating instance interfaces for barcode.
  /// </summary>
  internal class QRCodeConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Starts from every property TypeDescriptor exposes for the value; the attributes filter is
      // not applied.
      var ps = TypeDescriptor.GetProperties(value);
      // Sort puts Model, ErrorLevel and Version before the mask, connection and code page; other
      // properties trail alphabetically.
      ps = ps.Sort(new string[] { "Model", "ErrorLevel", "Version", "Mask", "Connection", "ConnectionNumber", "EncodingCodePage" });
      // Copies the sorted descriptors into a list so they can be turned into an array for a new
      // collection.
      var pss = new List<PropertyDescriptor>(ps.Count);
      foreach (PropertyDescriptor p in ps)
      {
        pss.Add(p);
      }
      // Passing true makes the collection read-only, so callers cannot add or remove descriptors,
      // and the sorted order is kept.
      return new PropertyDescriptorCollection(pss.ToArray(), true);
    }

    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Parses the text form that the value's ToString produced.
      return new DesignQRCode(value.ToString());
    }

    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // All seven values come from the dictionary by property name; each must be boxed as the
      // exact type used in its cast.
      return new DesignQRCode
      {
        Model = (QRCodeModel)propertyValues["Model"],
        ErrorLevel = (QRCodeErrorLevel)propertyValues["ErrorLevel"],
        Version = (int)propertyValues["Version"],
        Mask = (QRCodeMask)propertyValues["Mask"],
        Connection = (bool)propertyValues["Connection"],
        ConnectionNumber = (int)propertyValues["ConnectionNumber"],
        EncodingCodePage = (int)propertyValues["EncodingCodePage"],
      };
    }
  }
}
