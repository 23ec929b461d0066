/*
 * Pairs a style sheet name, fixed at construction, with a loaded StyleSheet that stays null until
 * assigned.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class StyleSheetDescriptor
  {
    public string Name { get; }

    public StyleSheet? StyleSheet { get; set; }

    public StyleSheetDescriptor(string name)
    {
      this.Name = name;
    }
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
