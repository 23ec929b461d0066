using System;
using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using FixedPageIR = GrapeCity.ActiveReports.PageReportModel.FixedPage;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{

    internal sealed class FixedPageSerializer : ElementSerializer<FixedPageIR>
    {
        public FixedPageSerializer(SerializationContext manager)
        : base(manager, "FixedPage")
        {
        }

        protected override void DeserializeCompleted(RdlXmlReader reader, FixedPageIR obj)
        {
            DeserializeProperties(reader, obj, DeserializePropertiesCore, (x, r) => x.Name = r.GetAttribute("Name"));
        }

        private static bool DeserializePropertiesCore(FixedPageIR x, RdlXmlReader reader, ElementSerializer<FixedPageIR> serializer)
        {
            switch(reader.LocalName)
            {
                case "Pages":
                    x.Pages.AddRange(serializer.ReadChild<IList<Page>>("Pages", reader));
                    return true;
                case "DataSetName":
                    x.DataSetName = reader.ReadString();
                    return true;
                case "Grouping":
                case "Group":
                    x.Grouping = serializer.ReadChildByType<GrapeCity.ActiveReports.PageReportModel.Grouping>(reader);
                    return true;
                case "Sorting":
                    x.Sorting.AddRange(serializer.ReadChild<IList<SortBy>>("Sorting", reader));
                    return true;
                case "DataElementName":
                    x.DataElementName = reader.ReadString();
                    return true;
                case "DataElementOutput":
                    x.DataElementOutput = ReaderExtensions.ReadEnum(reader, x.DataElementOutput, false);
                    return true;
                case "Filters":
                    x.Filters.AddRange(serializer.ReadChild<IList<Filter>>("Filters", reader));
                    return true;
                case "InteractiveFilters":
                    x.InteractiveFilters.AddRange(serializer.ReadChild<IList<InteractiveFilter>>("InteractiveFilters", reader));
                    return true;
                case "LayerName":
                    // This property belongs to ActiveReports schemas, so we'll only read it for our namespaces.
                    if (ReaderExtensions.IsDDRdlExtensionNamespace(reader))
                    {
                        x.LayerName = reader.ReadString();
                        return true;
                    }
                    
                    return false;
            }

            return false;
        }

        protected override void SerializeCore(XmlWriter writer, FixedPageIR obj)
        {
            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString("Name", obj.Name); //Required

            if (obj.Pages.Count > 0)
            {
                WriteChild(obj.Pages, "Pages", writer);
            }

            if (obj.DataSetName.Length > 0)
            {
                writer.WriteElementString("DataSetName", obj.DataSetName);
            }

            if (obj.Grouping != null && obj.Grouping.Name.Length > 0 && obj.Grouping.GroupExpressions != null && obj.Grouping.GroupExpressions.Count > 0)
            {
                WriteChild(obj.Grouping, "Grouping", writer);
            }
            if (obj.Sorting != null)
            {
                WriteChild(obj.Sorting, "Sorting", writer);
            }
            if (obj.DataElementName.Length > 0 && obj.DataElementName != obj.Name) //store DataElementName only if not empty and differs from Name
            {
                writer.WriteElementString("DataElementName", obj.DataElementName);
            }
            if (obj.DataElementOutput != Manager.Defaults.DataElementOutputDefault)
            {
                writer.WriteElementString("DataElementOutput", obj.DataElementOutput.ToString());
            }
            if (obj.Filters != null && obj.Filters.Count > 0)
            {
                WriteChild(obj.Filters, "Filters", writer);
            }
            var interactiveFilters = obj.InteractiveFilters;
            if (interactiveFilters != null && interactiveFilters.Count > 0)
            {
                WriteChild(obj.InteractiveFilters, "InteractiveFilters", writer);
            }

            if (!String.IsNullOrEmpty(obj.LayerName) && !String.Equals(obj.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
            {
                WriterExtensions.WriteDDElementString(writer, "LayerName", obj.LayerName, Manager);
            }

            writer.WriteEndElement();
        }
    }
}
