/*
 * Lets a property grid edit MicroPDF417 options. Sub-properties are shown in TypeDescriptor's
 * order without re-sorting. An edit rebuilds a DesignMicroPDF417 from five named values, and text
 * is parsed into a MicroPDF417Options.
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
  internal class MicroPDF417OptionsConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Text is passed to the MicroPDF417Options string constructor, which does the parsing.
      return new MicroPDF417Options(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // No Sort call here, so the sub-properties appear in the order TypeDescriptor returns them.
      return TypeDescriptor.GetProperties(value);
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Enum values are unboxed to their own enum types and the rest to int; a key missing from
      // the dictionary gives null, and unboxing it throws.
      return new DesignMicroPDF417()
      {
        CompactionMode = (MicroPDF417SymbolCompactionMode)propertyValues["CompactionMode"],
        FileID = (int)propertyValues["FileID"],
        SegmentCount = (int)propertyValues["SegmentCount"],
        SegmentIndex = (int)propertyValues["SegmentIndex"],
        Version = (MicroPDF417SymbolVersion)propertyValues["Version"],
      };
    }
  }
}
