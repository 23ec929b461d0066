/*
 * A CSS style sheet that adds its rule list and its OwnerRule.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICssStyleSheet : IStyleSheet
	{
		ICssRuleList CssRules { get; }
		ICssRule OwnerRule { get; }
	}
}
