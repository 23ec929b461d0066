/*
 * Converts a table of contents between the JSON design model and the page report model, with one
 * Convert overload for each direction. Both directions copy shared report-item properties through
 * ReportModelConverter.ConvertReportItem and map page breaks through its ConvertPageBreak
 * overloads. The JSON per-level display flags become a style label expression in the page model.
 * Going back, the flags are recovered by searching that expression for its pieces.
 */
using DT = GrapeCity.ActiveReports.PageReportModel;
using DJ = GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Tools;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  internal static class TableOfContentsConverter
  {
    public static DT.TableOfContents Convert(DJ.TableOfContents toc)
    {
      DT.TableOfContents result = new DT.TableOfContents();
      ReportModelConverter.ConvertReportItem(result, toc);
      // When Levels is null the array stays empty, so the loop never indexes toc.Levels and the
      // result has no levels.
      DT.TableOfContentsLevel[] levels = (toc.Levels != null) ? new DT.TableOfContentsLevel[toc.Levels.Length] : new DT.TableOfContentsLevel[0];
      for (int i = 0; i < levels.Length; i++)
      {
        bool fill = toc.Levels[i].DisplayFillCharacters ?? true;
        bool page = toc.Levels[i].DisplayPageNumber ?? true;
        // Both flags true gives "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber", fill false
        // gives "=DocumentMap.Label & DocumentMap.PageNumber", and page false gives just
        // "=DocumentMap.Label".
        string labelExpression = "=DocumentMap.Label" + (page ? ((fill ? " & Chr(9)" : "") + " & DocumentMap.PageNumber") : "");
        levels[i] = new DT.TableOfContentsLevel()
        {
          Name = toc.Levels[i].LevelName ?? "",
          DataElementName = toc.Levels[i].DataElementName ?? "",
          Style = toc.Levels[i].Style ?? new DT.Style()
        };
        // This replaces any label expression the supplied style already carried.
        levels[i].Style.LabelExpression = labelExpression;
      }
      // Clearing first means only the converted levels remain in the list.
      result.Levels.Clear();
      result.Levels.AddRange(levels);
      ReportModelConverter.PageBreakLocation pageBreak = ReportModelConverter.ConvertPageBreak(toc.PageBreak ?? ChartDefaults.PageBreak);
      result.PageBreakAtStart = pageBreak.AtStart;
      result.PageBreakAtEnd = pageBreak.AtEnd;
      result.NewPage = toc.NewPage.GetValueOrDefault();
      result.OverflowName = toc.OverflowName ?? string.Empty;
      // A zero height is not kept as zero; a Length cast from a null string is stored instead.
      result.FixedHeight = toc.FixedHeight.IsZero ? (DT.Length)(string)null : toc.FixedHeight;
      return result;
    }
    public static DJ.TableOfContents Convert(DT.TableOfContents toc)
    {
      DJ.TableOfContents result = new DJ.TableOfContents();
      ReportModelConverter.ConvertReportItem(result, toc);
      var levels = new DJ.TableOfContentsLevel[toc.Levels.Count];
      for (int i = 0; i < levels.Length; i++)
      {
        string localLabelExpression = toc.Levels[i].Style.LabelExpression.ToString();
        // "Inherit" is read as the full default expression, so both display flags come out true.
        string labelExpression = string.Equals(localLabelExpression, "Inherit", System.StringComparison.OrdinalIgnoreCase) ? "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber" : localLabelExpression;
        levels[i] = new DJ.TableOfContentsLevel()
        {
          Type = "tableofcontentslevel",
          LevelName = toc.Levels[i].Name,
          DataElementName = toc.Levels[i].DataElementName,
          Style = toc.Levels[i].Style,
          DisplayFillCharacters = labelExpression.Contains("Chr(9)"),
          DisplayPageNumber = labelExpression.Contains("DocumentMap.PageNumber"),
        };
      }
      result.Levels = levels;
      result.PageBreak = ReportModelConverter.ConvertPageBreak(toc.PageBreakAtStart, toc.PageBreakAtEnd);
      result.NewPage = toc.NewPage;
      result.OverflowName = toc.OverflowName;
      result.FixedHeight = toc.FixedHeight;
      return result;
    }
  }
}
