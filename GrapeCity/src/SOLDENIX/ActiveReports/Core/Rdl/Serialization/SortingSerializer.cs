/*
 * Converts a SortByCollection to and from a Sorting element with one SortBy child per item, each
 * holding Direction and SortExpression. The data is the same as in SortByCollectionSerializer, but
 * the element names differ. Reading delegates the item loop to ReadNewItemCollection with a lambda
 * that fills each new SortBy.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region SortingSerializer Class
    internal sealed class SortingSerializer : ReportElementSerializer<SortByCollection>
    { 
        public SortingSerializer(RdlSerializationContext manager) : 
            base(manager, "Sorting") 
        { 
        }

        protected override void ReadProperties2(RdlXmlReader reader, SortByCollection sortings)
        { 
            ReadNewItemCollection<SortBy>(reader, sortings, "SortBy", (sortBy, itemReader, serializer) =>
          { 
              string elementName = itemReader.LocalName;
              switch (elementName)
              { 
                  case "Direction":
                      // The item's current Direction, its initial value, is passed in for
                      // ReadEnum.
                      sortBy.Direction = ReaderExtensions.ReadEnum<SortByDirection>(itemReader, sortBy.Direction, false);
                      return true;
                  default:
                      break;
              } 

              switch (elementName)
              { 
                  case "SortExpression":
                      sortBy.SortExpression = ReadExpression(itemReader);
                      break;
                  default:
                      // False reports the child as unhandled to ReadNewItemCollection.
                      return false;
              } 

              return true;
          }, null, false);
        } 

        protected override void WriteProperties2(XmlWriter writer, SortByCollection sortings)
        { 
            // An empty collection writes no Sorting element.
            if (sortings.Count == 0)
            { 
                return;
            } 

            writer.WriteStartElement("Sorting");
            foreach (SortBy sortBy in sortings)
            { 
                writer.WriteStartElement("SortBy");
                writer.WriteElementString("Direction", sortBy.Direction.ToString());
                // The expression is written as its string form, which ReadExpression parses back
                // on read.
                writer.WriteElementString("SortExpression", (string)sortBy.SortExpression);
                writer.WriteEndElement();
            } 

            writer.WriteEndElement();
        } 
    } 

    #endregion
} 
