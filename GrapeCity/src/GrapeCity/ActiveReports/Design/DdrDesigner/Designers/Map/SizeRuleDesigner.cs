/*
 * Designer for a map size rule that exposes StartSize and EndSize as properties whose availability
 * depends on the rule's state.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class SizeRuleDesigner : AppearanceRuleDesigner
	{
		public readonly ShadowProperty StartSizeProperty, EndSizeProperty;

		/// <summary>
		/// When no rule is passed, a new MapSizeRule is used instead, and the third argument
		/// records whether a rule was actually supplied.
		/// </summary>
		public SizeRuleDesigner(MapSizeRule appearanceRule, Action<MapAppearanceRule> complete) : base(appearanceRule ?? new MapSizeRule(), complete, appearanceRule != null)
		{
			StateDependentProperties.Add(StartSizeProperty = AddProperty<MapSizeRule>((MapSizeRule)AppearanceRule, rule => rule.StartSize));
			StateDependentProperties.Add(EndSizeProperty = AddProperty<MapSizeRule>((MapSizeRule)AppearanceRule, rule => rule.EndSize));
		}
	}
}
