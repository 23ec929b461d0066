#pragma warning disable 
using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using IRDefaultValue = GrapeCity.ActiveReports.PageReportModel.DefaultValue;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class DefaultValueSerializer : ElementSerializer<IRDefaultValue>
    {
        public DefaultValueSerializer(SerializationContext manager)
        : base(manager, "DefaultValue")
        {
        }

        protected override void DeserializeCompleted(RdlXmlReader r, IRDefaultValue obj) => DeserializeProperties(r, obj, DeserializePropertiesCore, null);

        private static bool DeserializePropertiesCore(IRDefaultValue x, RdlXmlReader reader, ElementSerializer<IRDefaultValue> serializer)
        {
            switch(reader.LocalName)
            {
                case "DataSetReference":
                    x.DataSetReference = serializer.ReadChild<GrapeCity.ActiveReports.PageReportModel.DataSetReference>("DataSetReference", reader);
                    return true;
                case "Values":
                    x.Values.AddRange(((DefaultValueSerializer)serializer).ReadValues(reader));
                    return true;
            }

            return false;
        }

        private ExpressionInfoCollection ReadValues(RdlXmlReader reader)
        {
            var startName = reader.LocalName;
            var values = new ExpressionInfoCollection();
            if (reader.IsEmptyElement)
                return values;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        values.Add(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.Variant));
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.LocalName == startName) //Values
                            return values;
                        break;
                }
            }

            return values;
        }

        protected override void SerializeCore(XmlWriter writer, IRDefaultValue obj)
        {
            if (obj.Values == null || obj.Values.Count == 0 //do not write <DefaultValue> if Values is empty and DsetRef is empty
                && obj.DataSetReference.DataSetName.Length == 0 
                && obj.DataSetReference.LabelField.Length == 0
                && obj.DataSetReference.ValueField.Length == 0
                )
                return;
            
            writer.WriteStartElement("DefaultValue");
            if (obj.DataSetReference != null)
            {
                WriteChild(obj.DataSetReference, "DataSetReference", writer);
            }
            if (obj.Values != null && obj.Values.Count > 0)
            {
                this.SerializeValuesElements(obj.Values, writer);
            }
            
            writer.WriteEndElement();

        }

        private void SerializeValuesElements(IList<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> expInfos, XmlWriter writer)
        {
            if (expInfos == null || expInfos.Count == 0)
                return;

            writer.WriteStartElement("Values");
            foreach (var expInfo in expInfos)
            {
                writer.WriteElementString("Value", (string)expInfo);
            }
            writer.WriteEndElement();
        }
    }
}
