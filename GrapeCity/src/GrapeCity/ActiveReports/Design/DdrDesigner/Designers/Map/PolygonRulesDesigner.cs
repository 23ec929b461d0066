/*
 * Wraps a polygon rules model so that its color rule can be edited through a switcher, which
 * writes any replacement rule back into the model.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class PolygonRulesDesigner : ItemDesignerBase
	{
		public PolygonRulesDesigner(MapPolygonRules polygonRules) : base()
		{
			ColorRule = new ColorRuleDesignerSwitcher(polygonRules.MapColorRule, rule => polygonRules.MapColorRule = (MapColorRule)rule);
			AddProperty(this, c => c.ColorRule);
		}

		public ColorRuleDesignerSwitcher ColorRule { get; private set; }
	}
}
