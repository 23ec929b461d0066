/*
 * Decides which layout properties of a cross-section box reach generated code. Height and Width
 * are always hidden, and Left, Top, Right and Bottom appear only when they are nonzero. A null
 * DataField is reported as that property's default value.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class CrossSectionBoxCodeDomConverter : ARControlDomConverter
  {
    public static readonly CrossSectionBoxCodeDomConverter Instance = new CrossSectionBoxCodeDomConverter();

    protected override bool GetDefaultValue(PropertyDescriptor property, out object result)
    {
      if (property.Name == "DataField")
      {
        result = null;
        return true;
      }

      return base.GetDefaultValue(property, out result);
    }

    protected override DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor property)
    {
      switch (property.Name)
      {
        case "Height":
        case "Width":
          return DesignerSerializationVisibility.Hidden;
        case "Left":
        case "Bottom":
        case "Top":
        case "Right":
        {
          // Reads the named property by reflection on the runtime type and converts it to float.
          // For example, Top = 0 is hidden, while Top = 0.25 is written.
          var value = (float) System.Convert.ChangeType(obj.GetType().GetProperty(property.Name)?.GetValue(obj), typeof(float));
          return value != 0f
            ? DesignerSerializationVisibility.Visible
            : DesignerSerializationVisibility.Hidden;
        }
      }

      return base.GetPropertySerializationVisibility(obj, property);
    }
  }
}
