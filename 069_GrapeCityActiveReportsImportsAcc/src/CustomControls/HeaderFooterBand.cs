/*
 * A header or footer band that writes itself to XML. When RepeatOnNewPage is true it is written
 * before the HeaderBand or FooterBand element, outside it, and the base class content writer fills
 * the element's body.
 */
using System.Xml;
using GrapeCity.ActiveReports.Imports.Access.Internal;

namespace GrapeCity.ActiveReports.Imports.Access.CustomControls
{
	internal class HeaderFooterBand : Internal.BandBase
	{
		private bool _repeatOnNewPage;

		public bool RepeatOnNewPage
		{
			get { return _repeatOnNewPage; }
			set { _repeatOnNewPage = value; }
		}

		internal void WriteBandXml(XmlWriter writer, BandType bandType) {
			if (_repeatOnNewPage) {
				writer.WriteStartElement("RepeatOnNewPage");
				writer.WriteString(_repeatOnNewPage.ToString());
				writer.WriteEndElement();
			}

			if (bandType == BandType.HeaderBand) {
				writer.WriteStartElement("HeaderBand");
			} else {
				writer.WriteStartElement("FooterBand");
			}

			WriteContentXml(writer);

			writer.WriteEndElement();
		}

	}
}
