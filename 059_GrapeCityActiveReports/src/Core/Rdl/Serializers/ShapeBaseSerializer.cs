/*
 * Shared reading and writing logic for shape report items, which RectangleSerializer builds on.
 * TryReadShapeElement gets the first chance at each child element. It tries the common report item
 * elements, then RoundingRadius, LayerName, Action and LinkToChild, and returns false so the
 * caller can try its own names. WriteContent writes the item element in a fixed order of child
 * elements and then calls WriteExtraElements, which subclasses override to add their own trailing
 * elements.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal abstract class ShapeBaseSerializer<T> : ReportItemSerializerBase<T> where T : ShapeBase, new()
    {
        protected ShapeBaseSerializer(SerializationContext manager, string elementName) : base(manager, elementName)
        {
        }

        /// <summary>
        /// Returns true when the current element was consumed. Common report item elements take
        /// precedence over the shape-specific names because ReadXmlReportItemCommon is asked first.
        /// </summary>
        protected static bool TryReadShapeElement(T output, RdlXmlReader innerReader, ElementSerializer<T> ser)
        {
            if (ReadXmlReportItemCommon(innerReader, output, ser))
                return true;

            switch (innerReader.LocalName)
            {
                case nameof(ShapeBase.RoundingRadius):
                    // RoundingRadius is filled in place on the object the shape already holds, not
                    // assigned a new one.
                    ReadRoundingRadius(innerReader, output.RoundingRadius, ser);
                    return true;
            }

            switch (innerReader.LocalName)
            {
                case nameof(ShapeBase.LayerName):
                    output.LayerName = innerReader.ReadString();
                    break;
                case nameof(ShapeBase.Action):
                    output.Action = ser.ReadChildByType<Action>(innerReader);
                    break;
                case nameof(ShapeBase.LinkToChild):
                    output.LinkToChild = innerReader.ReadString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the RoundingRadius children through the caller's ReadBaseProperties. Each
        /// recognised corner, or Default, is read as an expression into parent, and any other name
        /// returns false.
        /// </summary>
        private static void ReadRoundingRadius(RdlXmlReader reader, RoundingRadius parent, ElementSerializer<T> ser)
        {
            ser.ReadBaseProperties(reader, parent, (o, r, s) =>
            {
                switch (reader.LocalName)
                {
                    case nameof(RoundingRadius.TopLeft):
                        parent.TopLeft = ReadExpression(r);
                        break;
                    case nameof(RoundingRadius.TopRight):
                        parent.TopRight = ReadExpression(r);
                        break;
                    case nameof(RoundingRadius.Default):
                        parent.Default = ReadExpression(r);
                        break;
                    case nameof(RoundingRadius.BottomLeft):
                        parent.BottomLeft = ReadExpression(r);
                        break;
                    case nameof(RoundingRadius.BottomRight):
                        parent.BottomRight = ReadExpression(r);
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        /// <summary>
        /// Writes in this order: the Name attribute, the base class properties, Action, Custom when
        /// its InnerXML is non-empty, and DataElementName only when it is non-empty and differs
        /// from Name. Next come DataElementOutput and Label when they are not at their defaults,
        /// then LinkToChild, and RoundingRadius when any of its five entries is set. ToolTip and
        /// the subclass elements come last. For example, a DataElementName equal to Name is left
        /// out.
        /// </summary>
        protected override void WriteContent(XmlWriter writer, T instance)
        {
            // Serialize StartElement
            writer.WriteStartElement(this.ElementName);
            writer.WriteAttributeString(nameof(instance.Name), instance.Name);

            // Serialize base class properties
            WriteBaseClassProperties(writer, instance);

            // We pull out the properties that need to be output in a specific order. 
            // Action
            this.WriteChild(instance.Action, nameof(instance.Action), writer);
            // Custom
            if (instance.Custom.InnerXML.Length > 0)
                this.WriteChild(instance.Custom, "Custom", writer);
            // DataElementName
            if (instance.DataElementName.Length > 0 && instance.DataElementName != instance.Name)
                writer.WriteElementString(nameof(instance.DataElementName), instance.DataElementName);
            // DataElementOutput
            if (instance.DataElementOutput != Manager.Defaults.DataElementOutputDefault)
                writer.WriteElementString(nameof(instance.DataElementOutput), instance.DataElementOutput.ToString());
            // Label
            if (instance.Label != null && instance.Label != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(instance.Label), (string)instance.Label);
            // LinkToChild
            if (instance.LinkToChild.Length > 0)
                writer.WriteElementString(nameof(instance.LinkToChild), instance.LinkToChild);
            // RoundingRadius
            if (instance.RoundingRadius.Default != ExpressionInfo.EmptyString 
                || instance.RoundingRadius.TopLeft != ExpressionInfo.EmptyString 
                || instance.RoundingRadius.TopRight != ExpressionInfo.EmptyString 
                || instance.RoundingRadius.BottomLeft != ExpressionInfo.EmptyString 
                || instance.RoundingRadius.BottomRight != ExpressionInfo.EmptyString)
                WriteRoundingRadius(instance.RoundingRadius, writer);
            // ToolTip
            WriteExpressionElementIfNecessary(writer, nameof(instance.ToolTip), instance.ToolTip, IsNotNullOrEmpty);
            // Now write the remaining custom items that go in the item
            WriteExtraElements(writer, instance);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Subclasses override this to append elements inside the item element. It runs after
        /// ToolTip and before the closing tag.
        /// </summary>
        protected virtual void WriteExtraElements(XmlWriter writer, T instance)
        {
            // Default implementation; does nothing.
        }

        /// <summary>
        /// Only non-empty entries are written, always in the order Default, TopLeft, TopRight,
        /// BottomLeft, BottomRight, while ReadRoundingRadius accepts them in any order. The start
        /// tag goes through WriteDDStartElement with Manager.
        /// </summary>
        private void WriteRoundingRadius(RoundingRadius radius, XmlWriter writer)
        {
            WriterExtensions.WriteDDStartElement(writer, nameof(RoundingRadius), Manager);
            if (radius.Default != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(radius.Default), (string)radius.Default);
            if (radius.TopLeft != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(radius.TopLeft), (string)radius.TopLeft);
            if (radius.TopRight != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(radius.TopRight), (string)radius.TopRight);
            if (radius.BottomLeft != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(radius.BottomLeft), (string)radius.BottomLeft);
            if (radius.BottomRight != ExpressionInfo.EmptyString)
                writer.WriteElementString(nameof(radius.BottomRight), (string)radius.BottomRight);
            writer.WriteEndElement();
        }
    }
}
