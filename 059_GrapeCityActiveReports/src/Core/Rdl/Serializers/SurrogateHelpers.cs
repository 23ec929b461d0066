/*
 * Shared plumbing for the declarative serializers: it turns a type builder's recorded attributes
 * and properties into an element serializer, and it wraps lists in a named container element.
 * Nested objects are linked by name. Prop wraps a property in a coder that, on every read and
 * write, asks the context's surrogate registry for the serializer registered under that name in
 * the context namespace. ObjectSurrogate reads each child by local name into the matching property
 * reader and writes attributes before child elements.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Rdl;
using static GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class SurrogateHelpers
    {
        /// <summary>
        /// The lookup runs inside the lambdas, so the named surrogate only has to be registered by
        /// the time data is read or written. Writing a null value, or finding no surrogate, writes
        /// nothing. Reading without a surrogate throws, so a missing registration fails on load but
        /// silently drops the value on save.
        /// </summary>
        private static ObjectCoder<TProperty> Coder<TProperty>(this SerializationContext manager, string name) => new ObjectCoder<TProperty>(
            write: (writer, item) =>
            {
                if (Equals(item, null))
                    return;
                var surrogate = manager.Surrogates.GetSurrogate(name, manager.NamespaceUri, true);
                if (surrogate == null)
                    return;
                surrogate.Write(item, writer);
            },
            read: reader =>
            {
                var surrogate = manager.Surrogates.GetSurrogate(name, manager.NamespaceUri, true);
                if (surrogate == null)
                    throw new Exception($"{name} Surrogate was not found");
                return (TProperty)surrogate.Read((RdlXmlReader)reader);
            });

        /// <summary>
        /// surrogateName lets the property name and the registry key differ; when it is omitted,
        /// name serves as both.
        /// </summary>
        public static SerializerBuilder.TypeBuilder<T> Prop<T, TProperty>(this SerializerBuilder.TypeBuilder<T> builder, string name,
            System.Linq.Expressions.Expression<Func<T, TProperty>> getter, SerializationContext manager, string surrogateName = null) where T : new()
        {
            return builder.PropContent(name, getter, manager.Coder<TProperty>(surrogateName ?? name));
        }

        public static SerializerBase Collection<T, TI>(SerializationContext manager, string elementName, NamespaceUriIdentifier namespaceUriIdentifier)
            where T : class, System.Collections.Generic.IList<TI>, new()
            where TI : class
        {
            return new ListSurrogate<T, TI>(manager, elementName, namespaceUriIdentifier);
        }

        /// <summary>
        /// Simplify coding
        /// </summary>
        public static ElementSerializer<T> BuildSurrogate<T>(this SerializerBuilder.TypeBuilder<T> builder, SerializationContext manager) where T : new()
            => new ObjectSurrogate<T>(manager, builder.ElementName, builder.Attributes, builder.Properties, builder.NamespaceUri);

        /// <summary>
        /// Writes a list as one container element holding each item in order; each item is written
        /// through WriteObject from the base class.
        /// </summary>
        class ListSurrogate<T0, T1> : CollectionSerializer<T0, T1> where T0 : class, System.Collections.Generic.IList<T1>, new() where T1 : class
        {
            readonly string _ns;
            readonly string _elementName;

            public ListSurrogate(SerializationContext manager, string elementName, NamespaceUriIdentifier namespaceUriIdentifier) : base(manager)
            {
                _elementName = elementName;
                _ns = manager.GetNamespaceUri(namespaceUriIdentifier);
            }

            public override string ElementName => _elementName;

            protected override void WriteCollection(object collection, System.Xml.XmlWriter writer)
            {
                var coll = (T0)collection;
                // An empty list writes nothing, not even an empty container element.
                if (coll.Count == 0)
                    return;
                // When the writer has no prefix bound to the namespace, the prefix dd is used.
                writer.WriteStartElement(writer.LookupPrefix(_ns) ?? "dd", ElementName, _ns);
                foreach (var item in coll)
                {
                    var item1 = (object)item;
                    WriteObject(item1, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Element serializer driven by the type builder's descriptors: attributes are plain
        /// strings, and properties are child elements with their own read and write delegates.
        /// </summary>
        class ObjectSurrogate<T0> : ElementSerializer<T0> where T0 : new()
        {
            readonly System.Collections.Generic.IReadOnlyCollection<SerializerBuilder.TypeBuilder<T0>.ComplexPropertyDescriptor<T0>> _properties;
            readonly System.Collections.Generic.Dictionary<string, Action<System.Xml.XmlReader, T0>> _propertiesPool;
            readonly System.Collections.Generic.IReadOnlyCollection<SerializerBuilder.TypeBuilder<T0>.PropertyDescriptor<T0>> _attributes;
            readonly string _namespaceUri;

            public ObjectSurrogate(SerializationContext manager, string name, System.Collections.Generic.IReadOnlyCollection<SerializerBuilder.TypeBuilder<T0>.PropertyDescriptor<T0>> attributes,
                System.Collections.Generic.IReadOnlyCollection<SerializerBuilder.TypeBuilder<T0>.ComplexPropertyDescriptor<T0>> properties, string namespaceUri) : base(manager, name)
            {
                _attributes = attributes;
                _properties = properties;
                // Indexes the property readers by element name; ToDictionary throws if two
                // properties share a name.
                _propertiesPool = properties.ToDictionary(x => x.Name, x => x.Read);
                _namespaceUri = namespaceUri;
            }

            public override string NamespaceURI
            {
                get { return this._namespaceUri; }
            }

            protected override void DeserializeValue(RdlXmlReader xmlReader, T0 element)
            {
                // Children are matched by local name only. A name with no reader returns false and
                // is left to ReadElements. After the children are read, each property whose
                // element never appeared is still passed to its reader with a null XmlReader. So
                // every descriptor runs at least once per element: if only Value was present,
                // every other property's reader is called with null.
                var specifiedProperties = new System.Collections.Generic.HashSet<string>();
                ReadElements(xmlReader, element, (e, reader, arg3) =>
                {
                    var name = reader.LocalName;
                    if (!_propertiesPool.TryGetValue(name, out var action))
                        return false;
                    action(xmlReader, element);
                    specifiedProperties.Add(name);
                    return true;
                }, ReadAttributes);
                foreach (var property in _properties)
                {
                    if (!specifiedProperties.Contains(property.Name))
                        property.Read(null, element);
                }
            }

            void ReadAttributes(T0 element, RdlXmlReader reader)
            {
                // Every attribute descriptor is set, even when the attribute is absent and
                // GetAttribute returns null.
                foreach (var attr in _attributes)
                {
                    var value = reader.GetAttribute(attr.Name);
                    attr.Set(element, value);
                }
            }

            protected override void SerializeValue(System.Xml.XmlWriter writer, T0 element)
            {
                if (writer == null)
                    throw new ArgumentNullException(nameof (writer));
                // The element is opened here and closed only after WriteAttributes has written
                // both its attributes and its child elements.
                writer.WriteStartElement(Manager.GetPrefix(writer, this.ElementNamespace), this.ElementName, this.ElementNamespace);
                WriteAttributes(writer, element);
                writer.WriteEndElement();
            }

            void WriteAttributes(System.Xml.XmlWriter writer, T0 element)
            {
                // Attributes must be written before the property loop, because an XmlWriter cannot
                // add attributes once a child element has started. Null attribute values are
                // skipped rather than written empty.
                foreach (var attr in _attributes)
                {
                    var value = attr.Get(element);
                    if (value is null)
                        continue;
                    writer.WriteAttributeString(attr.Name, value);
                }
                foreach (var prop in _properties)
                    prop.Write(writer, element);
            }
        }
    }
}
