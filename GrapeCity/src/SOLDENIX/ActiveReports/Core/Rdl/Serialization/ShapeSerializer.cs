/*
 * Reads and writes a Shape report item. Reading goes through ReadItemProperties with
 * ReadShapeProperty as the per-element callback, which first offers each element to the common
 * report item reader and only then handles ShapeStyle and AccessibleDescription. Writing adds
 * these two elements after the common item content.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region ShapeSerializer Class
    internal sealed class ShapeSerializer : ReportItemSerializer<Shape>
    { 
        public ShapeSerializer(RdlSerializationContext manager) : 
            base(manager, "Shape") 
        { 
        }

        protected override void WriteExtraElements(XmlWriter writer, Shape shape)
        { 
            WriterExtensions.WriteDDStartElement(writer, "ShapeStyle", Manager2);
            // ShapeStyle is always written, even when its expression is empty.
            writer.WriteString((string)shape.ShapeStyle);
            writer.WriteEndElement();
            // AccessibleDescription is written only when the IsNotNullOrEmptyExpression predicate
            // passes.
            WriteValue(writer, "AccessibleDescription", shape.AccessibleDescription, new System.Predicate<ExpressionInfo>[]{(IsNotNullOrEmptyExpression)});
        } 

        protected override void ReadProperties2(RdlXmlReader reader, Shape shape)
        { 
            ReadItemProperties(reader, shape, (Func<Shape, RdlXmlReader, ReportElementSerializer<Shape>, bool>)ReadShapeProperty, (Action<Shape, RdlXmlReader>)ReadReportItemName);
        } 

        private static bool ReadShapeProperty(Shape shape, RdlXmlReader reader, ReportElementSerializer<Shape> serializer)
        { 
            // Common report item elements are checked first; a true result means the element was
            // already consumed.
            if (ReportItemSerializer<Shape>.ReadReportItemElement(shape, reader, serializer))
        {
                return true;
            } 

            string elementName = reader.LocalName;

            switch (elementName)
            { 
                case "ShapeStyle":
                    shape.ShapeStyle = ReadExpression(reader);
                    return true;
            } 
            switch (elementName)
            { 
                case "AccessibleDescription":
                    shape.AccessibleDescription = ReadExpression(reader);
                    break;
                default:
                    // False leaves an unrecognized element for ReadItemProperties to deal with.
                    return false;
            } 
            return true;
        } 
    } 

    #endregion
} 
