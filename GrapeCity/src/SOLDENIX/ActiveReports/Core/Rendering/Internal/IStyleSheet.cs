/*
 * A style sheet's media, title, href, parent sheet, owning XML node, disabled flag and type.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Xml;

	internal interface IStyleSheet
	{
		IMediaList Media { get; }
		string Title { get; }
		string Href { get; }
		IStyleSheet ParentStyleSheet { get; }
		XmlNode OwnerNode { get; }
		bool Disabled { get; }
		string Type { get; }
	}
}
