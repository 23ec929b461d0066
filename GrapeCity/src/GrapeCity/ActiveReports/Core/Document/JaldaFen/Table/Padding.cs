/*
 * Reads and writes padding edges as XML by passing the element name "Padding" to the Edges base
 * methods; both methods return true whatever the base does.
 */
using System.ComponentModel;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Padding : Edges
    {
        internal bool WriteXml(XmlElement controlNode)
        {
            base.WriteXml(controlNode, "Padding");
            return true;
        }

        internal bool ReadXml(XmlNode controlNode)
        {
            base.ReadXml(controlNode, "Padding");
            return true;
        }
    }
}
