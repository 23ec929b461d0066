/*
 * Decides which layout properties of a cross-section line reach generated code. Height, Width and
 * Right are always hidden, and Left, Top and Bottom appear only when they are nonzero. A null
 * DataField is reported as that property's default value.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class CrossSectionLineCodeDomConverter : ARControlDomConverter
  {
    public static readonly CrossSectionLineCodeDomConverter Instance = new CrossSectionLineCodeDomConverter();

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
        case "Right":
          return DesignerSerializationVisibility.Hidden;
        case "Left":
        case "Bottom":
        case "Top":
        {
          // Reads the named property by reflection and converts it to float, so Left = 0 is hidden
          // and Left = 1 is written; Right is handled above and never reaches this check.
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
