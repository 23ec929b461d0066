/*
 * Charset rule: a CSS rule that adds only its Encoding text.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICharsetRule : ICssRule
	{
		string Encoding { get; }
	}
}
