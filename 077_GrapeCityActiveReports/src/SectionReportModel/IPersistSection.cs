using System.Xml;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Writes into an XmlElement but reads from any XmlNode; both return a bool result.
	/// </summary>
	public interface IPersistSection
	{
		bool WriteXml(XmlElement controlNode);
		bool ReadXml(XmlNode controlNode);
	}
}
