/*
 * Maps a list of dataset parameters to and from a DatasetParameters element that holds one
 * Parameter child per item, each with a Name and an optional Value expression. On reading, each
 * child element of a Parameter is handed to a callback that fills the current Parameter; writing
 * goes through the base collection writer.
 */
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class DatasetParametersSerializer : ReportElementSerializer<List<Parameter>>
    {
        public DatasetParametersSerializer(RdlSerializationContext manager)
            : base(manager, "DatasetParameters")
        {
        }

        protected override void WriteProperties2(XmlWriter writer, List<Parameter> element)
        {
            // A null or empty list writes nothing at all, so no empty DatasetParameters wrapper
            // appears in the output.
            if (element == null || element.Count == 0)
                return;
            WriteCollection(writer, "DatasetParameters",
                "Parameter", element, (wri, param) =>
                {
                    wri.WriteElementString("Name", param.Name);
                    // An empty Value expression is left out, so a parameter can be written with
                    // only its Name.
                    if (!param.Value.IsEmptyString)
                        wri.WriteElementString("Value", (string)param.Value);
                });
        }

        protected override void ReadProperties2(RdlXmlReader reader, List<Parameter> element)
        {
            ReadNewItemCollection(reader, element, "Parameter", (param, read, serializer) =>
            {
                switch (read.LocalName)
                {
                    case "Name":
                        param.Name = read.ReadString();
                        break;
                    case "Value":
                        // The raw text becomes an expression through ExpressionInfo's explicit
                        // string conversion.
                        param.Value = (ExpressionInfo)read.ReadString();
                        break;
                    default:
                        // Any other child is reported as not handled by this callback.
                        return false;
                }
                return true;
            }, null, false);
        }
    }
}
