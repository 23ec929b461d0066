/*
 * Gives labels a Padding default of PaddingEx.Empty whenever a default is requested for that
 * property. Every other property falls through to the inherited default lookup.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal sealed class LabelCodeDomConverter : ARControlDomConverter
  {
    public static readonly LabelCodeDomConverter Instance = new LabelCodeDomConverter();

    protected override bool GetDefaultValue(PropertyDescriptor property, out object result)
    {
      if (property.Name == "Padding")
      {
        result = PaddingEx.Empty;
        return true;
      }

      return base.GetDefaultValue(property, out result);
    }
  }
}
