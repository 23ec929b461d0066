/*
 * Translates report conditional-formatting rules into chart rule options: each rule becomes one
 * option whose single action targets data points and carries one property entry per usable rule
 * property. GetRuleOptions drives the loop and GetPropertyOptions maps each target property to a
 * chart style path, turning line styles into dash arrays and widths into pixels.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class RuleOptionBuilder
	{
		private const string defaultRuleTarget = "DataPoint";
		private const float TwipsPerPx = 15f;

		/// <summary>
		/// Output order follows input order; an empty sequence yields an empty list.
		/// </summary>
		public static List<IRuleOption> GetRuleOptions(IEnumerable<global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IRule> rules)
		{
			var options = new List<IRuleOption>();
			foreach (var item in rules)
			{
				var rule = new _RuleOption()
				{
					condition = (string)item.Condition,
					type = defaultRuleTarget,
					actions = new List<IRuleActionOption>()
				};
				var ruleAction = new _RuleActionOption();
				ruleAction.properties = new List<IRuleActionPropertyOption>();
				ruleAction.targetElement = defaultRuleTarget;
				// Properties that map to nothing are dropped earlier, so an action can end up with
				// no properties.
				GetPropertyOptions(item).ForEach(p => ruleAction.properties.Add(p));
				rule.actions.Add(ruleAction);
				options.Add(rule);
			}
			return options;
		}

		private static List<_RuleActionPropertyOption> GetPropertyOptions(global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IRule rule)
		{
			var options = new List<_RuleActionPropertyOption>();
			foreach (var item in rule.Properties)
			{
				// Null values and values whose text is empty are skipped, leaving that chart
				// property unset.
				if (item.Value != null && !string.IsNullOrEmpty(item.Value.ToString()))
				{
					// Target properties without a case here add nothing.
					switch (item.TargetProperty)
					{
						case TargetProperty.BackgroundColor:
							CreateRuleOption(options, "style.fill", item.Value.ToString());
							break;
						case TargetProperty.LabelTemplate:
							CreateRuleOption(options, "text.template", item.Value.ToString());
							break;
						case TargetProperty.TooltipTemplate:
							CreateRuleOption(options, "tooltip.template", item.Value.ToString());
							break;
						case TargetProperty.LineColor:
							CreateRuleOption(options, "style.stroke", item.Value.ToString());
							break;
						case TargetProperty.LineStyle:
							// Parsing ignores case but throws for a name that is not a
							// BorderDrawingStyle member.
							BorderDrawingStyle ls = (BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), item.Value.ToString(), true);
							CreateRuleOption(options, "style.strokeDasharray", StyleOptionFactory.GetDashArray(ls));
							break;
						case TargetProperty.LineWidth:
							var length = new Length(item.Value.ToString());
							// Converted to pixels through twips, so a length of 30 twips gives 2.
							CreateRuleOption(options, "style.strokeWidth", length.ToTwips() / TwipsPerPx);
							break;
						case TargetProperty.SymbolLineColor:
							CreateRuleOption(options, "style.symbolStroke", item.Value.ToString());
							break;
						case TargetProperty.SymbolLineStyle:
							BorderDrawingStyle ss = (BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), item.Value.ToString(), true);
							CreateRuleOption(options, "style.symbolStrokeDasharray", StyleOptionFactory.GetDashArray(ss));
							break;
						case TargetProperty.SymbolLineWidth:
							var length1 = new Length(item.Value.ToString());
							CreateRuleOption(options, "style.symbolStrokeWidth", length1.ToTwips() / TwipsPerPx);
							break;
						case TargetProperty.SymbolBackgroundColor:
							CreateRuleOption(options, "style.symbolFill", item.Value.ToString());
							break;

					}
				}
			}
			return options;
		}

		/// <summary>
		/// Appends a name/value pair; the value stays a string except for widths, which are floats.
		/// </summary>
		private static void CreateRuleOption(List<_RuleActionPropertyOption> options, string name, object value)
		{
			options.Add(new _RuleActionPropertyOption()
			{
				name = name,
				value = value
			});
		}
	}
}
