/*
 * Media rule: a nested rule list grouped under a Media list.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMediaRule : ICssRule
	{
		ICssRuleList CssRules { get; }
		IMediaList Media { get; }
	}
}
