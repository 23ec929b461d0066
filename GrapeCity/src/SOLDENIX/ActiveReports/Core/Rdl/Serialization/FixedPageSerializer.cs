/*
 * Maps a FixedPage to and from its XML element: the Name attribute, pages, data set name,
 * grouping, sorting, filters, data element settings and a layer name. Reading sends each child to
 * a property by its name, and hands nested collections and the grouping to the serialization
 * context. Writing emits the same children in a fixed order and leaves out those that are empty or
 * at their default value.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// FixedPage serializer class
    /// </summary>
    internal sealed class FixedPageSerializer : ReportElementSerializer<FixedPage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object</param>
        public FixedPageSerializer(RdlSerializationContext manager)
            : base(manager, "FixedPage")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="obj">FixedPage object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, FixedPage obj)
        {
            ReadItemProperties(reader, obj,
                (item, node, context) =>
                {
                    string name = node.LocalName;
                    // Children are switched first on name length, then on first letter, and only
                    // then compared in full. For example, "Filters" has length 7 and starts with
                    // 'F'. A name that passes the first two tests but differs in full, such as a
                    // 7-letter name starting with 'S' other than "Sorting", returns false as not
                    // handled.
                    switch (node.LocalName.Length)
                    {
                        case 5:
                            switch (name[0])
                            {
                                case 'P': // Pages
                                    if (name == "Pages")
                                        obj.Pages.AddRange(context.ReadSurrogateNamed<IList<Page>>("Pages", node));
                                    else
                                        return false;
                                    break;
                                case 'G': // Group
                                    // "Group" here and "Grouping" (length 8, below) fill the same
                                    // Grouping property, but the writer only emits "Grouping".
                                    if (name == "Group")
                                        obj.Grouping = context.ReadSurrogate<Grouping>(node);
                                    else
                                        return false;
                                    break;
                                default:
                                    return false;
                            }
                            break;
                        case 7:
                            switch (name[0])
                            {
                                case 'S':                                    
                                    if (name == "Sorting")
                                        obj.Sorting.AddRange(context.ReadSurrogateNamed<IList<SortBy>>("Sorting", node));
                                    else
                                        return false;
                                    break;
                                case 'F': // Filters
                                    if (name == "Filters")
                                        obj.Filters.AddRange(context.ReadSurrogateNamed<IList<Filter>>("Filters", node));
                                    else
                                        return false;
                                    break;
                                default:
                                    return false;
                            }
                            break;
                        case 9:
                            if (name == "LayerName")
                            {
                                // LayerName is accepted only in the DD RDL extension namespace,
                                // and the same name in another namespace is left unhandled.
                                if (!node.IsDDRdlExtensionNamespace())
                                    return false;
                                obj.LayerName = node.ReadString();
                            }
                            else
                                return false;
                            break;
                        case 11:
                            if (name == "DataSetName")
                                obj.DataSetName = node.ReadString();
                            else
                                return false;
                            break;
                        case 8:
                            if (name == "Grouping")
                                obj.Grouping = context.ReadSurrogate<Grouping>(node);
                            else
                                return false;
                            break;
                        case 15:
                            if (name == "DataElementName")
                                obj.DataElementName = node.ReadString();
                            else
                                return false;
                            break;
                        case 17:
                            if (name == "DataElementOutput")
                                obj.DataElementOutput = node.ReadEnum(obj.DataElementOutput, false);
                            else
                                return false;
                            break;
                        default:
                            return false;
                    }
                    return true;
                },
            (item, node) =>
            {
                item.Name = node.GetAttribute("Name");
            });
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="fixedpage">FixedPage object.</param>
        protected override void WriteProperties2(XmlWriter writer, FixedPage fixedpage)
        {
            // ElementName comes from the base class and is set to "FixedPage" by the constructor.
            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString("Name", fixedpage.Name);

            // Pages are written only when there are any. The reader appends them to the existing
            // Pages list.
            if (fixedpage.Pages.Count > 0)
                WriteSurrogateNamed(fixedpage.Pages, "Pages", writer);

            if (fixedpage.DataSetName.Length > 0)
                writer.WriteElementString("DataSetName", fixedpage.DataSetName);

            // Grouping is written only when it has a non-empty name and at least one group
            // expression; otherwise it is dropped.
            if (fixedpage.Grouping != null && fixedpage.Grouping.Name.Length > 0 &&
                fixedpage.Grouping.GroupExpressions != null && fixedpage.Grouping.GroupExpressions.Count > 0)
                WriteSurrogateNamed(fixedpage.Grouping, "Grouping", writer);

            // Sorting is checked only for null, so an empty sorting list is still passed to
            // WriteSurrogateNamed, unlike Pages and Filters.
            if (fixedpage.Sorting != null)
                WriteSurrogateNamed(fixedpage.Sorting, "Sorting", writer);

            // DataElementName is left out when it is empty or equal to Name.
            if (fixedpage.DataElementName.Length > 0 && fixedpage.DataElementName != fixedpage.Name)
                writer.WriteElementString("DataElementName", fixedpage.DataElementName);

            // The output setting is written only when it differs from the default held in
            // Manager2.Defaults.
            if (fixedpage.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
                writer.WriteElementString("DataElementOutput", fixedpage.DataElementOutput.ToString());

            if (fixedpage.Filters != null && fixedpage.Filters.Count > 0)
                WriteSurrogateNamed(fixedpage.Filters, "Filters", writer);

            // A layer name of "default" in any letter case is treated like no layer and is not
            // written. For example, "Default" is skipped, but "Layer1" is written through
            // WriteDDElementString, which matches the namespace check on read.
            if (!string.IsNullOrEmpty(fixedpage.LayerName) && !string.Equals(fixedpage.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
            {
                writer.WriteDDElementString("LayerName", fixedpage.LayerName, Manager2);
            }

            writer.WriteEndElement();
        }
    }
}
