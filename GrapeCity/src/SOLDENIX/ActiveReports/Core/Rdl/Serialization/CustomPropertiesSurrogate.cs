/*
 * Reads and writes the CustomProperties element of report XML as a collection of name/value
 * definitions. On read, it takes over a collection left on top of the context stack, or else
 * creates a new one. It then scans child elements and turns each CustomProperty into a definition
 * whose value becomes an expression; entries without a name are dropped. On write, any enumerable
 * input becomes one CustomProperties element in the context namespace, with a Name and a Value
 * child per item.
 */
using System;
using System.Collections;
using System.Xml;

using GrapeCity.ActiveReports.PageReportModel;

using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class CustomPropertiesSurrogate : ObjectSerializer
    {
        public CustomPropertiesSurrogate( RdlSerializationContext manager ) : base( manager ) { }

        protected override object ReadCore( RdlXmlReader reader )
        {
            IList properties = null;

            // The stack is checked for an entry before peeking. Only a
            // CustomPropertyDefinitionCollection on top is taken over; any other object stays on
            // the stack and a new collection is used.
            if ( Manager2.Context.Count > 0 )
            {
                properties = Manager2.Context.Peek() as CustomPropertyDefinitionCollection;
            }

            if ( properties == null )
            {
                properties = new CustomPropertyDefinitionCollection();
            }
            else
            {
                // The peeked collection is popped, so this read consumes it and appends the parsed
                // entries to it instead of to a fresh collection.
                Manager2.Context.Pop();
            }

            // An empty element such as <CustomProperties/> returns the collection unchanged.
            if ( !reader.IsEmptyElement )
            {
                // The loop stops at the end tag whose local name equals ElementName. Other child
                // elements are not skipped, so the reader walks through their content.
                while ( reader.Read() )
                {
                    string text = reader.LocalName;
                    if ( reader.NodeType == XmlNodeType.Element )
                    {
                        if ( string.Equals( text, "CustomProperty" ) )
                        {
                            CustomPropertyDefinition exception = ReadCustomProperty( reader );
                            // A null result means the entry had no name, and it is not added.
                            if ( exception != null )
                            {
                                properties.Add( exception );
                            }
                        }
                    }
                    else if ( reader.NodeType == XmlNodeType.EndElement && ElementName == text )
                    {
                        break;
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Consumes input up to the CustomProperty end tag and reads Name and Value as text,
        /// skipping any other child. If Name or Value repeats, the last one wins. For example, Name
        /// "A" and Value "=1" yield a definition named A with ExpressionInfo.FromString("=1").
        /// </summary>
        private CustomPropertyDefinition ReadCustomProperty( RdlXmlReader reader )
        {
            string name = "";
            string value = "";

            while ( reader.Read() )
            {
                string localName = reader.LocalName;
                if ( reader.NodeType == XmlNodeType.Element )
                {
                    switch ( localName )
                    {
                        case "Name":
                            name = reader.ReadString();
                            break;
                        case "Value":
                            value = reader.ReadString();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if ( reader.NodeType == XmlNodeType.EndElement && "CustomProperty" == localName )
                {
                    break;
                }
            }

            // A missing or empty Name makes the whole entry null, whatever its Value.
            if ( string.IsNullOrEmpty( name ) )
            {
                return null;
            }

            // Ensures ExpressionInfo.FromString never receives null; an absent Value becomes the
            // empty string.
            if ( value == null )
            {
                value = "";
            }

            return new CustomPropertyDefinition( name, ExpressionInfo.FromString( value ) );
        }

        protected override void WriteCore( object value, XmlWriter writer )
        {
            // Input that is not enumerable writes nothing at all, not even an empty
            // CustomProperties element.
            IEnumerable enumerable = value as IEnumerable;
            if ( enumerable == null )
            {
                return;
            }

            writer.WriteStartElement( ElementName, Manager2.NamespaceUri );
            // Each item is cast to CustomPropertyDefinition as the loop enumerates.
            foreach ( CustomPropertyDefinition item in enumerable )
            {
                writer.WriteStartElement( "CustomProperty" );
                writer.WriteElementString( "Name", item.Name );
                // The expression is written through ToString, the text form that the reader passes
                // back to ExpressionInfo.FromString.
                writer.WriteElementString( "Value", item.Value.ToString() );
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public override Type ObjectType => typeof( CustomPropertyDefinitionCollection );

        public override string ElementName => "CustomProperties";
    }
}
