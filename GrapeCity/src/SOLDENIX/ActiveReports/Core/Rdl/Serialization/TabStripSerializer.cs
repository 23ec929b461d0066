/*
 * Converts a TabStrip report element to and from RDL XML, reading Slider and NavigationItem
 * children through named surrogates and writing them back inside a TabStrip element.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  internal sealed class TabStripSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.TabStrip>
  {
    public TabStripSerializer(RdlSerializationContext manager) : base(manager, "TabStrip")
    {
    }

    protected override void ReadProperties2(RdlXmlReader bz, GrapeCity.ActiveReports.PageReportModel.TabStrip ca)
    {
      ReadItemProperties(bz, ca, (c, b, d) =>
      {
        switch (b.LocalName)
        {
          case "Slider":
            // The child element's own local name is passed as the surrogate name.
            c.Slider = d.ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Slider>(b.LocalName, b);
            break;
          case "NavigationItem":
            c.NavigationItem = d.ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.NavigationItem>(b.LocalName, b);
            break;
          default:
            // Returning false leaves any other child element to ReadItemProperties.
            return false;
        }
        return true;
      }, null);
    }
    protected override void WriteProperties2(XmlWriter w, GrapeCity.ActiveReports.PageReportModel.TabStrip o)
    {
      w.WriteStartElement("TabStrip");
      // Null properties are skipped, so an unset NavigationItem or Slider produces no element.
      if (o.NavigationItem != null)
      {
        WriteSurrogateNamed(o.NavigationItem, "NavigationItem", w);
      }
      if (o.Slider != null)
      {
        WriteSurrogateNamed(o.Slider, "Slider", w);
      }
      w.WriteEndElement();
    }
  }
}
