/*
 * Loads and saves a CoverFlow report item as a "CoverFlow" XML element, passing its NavigationItem
 * and Slider children to named surrogates through the base serializer's item-reading and
 * object-writing helpers. Reading and writing use the same two child element names, so what is
 * written here reads back into the same properties.
 */
using System.Xml;

using GrapeCity.ActiveReports.PageReportModel;

using GrapeCity.ActiveReports.Core.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class CoverFlowSurrogate : ReportElementSerializer<CoverFlow>
    {
        /// <summary>
        /// "CoverFlow" is the element name this serializer is built with, and WriteProperties2
        /// writes the same name.
        /// </summary>
        public CoverFlowSurrogate( RdlSerializationContext manager ) : base( manager, "CoverFlow" ) { }

        /// <summary>
        /// Reads the shared report item elements plus the NavigationItem and Slider parts.
        /// </summary>
        protected override void ReadProperties2( RdlXmlReader reader, CoverFlow coverFlow )
        {
            this.ReadItemProperties<CoverFlow>( reader, coverFlow, delegate( CoverFlow item,
              RdlXmlReader itemReader,
              ReportElementSerializer<CoverFlow> serializer )
            {
                switch ( itemReader.LocalName )
                {
                    case "NavigationItem":
                        // The current local name is passed as the surrogate name, so the lookup
                        // key is "NavigationItem" or "Slider".
                        item.NavigationItem = serializer.ReadSurrogateNamed<NavigationItem>( itemReader.LocalName, itemReader );
                        break;
                    case "Slider":
                        item.Slider = serializer.ReadSurrogateNamed<Slider>( itemReader.LocalName, itemReader );
                        break;
                    default:
                        // False marks an element this delegate does not handle; the true below
                        // marks it as consumed.
                        return false;
                }

                return true;
            }, null );
        }

        /// <summary>
        /// NavigationItem and Slider are only written when set.
        /// </summary>
        protected override void WriteProperties2( XmlWriter writer, CoverFlow coverFlow )
        {
            // NavigationItem is always written before Slider.
            this.WriteObjectElement<CoverFlow>( writer, "CoverFlow", coverFlow, delegate( XmlWriter itemWriter, CoverFlow item, ReportElementSerializer<CoverFlow> serializer )
            {
                if ( item.NavigationItem != null )
                {
                    serializer.WriteSurrogateNamed( item.NavigationItem, "NavigationItem", itemWriter );
                }

                if ( item.Slider != null )
                {
                    serializer.WriteSurrogateNamed( item.Slider, "Slider", itemWriter );
                }
            } );
        }
    }
}
