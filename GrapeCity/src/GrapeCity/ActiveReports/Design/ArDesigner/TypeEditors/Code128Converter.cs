/*
 * Lets a property grid edit Code128 options. Text is parsed by DesignCode128's string constructor,
 * and Dpi, BarAdjust and ModuleSize are listed first and copied into a fresh object when a
 * sub-property changes.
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
  internal sealed class Code128Converter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // The text is whatever the value's ToString produced, so this constructor must accept that
      // same format for the grid to round-trip.
      return new DesignCode128(value.ToString());
    }

    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Dpi, BarAdjust, ModuleSize lead in that order; anything else follows by name.
      return TypeDescriptor.GetProperties(value).Sort(new string[] { "Dpi", "BarAdjust", "ModuleSize" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // The three values are read with int unboxing; settings not assigned here keep what the
      // parameterless constructor gives them.
      return new DesignCode128
      {
        Dpi = (int)propertyValues["Dpi"],
        BarAdjust = (int)propertyValues["BarAdjust"],
        ModuleSize = (int)propertyValues["ModuleSize"],
      };
    }
  }
}
