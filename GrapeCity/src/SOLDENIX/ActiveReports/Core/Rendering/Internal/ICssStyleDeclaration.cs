/*
 * A set of CSS properties looked up by name as a priority, an ICssValue, text or an ICssProperty,
 * along with a membership test, the property names, the parent rule and a pseudo-selector context.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssStyleDeclaration
	{
		PropertyPriority GetPropertyPriority(string propertyName);
		ICssValue GetPropertyCssValue(string propertyName);
		string GetPropertyValue(string propertyName);
		ICssProperty GetProperty(string propertyName);
		ICssRule ParentRule { get; }
		string CssText { get; }
		/// <summary>
		/// Lets a caller check for a name before the Get calls above, whose result for an absent
		/// name this interface does not fix.
		/// </summary>
		bool ContainsProperty(string propertyName);
		PseudoSelectors PseudoContext { get; }
		IEnumerable<string> PropertyNames { get; }
	}
}
