/*
 * Extends IStyleSheetHolder with an override style per XML element and pseudo selectors, taking
 * the same arguments as IComputedStyleProvider.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface IOverrideStyleProvider : IStyleSheetHolder
	{
		ICssStyleDeclaration GetOverrideStyle(XmlElement element, PseudoSelectors pseudoSelectors);
	}
}
