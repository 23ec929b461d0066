using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using IREmbeddedStyleSheet = GrapeCity.ActiveReports.PageReportModel.EmbeddedStyleSheet;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class EmbeddedStyleSheetSerializer : ElementSerializer<IREmbeddedStyleSheet>
    {
        public EmbeddedStyleSheetSerializer(SerializationContext manager)
        : base(manager, "EmbeddedStyleSheet")
        {
        }

        protected override void DeserializeCompleted(RdlXmlReader reader, IREmbeddedStyleSheet obj)
        {
            DeserializeProperties(reader, obj, DeserializePropertiesCore, (x, r) => x.Name = r.GetAttribute("Name"));
        }

        private static bool DeserializePropertiesCore(IREmbeddedStyleSheet x, RdlXmlReader reader, ElementSerializer<IREmbeddedStyleSheet> serializer)
        {
            switch(reader.LocalName)
            {
                case "Data":
                    x.Data = reader.ReadString();;
                    return true;
            }

            return false;
        }

        #region Xml serializer
        protected override void SerializeCore(XmlWriter writer, IREmbeddedStyleSheet obj)
        {
            SerializeProperties(writer, (XName)"EmbeddedStyleSheet", obj, (x, w, s) =>
            {
                w.WriteAttributeString("Name", x.Name);
                SerializeProperty(w, "Data", x.Data, IsNullOrEmpty);
            });
        }
        #endregion
    }
}
