/*
 * Maps configured report types onto designer report types. Rdl is folded into RdlMultiSection and
 * duplicates are dropped, while the first-seen order is kept.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DesignerReportTypeConverter
    {
      internal static IList<DesignerReportType> Convert(IEnumerable<ReportTypes> reportTypes)
      {
          var retVal = new List<DesignerReportType>();
          // A null input gives an empty list instead of throwing.
          if (reportTypes == null)
              return retVal;

          foreach (var reportType in reportTypes)
          {
              var current = GetDesignerReportType(reportType);
              // Rdl and RdlMultiSection both end up as RdlMultiSection, so a configuration listing
              // [Rdl, Page, RdlMultiSection] yields [RdlMultiSection, Page].
              current = current == DesignerReportType.Rdl ? DesignerReportType.RdlMultiSection : current;
              if (!retVal.Contains(current))
              {
                  retVal.Add(current);
              }
          }
          return retVal;
      }

      internal static DesignerReportType GetDesignerReportType(ReportTypes type)
      {
          switch(type)
          {
              case ReportTypes.Section: return DesignerReportType.Section;
              case ReportTypes.Page: return DesignerReportType.Page;
              case ReportTypes.RdlDashboard: return DesignerReportType.RdlDashboard;
              case ReportTypes.Rdl: return DesignerReportType.Rdl;
              // Any value without its own case, including RdlMultiSection itself, maps to
              // RdlMultiSection.
              default: return DesignerReportType.RdlMultiSection;
          }
      }
    }
}
