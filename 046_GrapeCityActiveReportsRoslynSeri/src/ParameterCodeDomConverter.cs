/*
 * Forces the Key, QueryCreated and Tag properties of a parameter into serialization by always
 * reporting them as Visible. Every other property falls through to the base visibility rule.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class ParameterCodeDomConverter : CodeDomConverter
  {
    public static readonly ParameterCodeDomConverter Instance = new ParameterCodeDomConverter();

    protected override DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor property)
    {
      switch (property.Name)
      {
        case "Key":
        case "QueryCreated":
        case "Tag":
          return DesignerSerializationVisibility.Visible;
      }

      return base.GetPropertySerializationVisibility(obj, property);
    }
  }
}
