/*
 * Builds XML serializers declaratively. Type<T> starts a TypeBuilder that collects two lists of
 * descriptors: attribute descriptors that map a member to a string through a Coder, and element
 * descriptors that pair a write delegate with a read delegate. The static helpers create
 * ObjectCoder instances for polymorphic items, lists of expressions and collections. Each fluent
 * call turns a member expression into a getter and setter and appends one descriptor, so list
 * order follows call order. All read delegates share one forward-only XmlReader, so each must
 * leave it where the next Read can continue.
 */
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using static GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml
{
    public static class SerializerBuilder
    {
        /// <summary>
        /// Entry point for a type description. Passing a non-null version adds a fixed "version"
        /// attribute before any other attribute.
        /// </summary>
        public static TypeBuilder<T> Type<T>(string itemName, string namespaceUri, string version = null) where T : new()
        {
            return new TypeBuilder<T>(itemName, namespaceUri, version);
        }

        /// <summary>
        /// Chooses among several item serializers: by runtime type on write, and by element name
        /// plus namespace on read. When several match, the first in the array wins.
        /// </summary>
        public static ObjectCoder<TBaseItem> Switch<TBaseItem>(params IXmlItemSerializer[] itemSerializer)
        {
            return new ObjectCoder<TBaseItem>(
                write: (context, item) =>
                {
                    if (item is null)
                        return;

                    // The match is on the exact runtime type, not assignability. A subclass that
                    // has no serializer of its own is skipped silently, and nothing is written for
                    // it.
                    var type = item.GetType();
                    var serializer = itemSerializer.FirstOrDefault(x => x.ObjectType == type);

                    if (serializer is null)
                        return;

                    serializer.Write(context, item);
                },
                read: reader =>
                {
                    var localName = reader.LocalName;
                    var namespaceUri = reader.NamespaceURI;
                    // Both the local name and the namespace must match. An element with the right
                    // name in another namespace counts as unknown.
                    var serializer = itemSerializer.FirstOrDefault(x => x.ElementName == localName && x.Namespace == namespaceUri);

                    // An unrecognised element yields default, which is null for reference types.
                    // The reader is not advanced here, so skipping the element is left to the
                    // caller.
                    if (serializer is null)
                        return default;

                    return (TBaseItem)serializer.Read(reader);
                });
        }

        /// <summary>
        /// Writes each expression as a sibling element named elementName, with no wrapper. On read,
        /// it is called while positioned on the wrapper element and collects every child with that
        /// name.
        /// </summary>
        public static ObjectCoder<IList<ExpressionInfo>>
            Expressions(string elementName)
        {
            return new ObjectCoder<IList<ExpressionInfo>>
            (
                write: (context, items) =>
                {
                    if (items is null) return;

                    foreach (var item in items)
                    {
                        context.WriteElementString(elementName, item);
                    }
                },
                read: reader =>
                {
                    // A self-closing wrapper has no end tag, so the loop below would never meet
                    // its EndElement. It therefore returns at once.
                    if (reader.IsEmptyElement)
                        return new List<ExpressionInfo>();

                    var list = new List<ExpressionInfo>();
                    var localName = reader.LocalName;

                    // Example: for <Wrap><E>a</E><X/><E>b</E></Wrap> with elementName "E", the
                    // loop adds "a" and "b", ignores X, and stops on </Wrap>.
                    while (true)
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementName)
                            list.Add(reader.ReadString());

                        // The loop stops at the end tag whose name matches the wrapper captured
                        // above, or when the stream runs out. A malformed document therefore ends
                        // the list rather than throwing here.
                        if (!reader.Read() || reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
                            break;
                    }

                    return list;
                }
            );
        }

        /// <summary>
        /// Items have no element name of their own here. Every element node met from the current
        /// position onward, including the current one, is handed to itemSerializer.Read.
        /// </summary>
        public static ObjectCoder<ICollection<TItem>> Collection<TItem>(ObjectCoder<TItem> itemSerializer)
        {
            return new ObjectCoder<ICollection<TItem>>(
                write: (context, items) =>
                {
                    if (items is null)
                        return;

                    foreach (var item in items)
                        itemSerializer.Write(context, item);

                },
                read: reader =>
                {
                    // The empty result is a zero-length array. As an ICollection it is fixed-size,
                    // so calling Add on it throws NotSupportedException.
                    if (reader.IsEmptyElement)
                        return Array.Empty<TItem>();

                    var collection = new List<TItem>();
                    var localName = reader.LocalName;

                    while (true)
                    {
                        // itemSerializer.Read may move the reader. The Read below then continues
                        // from wherever the item reader stopped.
                        if (reader.NodeType == XmlNodeType.Element)
                            collection.Add(itemSerializer.Read(reader));

                        // Only the end tag carrying the starting element's local name ends the
                        // loop. End tags of the items themselves are stepped over.
                        if (!reader.Read() || reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
                            break;
                    }

                    return collection;
                });

        }

        /// <summary>
        /// Unlike the ObjectCoder overload, this variant first steps off the wrapper onto its first
        /// child element, then reads items until any end tag.
        /// </summary>
        public static ObjectCoder<ICollection<TItem>> Collection<TItem>(IXmlItemSerializer itemSerializer)
        {
            return new ObjectCoder<ICollection<TItem>>(
                write: (context, items) =>
                {
                    if (items is null)
                        return;

                    foreach (var item in items)
                        itemSerializer.Write(context, item);
                },
                read: reader =>
                {
                    // Same rule as above: an empty wrapper yields a fixed-size zero-length array.
                    if (reader.IsEmptyElement)
                        return Array.Empty<TItem>();

                    var collection = new List<TItem>();
                    // The empty body makes this a skip loop. It advances at least once, passing
                    // the wrapper start and any whitespace or text, until it reaches an element.
                    do
                    {
                    } while (reader.Read() && reader.NodeType != XmlNodeType.Element);

                    var localName = reader.LocalName;
                    while (true)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                            collection.Add((TItem)itemSerializer.Read(reader));
                        // Any EndElement stops the loop, not only the wrapper's. Each item reader
                        // must therefore consume its own end tag, so that the next end tag seen is
                        // the wrapper's.
                        if (!reader.Read() || reader.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                    return collection;
                });
        }

        /// <summary>
        /// Same reading steps as the previous overload, but it fills a caller-chosen collection
        /// type instead of a List.
        /// </summary>
        internal static ObjectCoder<ICollection<TItem>> Collection<TCollection, TItem>(IXmlItemSerializer itemSerializer)
            where TCollection : ICollection<TItem>, new()
        {
            return new ObjectCoder<ICollection<TItem>>(
                write: (context, items) =>
                {
                    if (items is null)
                        return;

                    foreach (var item in items)
                        itemSerializer.Write(context, item);
                },
                read: reader =>
                {
                    if (reader.IsEmptyElement)
                        return Array.Empty<TItem>();

                    // The new() constraint allows the concrete collection to be built here. The
                    // empty-element branch still returns an array, not a TCollection.
                    TCollection collection = new();
                    do
                    {
                    } while (reader.Read() && reader.NodeType != XmlNodeType.Element);

                    var localName = reader.LocalName;
                    while (true)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                            collection.Add((TItem)itemSerializer.Read(reader));
                        if (!reader.Read() || reader.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                    return collection;
                });
        }

        /// <summary>
        /// Fluent description of how one object type maps to XML: its element name, namespace,
        /// attributes and child elements.
        /// </summary>
        public sealed class TypeBuilder<TObject> where TObject : new()
        {
            /// <summary>
            /// Element descriptors, written and read in the order they were added.
            /// </summary>
            private readonly List<ComplexPropertyDescriptor<TObject>> _properties = new();
            /// <summary>
            /// Attribute descriptors, each converting a member to and from a single string.
            /// </summary>
            private readonly List<PropertyDescriptor<TObject>> _attributes = new();

            internal TypeBuilder(string itemName, string namespaceUri, string version)
            {
                ElementName = itemName;
                NamespaceUri = namespaceUri;
                // The version attribute has a constant getter and no setter, so on read its value
                // is ignored through the no-op default setter.
                if (version != null)
                {
                    _attributes.Add(
                        new PropertyDescriptor<TObject>(
                            "version",
                            o => version
                        )
                    );
                }
            }

            internal string ElementName { get; }
            internal string NamespaceUri { get; }

            /// <summary>
            /// Read-only views over the two lists, so callers cannot add descriptors without going
            /// through the fluent methods.
            /// </summary>
            internal IReadOnlyCollection<PropertyDescriptor<TObject>> Attributes => _attributes;
            internal IReadOnlyCollection<ComplexPropertyDescriptor<TObject>> Properties => _properties;

            /// <summary>
            /// The same lambda provides both accessors. ConvertToGetter and ConvertToSetter derive
            /// them from the member expression, so the expression must name a settable member.
            /// </summary>
            public TypeBuilder<TObject> Attr<TProperty>(string name, System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter, Coder<TProperty> coder)
            {
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();
                _attributes.Add(
                    new PropertyDescriptor<TObject>(
                        name,
                        obj => coder.Encode(getterFn(obj)),
                        (obj, value) =>
                        {
                            TProperty result = coder.Decode(value);
                            setterFn(obj, result);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// The element name is taken from the member's name through GetPropertyName.
            /// </summary>
            public TypeBuilder<TObject> Prop<TProperty>(System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter, Coder<TProperty> coder)
            {
                return Prop(getter.GetPropertyName(), getter, coder);
            }

            /// <summary>
            /// Simple text element: the Coder turns the value into element text and back.
            /// </summary>
            public TypeBuilder<TObject> Prop<TProperty>(string name, System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter, Coder<TProperty> coder)
            {
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();
                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        name,
                        (writer, obj) =>
                        {
                            var content = coder.Encode(getterFn(obj));
                            // A coder that encodes to null suppresses the element entirely. This
                            // lets coders leave defaults out of the output.
                            if (content != null)
                                writer.WriteElementString(name, content);
                        },
                        (reader, obj) =>
                        {
                            // When reader is null, Decode receives null, and the coder decides the
                            // value to store. The setter is still called in that case.
                            var value = reader?.ReadString();
                            var result = coder.Decode(value);
                            setterFn(obj, result);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Stores the Custom member as raw inner XML under a fixed "Custom" element, using
            /// CustomSerializers.Custom for conversion.
            /// </summary>
            public TypeBuilder<TObject> CustomProp(System.Linq.Expressions.Expression<Func<TObject, Custom>> getter)
            {
                var coder = CustomSerializers.Custom;
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();
                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        "Custom",
                        (writer, obj) =>
                        {
                            var content = coder.Encode(getterFn(obj));
                            // Both null and empty encodings skip the element, so an empty
                            // <Custom/> is never written.
                            if (string.IsNullOrEmpty(content))
                                return;
                            writer.WriteStartElement("Custom");
                            // WriteRaw writes content without escaping. The encoded string must
                            // already be well-formed XML, or the output document is broken.
                            writer.WriteRaw(content);
                            writer.WriteEndElement();
                        },
                        (reader, obj) =>
                        {
                            // ReadInnerXml returns the markup between the tags and moves the
                            // reader past the element's end tag.
                            var content = reader?.ReadInnerXml();
                            var result = coder.Decode(content);
                            setterFn(obj, result);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Wraps whatever the ObjectCoder writes in an element named name. skipOnWrite can drop
            /// the wrapper and its content entirely for chosen values.
            /// </summary>
            public TypeBuilder<TObject> Prop<TProperty>(string name, System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter, ObjectCoder<TProperty> coder, Func<TProperty, bool> skipOnWrite = null)
            {
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();

                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        name,
                        (writer, o) =>
                        {
                            var value = getterFn(o);
                            // Without skipOnWrite every value is written, including null. In that
                            // case the wrapper element is still emitted, with whatever the coder
                            // writes for null.
                            if (skipOnWrite == null || !skipOnWrite(value))
                            {
                                writer.WriteStartElement(name);
                                coder.Write(writer, value);
                                writer.WriteEndElement();
                            }
                        },
                        (reader, o) =>
                        {
                            if (reader == null)
                                return;

                            // The condition is checked before any Read. If the reader is already
                            // on an element called name, it stays there. Otherwise it moves
                            // forward until such a node appears or the stream ends.
                            do
                            {
                            } while (reader.LocalName != name && reader.Read());

                            TProperty value = coder.Read(reader);
                            setterFn(o, value);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Like the ObjectCoder Prop, but no wrapper is written. The coder's output goes
            /// straight into the parent, while reading still seeks a node named name.
            /// </summary>
            internal TypeBuilder<TObject> PropContent<TProperty>(string name, System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter,
                ObjectCoder<TProperty> coder)
            {
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();

                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        name,
                        (writer, o) =>
                        {
                            var value = getterFn(o);
                            // No skip check here: the coder is called for every value, including
                            // null.
                            coder.Write(writer, value);
                        },
                        (reader, o) =>
                        {
                            if (reader == null)
                                return;
                            // Same forward seek as in Prop. If no node named name follows, the
                            // coder is called at the end of the stream.
                            do { } while (reader.LocalName != name && reader.Read());
                            var value = coder.Read(reader);
                            setterFn(o, value);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Enum shortcut: defaultValue is handed to the enum coder, which then handles the
            /// value's text form.
            /// </summary>
            public TypeBuilder<TObject> Prop<TItem>(string name, System.Linq.Expressions.Expression<Func<TObject, TItem>> getter, TItem defaultValue) where TItem : struct, Enum
            {
                return Prop(
                    name,
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders.Enum(defaultValue)
                );
            }

            /// <summary>
            /// Length shortcut: the default Length coder is configured with defaultValue.
            /// </summary>
            public TypeBuilder<TObject> Prop(string name, System.Linq.Expressions.Expression<Func<TObject, Length>> getter, Length defaultValue)
            {
                return Prop(
                    name,
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.LengthCoder.Length.Default.Value(defaultValue));
            }

            /// <summary>
            /// Expression shortcut: the element name comes from the member, and the expression
            /// coder is wrapped with defaultValue.
            /// </summary>
            public TypeBuilder<TObject> Prop(System.Linq.Expressions.Expression<Func<TObject, ExpressionInfo>> getter, ExpressionInfo defaultValue)
            {
                return Prop(
                    getter.GetPropertyName(),
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders.Default<ExpressionInfo>(
                        GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.ExpressionCoder.Expression,
                        defaultValue));
            }

            /// <summary>
            /// String shortcut using OptionalString, which receives null on read when no reader is
            /// given.
            /// </summary>
            public TypeBuilder<TObject> Prop(string name, System.Linq.Expressions.Expression<Func<TObject, string>> getter)
            {
                return Prop(
                    name,
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders.OptionalString);
            }

            /// <summary>
            /// Bool shortcut: defaultValue is passed to the bool coder.
            /// </summary>
            public TypeBuilder<TObject> Prop(string name, System.Linq.Expressions.Expression<Func<TObject, bool>> getter, bool defaultValue)
            {
                return Prop(
                    name,
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders.Bool(defaultValue));

            }

            /// <summary>
            /// String attribute shortcut using the same OptionalString coder as the string element
            /// overload.
            /// </summary>
            public TypeBuilder<TObject> Attr(string name, System.Linq.Expressions.Expression<Func<TObject, string>> getter)
            {
                return Attr(
                    name,
                    getter,
                    GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.Coders.OptionalString
                );
            }

            /// <summary>
            /// Delegates a whole child element to an IXmlItemSerializer, which writes its own
            /// element. name is used only to identify the descriptor.
            /// </summary>
            public TypeBuilder<TObject> Prop<TProperty>(string name,
                System.Linq.Expressions.Expression<Func<TObject, TProperty>> getter,
                IXmlItemSerializer serializer,
                Func<TProperty, bool> SkipOnWrite = null,
                Func<TProperty> defaultValue = null) where TProperty : new()
            {
                var getterFn = getter.ConvertToGetter();
                var setterFn = getter.ConvertToSetter();

                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        name,
                        (writer, o) =>
                        {
                            var value = getterFn(o);
                            // The value is written unless SkipOnWrite is given and returns true
                            // for it.
                            if (SkipOnWrite == null || (SkipOnWrite != null && !SkipOnWrite(value)))
                            {
                                serializer.Write(writer, value);
                            }
                        },
                        (reader, o) =>
                        {
                            object value = null;
                            // A null reader leads to defaultValue() when one is supplied.
                            // Otherwise the member keeps its current value, because the setter is
                            // not called.
                            if (reader == null)
                            {
                                if (defaultValue != null)
                                    value = defaultValue();
                                else
                                    return;
                            }
                            else
                                value = serializer.Read(reader);
                            setterFn(o, (TProperty)value);
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Groups some members of the same object under an extra element named name. The nested
            /// builder's descriptors read from and write to the same object o.
            /// </summary>
            public TypeBuilder<TObject> Sub(string name, Action<TypeBuilder<TObject>> action)
            {
                // The item name and namespace of this builder are placeholders. Only its
                // Properties list is used below, so attributes added to it are never written.
                var builder = SerializerBuilder.Type<TObject>("TObject", "");
                action(builder);
                _properties.Add(
                    new ComplexPropertyDescriptor<TObject>(
                        name,
                        (writer, o) =>
                        {
                            // A null object writes nothing, not even an empty wrapper element.
                            if (o is null)
                                return;
                            writer.WriteStartElement(name);
                            foreach (var property in builder.Properties)
                            {
                                property.Write(writer, o);
                            }
                            writer.WriteEndElement();
                        },
                        (reader, o) =>
                        {
                            if (reader == null)
                                return;
                            var localName = reader.LocalName;
                            // Reading does nothing unless the reader is already positioned on the
                            // group element. It is not searched for.
                            if (localName == name)
                            {
                                while (true)
                                {
                                    // Lookup uses the current node's LocalName whatever the node
                                    // type, and ignores namespaces. On the first pass the current
                                    // node is the group element itself.
                                    var property = builder.Properties.FirstOrDefault(x => x.Name == reader.LocalName);
                                    if (property is not null)
                                        property.Read(reader, o);
                                    if (!reader.Read())
                                        break;
                                    // Stops on the group's own end tag. Reaching the end of the
                                    // stream also ends the loop.
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)
                                        break;
                                }
                            }
                        }
                    )
                );
                return this;
            }

            /// <summary>
            /// Attribute descriptor: a name with string get and set delegates. TItem is constrained
            /// to types with a parameterless constructor, matching the builder.
            /// </summary>
            internal record PropertyDescriptor<TItem>
                where TItem : new()
            {
                public PropertyDescriptor(string name, Func<TItem, string> getter, Action<TItem, string> setter = null)
                {
                    Name = name;
                    Get = getter;
                    // A missing setter becomes the no-op DefaultSet, so a setter is always present
                    // and attributes added without one, such as version, are dropped on read.
                    Set = setter ?? DefaultSet;
                }

                public string Name { get; }

                public Func<TItem, string> Get { get; }

                public Action<TItem, string> Set { get; }

                /// <summary>
                /// Intentionally empty: it discards the parsed attribute value.
                /// </summary>
                private static void DefaultSet(TItem value1, string value2)
                {
                }
            }

            /// <summary>
            /// Element descriptor. Write receives the writer and the owning object, and Read
            /// receives the reader (possibly null) and the object to fill.
            /// </summary>
            internal record ComplexPropertyDescriptor<TItem>
                (
                    string Name,
                    Action<XmlWriter, TItem> Write,
                    Action<XmlReader, TItem> Read
                )
                where TItem : new();
        }


    }
}
