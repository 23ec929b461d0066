/*
 * Returns the CSS style declaration for an XML element under the given pseudo selectors.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface IComputedStyleProvider
	{
		ICssStyleDeclaration GetComputedStyle(XmlElement element, PseudoSelectors pseudoSelectors);
	}
}
