/*
 * Builds a serializer for RDL elements of type T0 from a fluent list of attribute and
 * child-element mappings. Each Attr or Prop call compiles its getter expression into a getter
 * delegate and a setter, pairs them with a coder and appends a descriptor. End hands back a
 * factory that, given an RdlSerializationContext, creates a ComplexElementSerializer over the same
 * descriptor lists. Writing emits the start element, then the attributes, then each property in
 * registration order. Reading dispatches child elements by local name, then calls Read with a null
 * reader for every property that never appeared, so its coder can apply a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class ElementMapBuilder<T0> where T0 : new()
    {
        private readonly string itemName;
        private readonly NamespaceUriIdentifier namespaceUriIdentifier;
        /// <summary>
        /// Registration order is write order, and names must be unique because the serializer
        /// builds a name-keyed dictionary from this list.
        /// </summary>
        private readonly List<ElementDescriptor<T0>> properties = new List<ElementDescriptor<T0>>();
        /// <summary>
        /// Attributes are written in this order, before any child element.
        /// </summary>
        private readonly List<AttributeDescriptor<T0>> attributes = new List<AttributeDescriptor<T0>>();
        public ElementMapBuilder(string itemName, NamespaceUriIdentifier namespaceUriIdentifier)
        {
            this.itemName = itemName;
            this.namespaceUriIdentifier = namespaceUriIdentifier;
        }
        /// <summary>
        /// The getter must be a plain member access, such as x =&gt; x.Name or x =&gt; x.A.Name,
        /// because ConvertToSetter casts its body to MemberExpression.
        /// </summary>
        public ElementMapBuilder<T0> Attr<TProperty>(string name, System.Linq.Expressions.Expression<Func<T0, TProperty>> getter, PropertyCoders.Coder<TProperty> coder)
        {
            var getterFn = getter.Compile();
            var setterFn = getter.ConvertToSetter();
            attributes.Add(new AttributeDescriptor<T0>(name, obj =>
                coder.Encode(getterFn(obj)),
            (obj, value) =>
            {
                var decodedValue = coder.Decode(value);
                setterFn(obj, decodedValue);
            }));
            return this;
        }
        public ElementMapBuilder<T0> Prop<TProperty>(System.Linq.Expressions.Expression<Func<T0, TProperty>> getter, PropertyCoders.Coder<TProperty> coder)
        {
            // The element name is the accessed member's name, so x => x.Width maps to an element
            // called Width.
            return Prop(getter.GetPropertyName(), getter, coder);
        }
        public ElementMapBuilder<T0> Prop<TProperty>(string name, System.Linq.Expressions.Expression<Func<T0, TProperty>> getter, PropertyCoders.Coder<TProperty> coder)
        {
            var getterFn = getter.Compile();
            var setterFn = getter.ConvertToSetter();
            properties.Add(new ElementDescriptor<T0>(name,
                (writeContext, obj) =>
                {
                    var value = coder.Encode(getterFn(obj));
                    // An encoded value equal to PropertyCoders.Nothing means the element is left
                    // out entirely.
                    if (value != PropertyCoders.Nothing)
                    {
                        // Only for the Ar2022 or Ar2023_08 namespaces, and only while the manager
                        // reports IsArNamespace, is the element written with the writer's current
                        // namespace; every other case goes through WriteDDElementString with the
                        // manager.
                        if (namespaceUriIdentifier is NamespaceUriIdentifier.Ar2022 or NamespaceUriIdentifier.Ar2023_08 &&
                            writeContext.Manager.IsArNamespace)
                        {
                            writeContext.Writer.WriteElementString(name, value);
                        }
                        else
                        {
                            WriterExtensions.WriteDDElementString(writeContext.Writer, name, value, writeContext.Manager);
                        }
                    }
                }, (reader, obj) =>
                {
                    // The reader is null when the element was absent from the input; then Decode
                    // receives null and the setter still runs, so the property is always assigned.
                    var value = reader?.ReadString();
                    var decodedValue = coder.Decode(value);
                    setterFn(obj, decodedValue);
                }));
            return this;
        }
        public ElementMapBuilder<T0> Prop<TProperty>(string name, System.Linq.Expressions.Expression<Func<T0, TProperty>> getter, PropertyCoders.ObjectCoder<TProperty> coder)
        {
            var getterFn = getter.Compile();
            var setterFn = getter.ConvertToSetter();
            properties.Add(new ElementDescriptor<T0>(name, (context, obj) =>
            {
                var value = getterFn(obj);
                coder.Write(context, value);
            }, (reader, obj) =>
            {
                // Unlike the string-coded overload, an absent element leaves the property at
                // whatever value the new object already holds.
                if (reader == null)
                {
                    return;
                }

                TProperty value = coder.Read(reader);
                setterFn(obj, value);
            }));
            return this;
        }
        public ElementMapBuilder<T0> Prop<TItem>(string name, System.Linq.Expressions.Expression<Func<T0, TItem>> getter, TItem defaultValue)
            where TItem : struct, Enum
        {
            // Wraps the default in an enum coder, e.g. Prop("Direction", x => x.Direction,
            // Direction.LTR) would pass Direction.LTR to PropertyCoders.Enum.
            return Prop(name, getter, PropertyCoders.Enum(defaultValue));
        }
        public ElementMapBuilder<T0> Prop(string name, System.Linq.Expressions.Expression<Func<T0, Length>> getter, Length defaultValue)
        {
            return Prop(name, getter, PropertyCoders.OptionalLength(defaultValue));
        }
        public ElementMapBuilder<T0> Prop(System.Linq.Expressions.Expression<Func<T0, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>> getter, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo defaultValue)
        {
            // The element name comes from the getter, as in the name-less Prop overload.
            return Prop(getter, PropertyCoders.Default(PropertyCoders.Expression, defaultValue));
        }
        public ElementMapBuilder<T0> Prop(string name, System.Linq.Expressions.Expression<Func<T0, string>> getter)
        {
            return Prop(name, getter, PropertyCoders.OptionalString);
        }
        public ElementMapBuilder<T0> Prop(string name, System.Linq.Expressions.Expression<Func<T0, bool>> getter, bool defaultValue)
        {
            return Prop(name, getter, PropertyCoders.Bool(defaultValue));
        }
        public ElementMapBuilder<T0> Attr(string name, System.Linq.Expressions.Expression<Func<T0, string>> getter)
        {
            return Attr(name, getter, PropertyCoders.OptionalString);
        }
        /// <summary>
        /// Each call of the returned factory creates a separate serializer for the given context.
        /// </summary>
        public Func<RdlSerializationContext, ReportElementSerializer<T0>> End() => CreateSerializer;

        /// <summary>
        /// The descriptor lists are passed by reference, so registrations made after a serializer
        /// exists reach its write loop but not its readers dictionary.
        /// </summary>
        private ReportElementSerializer<T0> CreateSerializer(RdlSerializationContext manager) => new ComplexElementSerializer<T0>(manager, itemName, attributes, properties, namespaceUriIdentifier);

        private record AttributeDescriptor<T1>(string Name, Func<T1, string> Get, Action<T1, string> Set) where T1 : new();
        private record ElementDescriptor<T1>(string Name, Action<PropertyCoders.IWriteContext, T1> Write, Action<RdlXmlReader, T1> Read) where T1 : new();

        private class ComplexElementSerializer<T1> : ReportElementSerializer<T1> where T1 : new()
        {
            private readonly List<ElementDescriptor<T1>> properties;
            private readonly Dictionary<string, Action<RdlXmlReader, T1>> readers;
            private readonly List<AttributeDescriptor<T1>> attributes;
            private readonly string elementNamespace;
            public ComplexElementSerializer(RdlSerializationContext manager, string name, List<AttributeDescriptor<T1>> attributes, List<ElementDescriptor<T1>> properties,
                NamespaceUriIdentifier namespaceUriIdentifier) : base(manager, name)
            {
                this.attributes = attributes;
                this.properties = properties;
                // ToDictionary throws if two properties share a name, so duplicates fail when the
                // serializer is created rather than during reading.
                readers = properties.ToDictionary(x => x.Name, x => x.Read);
                // The namespace URI is resolved once per serializer from its context.
                elementNamespace = manager.GetNamespaceUri(namespaceUriIdentifier);
            }

            public override string ElementNamespace => elementNamespace;

            protected override void ReadProperties2(RdlXmlReader xmlReader, T1 element)
            {
                // Records which element names were actually read so the pass after
                // ReadItemProperties can tell absent properties apart.
                var specifiedProperties = new HashSet<string>();
                this.ReadItemProperties(xmlReader, element, (item, reader, serializer) =>
                {
                    string name = reader.LocalName;
                    // Returning false reports the child element back to ReadItemProperties as
                    // unmatched.
                    if (!readers.TryGetValue(name, out var read))
                        return false;
                    read(xmlReader, element);
                    specifiedProperties.Add(name);
                    return true;
                }, ReadAttributes);

                // Second pass: every property not seen gets Read(null, element), letting its coder
                // supply a default or leave the value untouched.
                foreach (var item in properties)
                {
                    if (!specifiedProperties.Contains(item.Name))
                        item.Read(null, element);
                }
            }

            private void ReadAttributes(T1 element, RdlXmlReader reader)
            {
                // Deserialize and initialize attributes:
                foreach (var prop in attributes)
                {
                    // A missing attribute is decoded from the PropertyCoders.Nothing sentinel,
                    // mirroring how such attributes are skipped on write.
                    var value = reader.GetAttribute(prop.Name) ?? PropertyCoders.Nothing;
                    prop.Set(element, value);
                }
            }

            protected override void WriteProperties2(XmlWriter writer, T1 element)
            {
                if (writer == null)
                {
                    throw new ArgumentNullException(nameof(writer));
                }

                var xmlWriter = writer;
                // The prefix is looked up from the context so the element is bound to the
                // namespace resolved in the constructor.
                xmlWriter.WriteStartElement(
                    Manager2.GetPrefix(writer, ElementNamespace),
                    ElementName,
                    ElementNamespace);
                WriteContent(writer, element);
                xmlWriter.WriteEndElement();
            }

            private void WriteContent(XmlWriter writer, T1 element)
            {
                // Serialize attributes:
                foreach (var prop in attributes)
                {
                    var value = prop.Get(element);
                    // Attributes whose encoded value equals the Nothing sentinel are omitted,
                    // matching how ReadAttributes maps missing attributes.
                    if (value != PropertyCoders.Nothing)
                    {
                        writer.WriteAttributeString(prop.Name, value);
                    }
                }
                foreach (var prop in properties)
                {
                    // Every property gets a fresh WriteContext that carries both the writer and
                    // the context, which the coders need for namespace decisions.
                    prop.Write(new WriteContext(writer, Manager2), element);
                }
            }

            internal record WriteContext(XmlWriter Writer, RdlSerializationContext Manager) : PropertyCoders.IWriteContext;
        }
    }
}
