/*
 * Reads and writes the CustomProperties element as a list of name/value pairs, where each value is
 * parsed as an expression. On read, a CustomPropertyDefinitionCollection on top of the shared
 * Manager.Context stack is taken over and filled, so a caller can supply the target collection;
 * otherwise a new collection is made. Each CustomProperty child is read by ReadCustomProperty, and
 * entries without a name are dropped. On write, a value that is empty or of another type produces
 * no output.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class CustomPropertiesSerializer : SerializerBase
    {
        public CustomPropertiesSerializer(SerializationContext manager) : base(manager)
        {
        }

        protected override object ReadElement(RdlXmlReader reader)
        {
            IList result = null;
            // A collection on top of the context stack is popped here, so the caller must push it
            // just before this read. A top item of any other type stays on the stack untouched.
            if (Manager.Context.Count > 0)
                result = Manager.Context.Peek() as CustomPropertyDefinitionCollection;
            if (result == null)
                result = new CustomPropertyDefinitionCollection();
            else
                Manager.Context.Pop();
            // A self-closing <CustomProperties/> has no end tag, so without this return the loop
            // below would read past the element.
            if (reader.IsEmptyElement)
            {
                return result;
            }

            while (reader.Read())
            {
                string pLocalName = reader.LocalName;

                // Only elements named CustomProperty are read. Other nodes are stepped over one at
                // a time until the closing tag that matches ElementName.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (string.Equals(pLocalName, "CustomProperty"))
                    {
                        var definition = ReadCustomProperty(reader);

                        if (definition != null)
                        {
                            result.Add(definition);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && ElementName == pLocalName)
                {
                    break;
                }
            }

            return result;
        }

        private CustomPropertyDefinition ReadCustomProperty(RdlXmlReader reader)
        {
            // Both values start empty. A property with a missing or blank Name therefore yields
            // null and is not added, while a missing Value becomes an empty expression string.
            string pName = string.Empty;
            string pValue = string.Empty;
            while (reader.Read())
            {
                string localName = reader.LocalName;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (localName)
                    {
                        case nameof(CustomPropertyDefinition.Name):
                            pName = reader.ReadString();
                            break;

                        case nameof(CustomPropertyDefinition.Value):
                            pValue = reader.ReadString();
                            break;

                        default:
                            // Unknown children are skipped whole, so their inner text cannot be
                            // taken as Name or Value.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && "CustomProperty" == localName)
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(pName))
            {
                return null;
            }
            if (pValue == null)
            {
                pValue = string.Empty;
            }
            // The Value text goes through ExpressionInfo.FromString, so it is stored as an
            // expression whether it holds a constant or a formula.
            return new CustomPropertyDefinition(pName, ExpressionInfo.FromString(pValue));
        }

        protected override void WriteElement(object value, XmlWriter writer)
        {
            // An empty collection writes no element at all, not even an empty CustomProperties
            // tag.
            if (!(value is CustomPropertyDefinitionCollection customPropertyDefinitions) ||
                !customPropertyDefinitions.Any())
            {
                return;
            }

            // Only the outer element is given Manager.NamespaceUri. The inner elements are written
            // without a namespace argument.
            writer.WriteStartElement(ElementName, Manager.NamespaceUri);
            foreach (CustomPropertyDefinition item in customPropertyDefinitions)
            {
                writer.WriteStartElement("CustomProperty");
                writer.WriteElementString(nameof(CustomPropertyDefinition.Name), item.Name);
                // Value.ToString() writes the expression back as text, which is the form
                // ExpressionInfo.FromString parses on read.
                writer.WriteElementString(nameof(CustomPropertyDefinition.Value), item.Value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public override Type ObjectType => typeof(CustomPropertyDefinitionCollection);

        public override string ElementName => "CustomProperties";
    }
}
