using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class FiltersSerializer2 : ElementSerializer<List<Filter>>
    {
        public FiltersSerializer2(SerializationContext manager)
            : base(manager, "Filters")
        {
        }

        protected override void DeserializeCompleted(RdlXmlReader reader, List<Filter> obj)
        {
            ReadElements(reader, obj, "Filter", DeserializePropertiesCore, null, false);
        }

        private static bool DeserializePropertiesCore(Filter x, RdlXmlReader reader, ElementSerializer<List<Filter>> serializer)
        {
            switch(reader.LocalName)
            {
                case "FilterExpression":
                    x.FilterExpression = ExpressionInfo.FromString(reader.ReadString());
                    return true;
                case "FilterValues":
                    x.FilterValues.AddRange(serializer.ReadChild<ExpressionInfoCollection>("FilterValues", reader));
                    return true;
                case "Operator":
                    x.Operator = ReaderExtensions.ReadEnum(reader, x.Operator, false);
                    return true;
            }

            return false;
        }

        protected override void SerializeCore(XmlWriter writer, List<Filter> obj)
        {
            if (obj == null || obj.Count == 0)
                return;

            writer.WriteStartElement("Filters");
            foreach (var item in obj)
            {
                writer.WriteStartElement("Filter");
                writer.WriteElementString("FilterExpression", (string)item.FilterExpression);
                if (item.FilterValues != null && item.FilterValues.Count > 0)
                {
                    WriteChild(item.FilterValues, "FilterValues", writer);
                }
                writer.WriteElementString("Operator", item.Operator.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
