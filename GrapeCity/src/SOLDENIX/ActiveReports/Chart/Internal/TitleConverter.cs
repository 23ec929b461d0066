/*
 * Controls how a chart title shows in the property grid and is written by designer code
 * serialization. CanConvertTo and ConvertTo add InstanceDescriptor as a target, built from the
 * parameterless Title constructor, and GetProperties trims the property list for titles owned by a
 * Legend; every other request goes to the base converter.
 */
using GrapeCity.ActiveReports.Chart;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class TitleConverter : GrapeCity.ActiveReports.Chart.TxExpandableObjectConverter
  {
    /// <summary>
    /// Adds InstanceDescriptor as a target so designer code serialization can recreate a title.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
    {
      return destinationType == typeof (InstanceDescriptor) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(
      ITypeDescriptorContext context,
      CultureInfo culture,
      object value,
      System.Type destinationType)
    {
      // The descriptor ignores value and passes no arguments; isComplete set to false tells the
      // serializer the constructor alone does not rebuild the title, so its properties are still
      // written afterwards.
      if (destinationType == typeof (InstanceDescriptor))
        return (object) new InstanceDescriptor((MemberInfo) typeof (Title).GetConstructor(new System.Type[0]), (ICollection) null, false);
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override PropertyDescriptorCollection GetProperties(
      ITypeDescriptorContext context,
      object value,
      Attribute[] attributes)
    {
      PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
      // A value that is not an IGraphItem has no parent to check, so it gets the base list
      // unchanged.
      if (!(value is IGraphItem))
        return properties;
      // Only titles owned by a Legend lose the three excluded properties; other titles keep the
      // full set.
      if (!((value as IGraphItem).Parent is Legend))
        return properties;
      return ChartUtilities.ExcludePropertyDescriptors(properties, new string[3]
      {
        ResourceStringTable.GetResourceString(17565),
        ResourceStringTable.GetResourceString(17576),
        ResourceStringTable.GetResourceString(17568)
      });
    }
  }
}
