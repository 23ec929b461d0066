using System.Xml;
namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// Define actions to manipulate xml.
	/// </summary>
	public interface IPersistControl
	{
		/// <summary>
		/// Save the control in xml.
		/// </summary>
		/// <param name="controlNode">The xml contents of the control.</param>
		 bool WriteXml(XmlElement controlNode);

		/// <summary>
		/// Load the control xml.
		/// </summary>
		/// <param name="controlNode">The xml contents of the control.</param>
		 bool ReadXml(XmlNode controlNode);
	}
}
