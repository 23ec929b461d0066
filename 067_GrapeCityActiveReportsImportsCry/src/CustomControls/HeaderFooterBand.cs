/*
 * Adds a repeat-on-new-page flag to a report band and writes the band as a HeaderBand or
 * FooterBand element whose body comes from ReportBand.WriteBandContent.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Imports.Crystal.CustomControls
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Imports.Crystal.Internal;

    internal class HeaderFooterBand : ReportBand
    {
        private bool _repeatOnNewPage = false;

        public bool RepeatOnNewPage
        {
            get { return _repeatOnNewPage; }
            set { _repeatOnNewPage = value; }
        }

        internal void WriteBandElement(XmlWriter writer, BandType bandType)
        {
            // The flag element is written only when true, and it goes before and outside the band
            // element rather than inside it.
            if (_repeatOnNewPage)
            {
                writer.WriteStartElement("RepeatOnNewPage");
                writer.WriteString(_repeatOnNewPage.ToString());
                writer.WriteEndElement();
            }

            // Any band type other than HeaderBand yields FooterBand.
            if (bandType == BandType.HeaderBand)
            {
                writer.WriteStartElement("HeaderBand");
            }
            else
            {
                writer.WriteStartElement("FooterBand");
            }

            base.WriteBandContent(writer);

            writer.WriteEndElement();
        }
    }
}
