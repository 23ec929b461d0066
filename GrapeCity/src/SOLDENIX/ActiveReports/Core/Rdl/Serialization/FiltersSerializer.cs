/*
 * Reads and writes a report's filter list. On reading, each Filter element yields a new Filter,
 * and its expression, operator and values are filled from its children. On writing, each Filter is
 * emitted with FilterExpression, FilterValues and Operator in that order. The nested value list
 * goes through the serialization context on read and WriteSurrogateNamed on write, under the name
 * FilterValues.
 */
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Filters element based serializer
    /// </summary>
    internal sealed class FiltersSerializer : ReportElementSerializer<List<Filter>>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object</param>
        public FiltersSerializer(RdlSerializationContext manager)
            : base(manager, "Filters")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="filter">Filters list object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, List<Filter> filter)
        {
            ReadNewItemCollection(reader, filter, (XName)"Filter",
                (flt, node, context) =>
                {
                    switch (node.LocalName)
                    {
                        case "FilterExpression":
                            flt.FilterExpression = ExpressionInfo.Parse(node.ReadString());
                            break;
                        case "FilterValues":
                            // The values are read through the context as an
                            // ExpressionInfoCollection and appended, so values already on the
                            // filter are kept.
                            flt.FilterValues.AddRange(context.ReadSurrogateNamed<ExpressionInfoCollection>("FilterValues", node));
                            break;
                        case "Operator":
                            flt.Operator = node.ReadEnum(flt.Operator, false);
                            break;
                        // Returning false marks a child name this callback does not handle.
                        default:
                            return false;
                    }
                    return true;
                }, null, false);
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="filters">Filters list object.</param>
        protected override void WriteProperties2(XmlWriter writer, List<Filter> filters)
        {
            // A null or empty list writes nothing, so no empty Filters element appears.
            if (filters == null || filters.Count == 0)
                return;

            writer.WriteStartElement("Filters");
            foreach (var flt in filters)
            {
                writer.WriteStartElement("Filter");
                writer.WriteElementString("FilterExpression", flt.FilterExpression);
                // FilterValues is left out when there are none, while FilterExpression and
                // Operator are always written.
                if (flt.FilterValues != null && flt.FilterValues.Count > 0)
                    WriteSurrogateNamed(flt.FilterValues, "FilterValues", writer);
                writer.WriteElementString("Operator", flt.Operator.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
