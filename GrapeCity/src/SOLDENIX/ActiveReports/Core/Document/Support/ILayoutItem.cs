/*
 * An item that measures itself for layout, renders to an IRenderContext, and saves and loads
 * either through binary streams with a file version or through XML.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System.IO;
	using System.Xml;
	using GrapeCity.ActiveReports.Core.Document;
	using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

	internal interface ILayoutItem
	{
		float ActualWidth { get; set; }
		float ActualHeight { get; set; }
		ICellSite Site { get; set; }
		object Tag { get; set; }
		float CalculateMinWidth(DeviceInfo deviceInfo, bool nowrap);
		float CalculateMaxWidth(DeviceInfo deviceInfo, bool nowrap);
		/// <summary>
		/// Height is computed for a given width, so widths are measured with the two calls above
		/// before height is requested.
		/// </summary>
		float CalculateHeight(DeviceInfo deviceInfo, float width);
		void Render(IRenderContext context);
		/// <summary>
		/// Load and Save both take a short file version alongside the stream, while ReadXml and
		/// WriteXml return a bool instead.
		/// </summary>
		void Load(BinaryReader reader, short fileVersion);
		void Save(BinaryWriter writer, short fileVersion);
		bool ReadXml(XmlNode node);
		bool WriteXml(XmlElement element);
	}
}
