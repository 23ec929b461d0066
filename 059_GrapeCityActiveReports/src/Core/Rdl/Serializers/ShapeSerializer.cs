/*
 * Reads and writes a Shape report item, adding ShapeStyle and AccessibleDescription to what the
 * shared shape serializer base handles. On read, each child element is offered first to the base's
 * shape element reader, then to the two properties handled here, and anything still unmatched goes
 * to HandleUnknownElement. On write, these two elements are added after whatever the base writes.
 */
using System;
using System.Linq.Expressions;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class ShapeSerializer : ShapeBaseSerializer<GrapeCity.ActiveReports.PageReportModel.Shape>
    {
        public ShapeSerializer(ImportManager manager)
            : base(manager, "Shape")
        {
        }

        protected override void WriteExtraElements(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.Shape shape)
        {
            WriterExtensions.WriteDDStartElement(writer, "ShapeStyle", Manager);
            // ShapeStyle is always written, as the text of its expression.
            writer.WriteString((string) shape.ShapeStyle);
            writer.WriteEndElement();
            // AccessibleDescription is left out when it is an empty expression.
            ElementReader<GrapeCity.ActiveReports.PageReportModel.Shape>.WriteOptionalElement<ExpressionInfo>(writer, "AccessibleDescription", shape.AccessibleDescription, new Predicate<ExpressionInfo>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Shape>.IsEmptyExpression });
        }

        protected override void ReadProperties(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.Shape shape)
        {
            base.ReadComplexElement<GrapeCity.ActiveReports.PageReportModel.Shape>(reader, shape, TryReadShapeProperty, ElementReader<GrapeCity.ActiveReports.PageReportModel.Shape>.HandleUnknownElement);
        }

        private static bool TryReadShapeProperty(GrapeCity.ActiveReports.PageReportModel.Shape shape, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Shape> serializer)
        {
            String localName;

            // Elements common to all shapes are tried before the ones specific to Shape.
            if (ShapeBaseSerializer<GrapeCity.ActiveReports.PageReportModel.Shape>.TryReadShapeElement(shape, reader, serializer))
            {
                return true;
            }

            localName = reader.LocalName;
            if (localName == "ShapeStyle")
            {
                shape.ShapeStyle = ReadExpression(reader);
                return true;
            }

            switch (localName)
            {
                case "AccessibleDescription":
                    shape.AccessibleDescription = ReadExpression(reader);
                    break;
                default:
                    // Returning false leaves the element to the unknown-element handler passed in
                    // ReadProperties.
                    return false;
            }

            return true;
        }
    }
}
