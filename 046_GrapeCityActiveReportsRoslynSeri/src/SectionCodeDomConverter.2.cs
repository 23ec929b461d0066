/*
 * Supplies component names for report sections: a Section owner yields its Name, and any other
 * owner yields null.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class SectionCodeDomConverter : CodeDomConverter
  {
    public static readonly SectionCodeDomConverter Instance = new SectionCodeDomConverter();

    public override string EncodeComponentName(object owner)
    {
      return !(owner is Section sec) ? null : sec.Name;
    }
  }
}
