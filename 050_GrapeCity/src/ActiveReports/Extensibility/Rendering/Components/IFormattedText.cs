using System.Xml;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Interface that indicates that item contains formatted text.
	/// </summary>
	public interface IFormattedText
	{
		/// <summary>
		/// Formatted text parsed to XmlDocument object.
		/// </summary>
		XmlDocument ParsedHtml { get; }
	}
}
