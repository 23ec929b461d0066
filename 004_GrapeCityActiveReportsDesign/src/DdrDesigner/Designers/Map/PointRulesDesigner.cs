/*
 * Combines the color, size and marker rules of a MapPointRules into one designer. Each child
 * designer receives the current rule and a setter lambda that writes a replacement rule back into
 * pointRules. The setter casts the rule to the specific rule type that the property expects.
 */
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using MapPointRules = GrapeCity.ActiveReports.PageReportModel.MapPointRules;
using MapAppearanceRule = GrapeCity.ActiveReports.PageReportModel.MapAppearanceRule;
using MapColorRule = GrapeCity.ActiveReports.PageReportModel.MapColorRule;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class PointRulesDesigner : ItemDesignerBase
	{
		public PointRulesDesigner(MapPointRules pointRules)
		{
			ColorRule = new ColorRuleDesignerSwitcher(pointRules.MapColorRule, rule => pointRules.MapColorRule = (MapColorRule)rule);
			SizeRule = new SizeRuleDesigner(pointRules.MapSizeRule, rule => pointRules.MapSizeRule = (MapSizeRule)rule);
			MarkerRule = new MarkerRuleDesigner(pointRules.MapMarkerRule, rule => pointRules.MapMarkerRule = (MapMarkerRule)rule);
			// The three child designers are exposed as properties of this designer in color, size,
			// marker order.
			this.AddProperties(this, x => x.ColorRule, x => x.SizeRule, x => x.MarkerRule);
		}

		public ColorRuleDesignerSwitcher ColorRule { get; private set; }

		public SizeRuleDesigner SizeRule { get; private set; }

		public MarkerRuleDesigner MarkerRule { get; private set; }
	}
}
