/*
 * Reads and writes a SortByCollection as a Sorting element whose SortBy entries hold Direction and
 * SortExpression children. Items are read through ReadCollectionElement with an inline matcher,
 * and the collection is written back in the same layout.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class SortingSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.SortByCollection>
    {
        public SortingSerializer(ImportManager manager)
            : base(manager, "Sorting")
        { }

        protected override void ReadProperties(RdlXmlReader reader, SortByCollection sortings)
        {
            // Each SortBy entry is filled through this matcher; elements other than Direction and
            // SortExpression return false, and no unknown-element handler is given.
            base.ReadCollectionElement<SortBy>(reader, sortings, "SortBy", delegate (SortBy sortBy, RdlXmlReader elementReader, ElementReader<SortByCollection> serializer) {
                String localName = elementReader.LocalName;

                if (localName == "Direction")
                {
                    sortBy.Direction = ReaderExtensions.ReadEnum<SortByDirection>(elementReader, sortBy.Direction, false);
                    return true;
                }

                if (localName == "SortExpression")
                {
                    sortBy.SortExpression = ReadExpression(elementReader);
                    return true;
                }

                return false;
            }, null, false);
        }

        protected override void WriteProperties(XmlWriter writer, SortByCollection sortings)
        {
            // An empty collection writes no Sorting element at all.
            if (sortings.Count != 0)
            {
                writer.WriteStartElement("Sorting");
                foreach (SortBy local in sortings)
                {
                    writer.WriteStartElement("SortBy");
                    // Direction is written by its enum name, one entry per item in collection
                    // order.
                    writer.WriteElementString("Direction", local.Direction.ToString());
                    writer.WriteElementString("SortExpression", (string)local.SortExpression);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
