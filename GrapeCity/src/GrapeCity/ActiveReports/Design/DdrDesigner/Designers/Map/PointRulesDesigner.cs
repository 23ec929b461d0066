/*
 * Groups a point layer's color, size and marker rule designers. Each gets the model's current rule
 * and a callback that stores a newly created rule back on MapPointRules, cast to the matching rule
 * type. The three are then exposed as properties.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class PointRulesDesigner : ItemDesignerBase
	{
		public PointRulesDesigner(MapPointRules pointRules)
		{
			ColorRule = new ColorRuleDesignerSwitcher(pointRules.MapColorRule,
				rule => pointRules.MapColorRule = (MapColorRule) rule);

			SizeRule = new SizeRuleDesigner(pointRules.MapSizeRule,
				rule => pointRules.MapSizeRule = (MapSizeRule) rule);

			MarkerRule = new MarkerRuleDesigner(pointRules.MapMarkerRule,
				rule => pointRules.MapMarkerRule = (MapMarkerRule) rule);

			// All three properties are registered with one call.
			this.AddProperties(this, x => x.ColorRule, x => x.SizeRule, x => x.MarkerRule);
		}

		public ColorRuleDesignerSwitcher ColorRule { get; private set; }
		public SizeRuleDesigner SizeRule { get; private set; }
		public MarkerRuleDesigner MarkerRule { get; private set; }
	}
}
