using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// Layout and persistence contract for a table cell; IComparable lets cells be ordered.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IInternalTableCell:IComparable
	{
		ICellSite Site
		{
			get;
			set;
		}
		int StartingColumn
		{
			get;
			set;
		}
		int StartingRow
		{
			get;
			set;
		}
		float ActualWidth
		{
			get;
			set;
		}
		float ActualHeight
		{
			get;
			set;
		}
		float MinWidth
		{
			get;
			set;
		}
		float MaxWidth
		{
			get;
			set;
		}
		float Height
		{
			get;
		}
		SizeF CellSpacing
		{
			get;
			set;
		}
		RectangleF Bounds
		{
			get;
			set;
		}
		void ResetLayoutData();
		float CalculateMinWidth(DeviceInfo deviceInfo, bool noWrap);
		float CalculateMaxWidth(DeviceInfo deviceInfo, bool noWrap);
		/// <summary>
		/// Height depends on the given width, so the width is settled before CalculateHeight is
		/// called.
		/// </summary>
		float CalculateHeight(DeviceInfo deviceInfo, float width);
		/// <summary>
		/// Save and Load take the same file version, so a reader expects the layout written for
		/// that version.
		/// </summary>
		void Save(BinaryWriter writer, short fileVersion);
		void Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService);
		/// <summary>
		/// Does the actual reading of the XML (serialization) of objects
		/// </summary>
		/// <param name="controlNode">XmlNode to load from</param>
		/// <returns>boolean indicating success in loading XML</returns>
		bool ReadXml(XmlNode controlNode);
		/// <summary>
		/// Does the actual writing of the XML (serialization) of objects
		/// </summary>
		/// <param name="controlNode">The parent node to save the XML under</param>
		/// <returns>XmlElement Newly created XmlElement for the object</returns>
		bool WriteXml(XmlElement controlNode);
		IInternalTableCell ShallowClone();
	}
}
