using System.Xml;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item that writes itself to and reads itself from the chart's XML layout.
	/// </summary>
	public interface IGraphXmlSerializable
	{
		/// <summary>Writes the item as a node called <paramref name="nodeName"/>.</summary>
		XmlNode ToXml(string nodeName, GraphXmlSerializationContext context);

		/// <summary>Reads the item back from <paramref name="node"/>.</summary>
		void FromXml(XmlNode node, GraphXmlSerializationContext context);
	}
}
