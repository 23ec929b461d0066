/*
 * Lets a property grid edit RSS Expanded Stacked options. RowCount is shown first and is the only
 * value copied into a rebuilt object, and text is parsed by the string constructor.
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
  internal class RssExpandedStackedConverter : TypeConverterBase
  {
    /// <inheritdoc/>
    protected override object ConvertFromStringImpl(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Text goes to the DesignRssExpandedStacked string constructor for parsing.
      return new DesignRssExpandedStacked(value.ToString());
    }
    /// <inheritdoc/>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // RowCount is moved to the front; other properties follow by name.
      return TypeDescriptor.GetProperties(value).Sort(new String[] { "RowCount" });
    }
    /// <inheritdoc/>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    /// <inheritdoc/>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
      // Only RowCount survives an edit; other settings come from the parameterless constructor.
      return new DesignRssExpandedStacked
      {
        RowCount = (int)propertyValues["RowCount"],
      };
    }
  }
}
