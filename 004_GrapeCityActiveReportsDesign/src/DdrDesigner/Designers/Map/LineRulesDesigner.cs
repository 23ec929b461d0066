/*
 * Wraps a map's line rules for the designer, exposing its color and size rules as sub-designers
 * whose callbacks write any replaced rule back into the MapLineRules object.
 */
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
  /// <summary>
  /// LineRulesDesigner implementation.
  /// </summary>
  internal sealed class LineRulesDesigner : ItemDesignerBase
  {
    /// <summary>
    /// LineRulesDesigner constructor
    /// </summary>
    public LineRulesDesigner(MapLineRules lineRules)
    {
      // The callback casts the new rule to MapColorRule before storing it on lineRules, so the
      // model holds whatever rule the switcher supplies.
      ColorRule = new ColorRuleDesignerSwitcher(lineRules.MapColorRule, 
        rule => { lineRules.MapColorRule = (MapColorRule) rule; });
      // Same write-back pattern for the size rule, cast to MapSizeRule.
      SizeRule = new SizeRuleDesigner(lineRules.MapSizeRule, 
        rule => { lineRules.MapSizeRule = (MapSizeRule) rule; });
      AddProperties<LineRulesDesigner>(this, x => x.ColorRule, x => x.SizeRule);
    }

    /// <summary>
    /// Gets colorRule
    /// </summary>
    public ColorRuleDesignerSwitcher ColorRule { get; private set; }

    /// <summary>
    /// Gets sizeRule
    /// </summary>
    public SizeRuleDesigner SizeRule { get; private set; }
  }

}
