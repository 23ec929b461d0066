/*
 * Reads and writes report definition objects as XML through two mechanisms. CheckBoxSerializer and
 * CollectionSerializer plug into the RDL serializer infrastructure, where each element is resolved
 * to a surrogate serializer by name on read and by runtime type on write. SerializerSchema is a
 * separate, expression-driven mapping: each type is registered once with Element<T>, its
 * properties are added fluently as handlers, and Read/Write then dispatch on an object's runtime
 * type. Every mapped property value passes through SimpleTypeRegistry first, so primitives,
 * strings, byte arrays and enums become element text and anything else becomes a nested mapped
 * element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using CheckAlignment = GrapeCity.ActiveReports.PageReportModel.CheckAlignment;
using CheckBox = GrapeCity.ActiveReports.PageReportModel.CheckBox;
using DataElementStyle = GrapeCity.ActiveReports.PageReportModel.DataElementStyle;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Maps a CheckBox report item to and from its "CheckBox" element, writing only values that
    /// differ from the context defaults.
    /// </summary>
    internal sealed class CheckBoxSerializer : ReportItemSerializerBase<CheckBox>
    {
        public CheckBoxSerializer(RdlSerializationContext manager) : base(manager, "CheckBox") { }

        /// <summary>
        /// Child elements are handed one at a time to ReadProperty, and the item name is read
        /// through the shared report-item name reader.
        /// </summary>
        protected override void ReadProperties2(RdlXmlReader reader, CheckBox checkBox)
        {
            this.ReadItemProperties(reader, checkBox, ReadProperty, ReportElementSerializer<CheckBox>.ReadReportItemName);
        }

        /// <summary>
        /// Returns true when the current child element was consumed and false so the caller can
        /// deal with it; attributes shared by all report items are tried before anything specific
        /// to a check box.
        /// </summary>
        private static bool ReadProperty(CheckBox checkBox, RdlXmlReader reader, ReportElementSerializer<CheckBox> serializer)
        {
            if (ReportItemSerializerBase<CheckBox>.ReadReportItemAttribute(reader, checkBox, serializer)) { return true; }
            switch (reader.LocalName)
            {
                case "LayerName":
                    checkBox.LayerName = reader.ReadString();
                    return true;
                default: break;
            }
            // Only reached when the element is not LayerName; names that neither switch knows
            // return false.
            switch (reader.LocalName)
            {
                case "DataElementStyle":
                    checkBox.DataElementStyle = ReaderExtensions.ReadEnum<DataElementStyle>(reader, checkBox.DataElementStyle, false);
                    return true;
                case "Checked":
                    // Checked and Text hold expressions, so the element text is parsed rather than
                    // stored as a plain string.
                    checkBox.Checked = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString());
                    return true;
                case "CheckAlignment":
                    checkBox.CheckAlignment = ReaderExtensions.ReadEnum<CheckAlignment>(reader, checkBox.CheckAlignment, false);
                    return true;
                case "Text":
                    checkBox.Text = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(reader.ReadString());
                    return true;
                case "Action":
                    // Action is a nested object, so it is read by its registered surrogate instead
                    // of from text.
                    checkBox.Action = serializer.ReadSurrogate<GrapeCity.ActiveReports.PageReportModel.Action>(reader);
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// A check box without a name produces no output at all, not even an empty element.
        /// Optional children are written only when they differ from the defaults held in
        /// Manager2.Defaults.
        /// </summary>
        protected override void WriteProperties2(XmlWriter writer, CheckBox checkBox)
        {
            if (string.IsNullOrEmpty(checkBox.Name)) { return; }
            writer.WriteStartElement("CheckBox");
            writer.WriteAttributeString("Name", checkBox.Name);
            if (checkBox.Custom.InnerXML.Length > 0) { WriteSurrogateNamed(checkBox.Custom, "Custom", writer); }
            // DataElementName is left out when it repeats Name; with Name "cb1" and
            // DataElementName "cb1" nothing is written, but "value1" would be.
            if (checkBox.DataElementName.Length > 0 && checkBox.DataElementName != checkBox.Name) { writer.WriteElementString("DataElementName", checkBox.DataElementName); }
            if (checkBox.DataElementOutput != Manager2.Defaults.DataElementOutputDefault) { writer.WriteElementString("DataElementOutput", checkBox.DataElementOutput.ToString()); }
            if (checkBox.DataElementStyle != Manager2.Defaults.DataElementStyleDefault) { writer.WriteElementString("DataElementStyle", checkBox.DataElementStyle.ToString()); }
            WriteReportItemAttributes(writer, checkBox);
            WriteSurrogateNamed(checkBox.Action, "Action", writer);
            ReportElementSerializer<CheckBox>.WriteValue(writer, "Label", checkBox.Label, ReportElementSerializer<CheckBox>.IsNotNullOrEmptyExpression);
            ReportElementSerializer<CheckBox>.WriteValue(writer, "ToolTip", checkBox.ToolTip, ReportElementSerializer<CheckBox>.IsNotNullOrEmptyExpression);
            // Checked is left out when empty or when its text is "false" in any letter case;
            // "FALSE" is omitted, while "True" or "=Fields!Done.Value" is written.
            if (checkBox.Checked != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString && !string.Equals((string)checkBox.Checked, bool.FalseString, StringComparison.InvariantCultureIgnoreCase)) { writer.WriteElementString("Checked", (string)checkBox.Checked); }
            if (checkBox.CheckAlignment != Manager2.Defaults.CheckAlignment) { writer.WriteElementString("CheckAlignment", checkBox.CheckAlignment.ToString()); }
            // Text is always emitted, as an empty element when there is no text.
            if (checkBox.Text != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString) { writer.WriteElementString("Text", (string)checkBox.Text); }
            else
            { writer.WriteElementString("Text", string.Empty); }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Serializes a list as a wrapper element whose children are the items, each read and written
    /// by the surrogate registered for it.
    /// </summary>
    internal abstract class CollectionSerializer<TList, TItem> : ObjectSerializer
        where TList : class, System.Collections.Generic.IList<TItem>, new() where TItem : class
    {
        /// <summary>
        /// When set, the wrapper start element is written through WriteDDStartElement rather than a
        /// plain WriteStartElement.
        /// </summary>
        private bool useDDStartElement;

        protected CollectionSerializer(RdlSerializationContext manager, bool useDDStartElement) : this(manager) { this.useDDStartElement = useDDStartElement; }
        protected CollectionSerializer(RdlSerializationContext manager) : base(manager) { }

        public override Type ObjectType { get { return typeof(TList); } }

        protected override object ReadCore(RdlXmlReader reader)
        {
            // A list of the right type sitting on top of the context stack is popped and filled in
            // place, so it is used by one read only; otherwise a fresh list is created.
            TList list = Manager2.Context.Count != 0 && Manager2.Context.Peek() is TList ? (TList)Manager2.Context.Pop() : new TList();
            // An empty wrapper element yields the list unchanged, possibly empty.
            if (reader.IsEmptyElement) return list;

            while (reader.Read())
            {
                string localName = reader.LocalName;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The surrogate is looked up by local name in the element's own xmlns
                    // attribute, or in this serializer's NamespaceURI when that attribute is
                    // absent; the last argument tells the lookup which case applies.
                    ObjectSerializer surrogate = Manager2.Surrogates.GetSurrogate(localName, reader.GetAttribute("xmlns") ?? NamespaceURI, reader.GetAttribute("xmlns") == null);
                    // Elements with no registered surrogate are skipped as a whole subtree; an
                    // element whose surrogate yields no TItem was already read and is dropped.
                    if (surrogate == null) { reader.Skip(); }
                    else
                    {
                        TItem item;
                        if (TryReadItem<TItem>(reader, surrogate, out item))
                        { list.Add(item); }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && ElementName == localName) { break; }
            }

            // The loop also ends when the reader runs out of input, so a missing end tag still
            // returns what was read so far.
            return list;
        }

        /// <summary>
        /// Overridable hook for converting one child element into an item; the default uses "as",
        /// so a surrogate result of another type counts as a failure and is not added.
        /// </summary>
        protected virtual bool TryReadItem<TValue>(RdlXmlReader reader, ObjectSerializer surrogate, out TValue value) where TValue : class
        {
            value = surrogate.Read(reader) as TValue;
            return value != null;
        }

        /// <summary>
        /// An empty list writes nothing, so no empty wrapper element appears in the output.
        /// </summary>
        protected override void WriteCore(object value, XmlWriter writer)
        {
            TList list = (TList)value;
            if (list.Count == 0) { return; }
            if (useDDStartElement) { WriterExtensions.WriteDDStartElement(writer, ElementName, Manager2); }
            else { writer.WriteStartElement(ElementName); }
            foreach (TItem item in list)
            {
                object itemObject = item;
                // The surrogate is chosen by the item's runtime type, and an item with no
                // registered surrogate is left out without an error.
                ObjectSerializer surrogate = Manager2.Surrogates.GetSurrogate(itemObject.GetType());
                if (surrogate != null) surrogate.Write(itemObject, writer);
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Registry of per-type ElementMaps plus a simple-value converter registry; types must be
    /// registered with Element&lt;T&gt; before being read or written.
    /// </summary>
    internal sealed class SerializerSchema
    {
        /// <summary>
        /// The element name is the namespace plus the type's simple name, so registering Foo under
        /// ns gives ns + "Foo".
        /// </summary>
        public ElementMap<T> Element<T>(XNamespace ns)
        {
            XName name = ns + typeof(T).Name;
            return Element<T>(name);
        }
        public ElementMap<T> Element<T>(XName name)
        {
            ElementMap<T> element = new ElementMap<T>(name, this);
            // Registering the same type twice throws, because Dictionary.Add rejects a duplicate
            // key.
            elements.Add(typeof(T), element);
            return element;
        }

        private IXmlSerializer GetElement(Type type) { IXmlSerializer element; if (elements.TryGetValue(type, out element)) { return element; } return null; }
        /// <summary>
        /// Dispatches on the object's runtime type rather than on T; an unregistered type skips the
        /// whole current element.
        /// </summary>
        public void Read<T>(XmlReader reader, T obj) { IXmlSerializer element = GetElement(obj.GetType()); if (element != null) { element.Read(reader, obj); } else { reader.Skip(); } }
        public T Read<T>(XmlReader reader, XName name) { return (T)Read(reader, name, typeof(T)); }
        /// <summary>
        /// Values the type registry can convert, and enums, are read from the element text; any
        /// other type is created through its parameterless constructor and filled by its
        /// ElementMap.
        /// </summary>
        public object Read(XmlReader reader, XName name, Type type)
        {
            object result;
            if (typeRegistry.TryReadValue(() => reader.ReadString(), type, out result)) { return result; }
            object value = Activator.CreateInstance(type);
            Read(reader, value);
            return value;
        }

        /// <summary>
        /// Simple values become one text element named by name; anything else is written by its own
        /// ElementMap under that type's registered name. A null value writes nothing, because
        /// TryWriteValue returns false and the other overload returns on null.
        /// </summary>
        public void Write(XmlWriter writer, XName name, object value) { string text; if (typeRegistry.TryWriteValue(value, out text, true)) { writer.WriteElementString(name.LocalName, name.NamespaceName, text); } else { Write(writer, value); } }
        /// <summary>
        /// A value whose runtime type has no registered map is dropped.
        /// </summary>
        public void Write(XmlWriter writer, object value) { if (value == null) { return; } IXmlSerializer element = GetElement(value.GetType()); if (element != null) { element.Write(writer, value); } }

        /// <summary>
        /// Keyed by exact type, so a subclass needs its own registration.
        /// </summary>
        private readonly IDictionary<Type, IXmlSerializer> elements = new Dictionary<Type, IXmlSerializer>();
        private readonly SimpleTypeRegistry typeRegistry = new SimpleTypeRegistry();
    }

    /// <summary>
    /// Untyped entry point so maps for different T can sit in one dictionary.
    /// </summary>
    internal interface IXmlSerializer
    {
        void Read(XmlReader reader, object obj);
        void Write(XmlWriter writer, object obj);
    }
    internal sealed class ElementMap<T> : IXmlSerializer
    {
        private readonly XName name;
        private readonly SerializerSchema schema;
        /// <summary>
        /// Both handler dictionaries are keyed by the member name given in PropertyCollection.Add.
        /// </summary>
        private readonly IDictionary<string, ElementMap<T>.PropertyHandler> attributes = new Dictionary<string, ElementMap<T>.PropertyHandler>();
        private readonly IDictionary<string, ElementMap<T>.PropertyHandler> elements = new Dictionary<string, ElementMap<T>.PropertyHandler>();

        public ElementMap(XName name, SerializerSchema schema) { this.name = name; this.schema = schema; }

        /// <summary>
        /// Names added through Attributes() have no namespace, while those added through Elements()
        /// take the namespace of this element's own name.
        /// </summary>
        public ElementMap<T>.PropertyCollection Attributes() { return new ElementMap<T>.PropertyCollection(this, attributes, XNamespace.None); }
        public ElementMap<T>.PropertyCollection Elements() { return new ElementMap<T>.PropertyCollection(this, elements, name.Namespace); }

        void IXmlSerializer.Read(XmlReader reader, object obj) { Read(reader, (T)obj); }
        void IXmlSerializer.Write(XmlWriter writer, object obj) { Write(writer, (T)obj); }

        /// <summary>
        /// Handlers added through Attributes() are written before those added through Elements(),
        /// each group in dictionary enumeration order.
        /// </summary>
        public void Write(XmlWriter writer, T obj)
        {
            writer.WriteStartElement(name.LocalName, name.NamespaceName);
            foreach (ElementMap<T>.PropertyHandler x in this.attributes.Values) { x.Write(writer, obj); }
            foreach (ElementMap<T>.PropertyHandler x in this.elements.Values) { x.Write(writer, obj); }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Each child element is matched by local name against the element handlers; unmatched
        /// children are skipped whole.
        /// </summary>
        public void Read(XmlReader reader, T obj) { ReadChildren(reader, () => { ElementMap<T>.PropertyHandler handler; if (this.elements.TryGetValue(reader.LocalName, out handler)) { handler.Read(reader, obj); return true; } return false; }); }
        /// <summary>
        /// The item type and an add delegate are taken from the list's runtime type, and every
        /// child element is read as one item and appended.
        /// </summary>
        private void ReadArray(XmlReader reader, object list, XName itemName) { Type itemType = ReflectionHelpers.GetItemType(list.GetType()); var adder = ReflectionHelpers.GenerateAdder(list, null, itemType); ReadChildren(reader, () => { object item = this.schema.Read(reader, itemName, itemType); adder(list, item); return true; }); }

        /// <summary>
        /// Expects the reader on a start element and stops at the end element with the same local
        /// name; an empty element returns at once without moving the reader. A child that tryRead
        /// rejects is skipped whole, so its inner end tags never end the loop.
        /// </summary>
        private static void ReadChildren(XmlReader reader, System.Func<bool> tryRead)
        {
            String localName = reader.LocalName;
            if (!reader.IsEmptyElement) { while (reader.Read()) { XmlNodeType nodeType = reader.NodeType; if (nodeType == XmlNodeType.Element) { if (!tryRead.Invoke()) { reader.Skip(); } } else if (nodeType == XmlNodeType.EndElement && reader.LocalName == localName) { break; } } }
        }

        /// <summary>
        /// Pairs the read and write delegates built for one mapped member.
        /// </summary>
        internal class PropertyHandler
        {
            private readonly Action<XmlReader, T> read;
            private readonly Action<XmlWriter, T> write;
            public PropertyHandler(Action<XmlReader, T> read, Action<XmlWriter, T> write) { this.read = read; this.write = write; }
            public void Read(XmlReader reader, T obj) { this.read(reader, obj); }
            public void Write(XmlWriter writer, T obj) { this.write(writer, obj); }
        }
        /// <summary>
        /// Fluent builder returned by Attributes() and Elements(); End() returns to the owning
        /// ElementMap for further chaining.
        /// </summary>
        public class PropertyCollection
        {
            private readonly ElementMap<T> _element;
            private readonly IDictionary<string, ElementMap<T>.PropertyHandler> _properties;
            private readonly XNamespace _namespace;

            internal PropertyCollection(ElementMap<T> element, IDictionary<string, ElementMap<T>.PropertyHandler> properties, XNamespace ns) { _element = element; _properties = properties; _namespace = ns; }

            /// <summary>
            /// The lambda body must be a plain member access such as x =&gt; x.Width; any other
            /// shape fails on the MemberExpression cast, and a field fails in CreateSetter.
            /// </summary>
            public ElementMap<T>.PropertyCollection Add<TValue>(Expression<Func<T, TValue>> property)
            {
                var getter = property.Compile();
                var setter = ElementMap<T>.PropertyCollection.CreateSetter(property);
                var memberInfo = ((MemberExpression)property.Body).Member;
                var name = this._namespace + memberInfo.Name;
                // Used as the element name for list items; it is the singular form of the member
                // name as produced by InflectionHelper.
                var itemName = this._namespace + InflectionHelper.ToSingular(memberInfo.Name);
                // Without a DefaultValueAttribute every value is written. With one, values equal
                // to it are skipped by object.Equals on boxed values, so [DefaultValue(0)] on an
                // int skips 0, but the same attribute on a long never matches because a boxed int
                // is not equal to a boxed long.
                Func<TValue, bool> isDefaultValue = x => { return false; };
                var attrs = (DefaultValueAttribute[])memberInfo.GetCustomAttributes(typeof(DefaultValueAttribute), true);
                if (attrs.Length > 0)
                {
                    var defaultValue = attrs[0].Value;
                    isDefaultValue = x => { return object.Equals(x, defaultValue); };
                }
                // Any IEnumerable other than a string is written as a wrapper element holding one
                // mapped element per item, and is omitted when it has no items.
                Action<XmlWriter, T> write = (writer, obj) =>
                {
                    var value = getter(obj);
                    if (isDefaultValue(value)) { return; }
                    // Any IEnumerable is written as a wrapper element holding one mapped element
                    // per item, and omitted when it has no items. A string is IEnumerable too, but
                    // string values are written as text instead.
                    if (value is IEnumerable && !(value is string))
                    {
                        var items = ((IEnumerable)value).Cast<object>().ToArray();
                        if (items.Length > 0)
                        {
                            writer.WriteStartElement(name.LocalName, name.NamespaceName);
                            foreach (var item in items) { this._element.schema.Write(writer, item); }
                            writer.WriteEndElement();
                        }
                        return;
                    }
                    this._element.schema.Write(writer, name, value);
                };
                // A member without a public setter is filled in place: a collection receives its
                // items through ReadArray, and any other object is populated by the map for its
                // runtime type.
                Action<XmlReader, T> read = (reader, obj) =>
                {
                    if (setter == null)
                    {
                        var list = getter(obj);
                        if (list is IEnumerable)
                        {
                            _element.ReadArray(reader, list, itemName);
                            return;
                        }
                        _element.schema.Read(reader, list);
                        return;
                    }
                    // A settable member receives a newly read value, either converted from text or
                    // freshly constructed and filled.
                    var value = _element.schema.Read<TValue>(reader, name);
                    setter(obj, value);
                };
                // Adding the same member twice throws, because the dictionary rejects duplicate
                // names.
                this._properties.Add(memberInfo.Name, new ElementMap<T>.PropertyHandler(read, write));
                return this;
            }

            public ElementMap<T> End() { return this._element; }

            /// <summary>
            /// Compiles a direct call to the property's public set method. It returns null when
            /// there is none, which sends the read delegate down the fill-in-place path, and throws
            /// NotSupportedException for members that are not properties.
            /// </summary>
            private static Action<T, TValue> CreateSetter<TValue>(Expression<Func<T, TValue>> expression)
            {
                if (((MemberExpression)expression.Body).Member is PropertyInfo property)
                {
                    var setMethod = property.GetSetMethod();
                    if (setMethod == null) { return null; }
                    var targetExpression = Expression.Parameter(typeof(T), "target");
                    var valueExpression = Expression.Parameter(typeof(TValue), "value");
                    return Expression.Lambda<Action<T, TValue>>(
                        Expression.Call(targetExpression, setMethod, valueExpression),
                        targetExpression, valueExpression
                    ).Compile();
                }
                throw new NotSupportedException();
            }
        }
    }
    /// <summary>
    /// Converts simple values to and from element text, using per-instance handlers that take
    /// precedence over the shared core table.
    /// </summary>
    internal sealed class SimpleTypeRegistry
    {
        private readonly IDictionary<Type, Converter2> handlers = new Dictionary<Type, Converter2>();
        private static readonly IDictionary<Type, Converter2> CoreTypes;
        /// <summary>
        /// Core readers parse with the invariant culture and writers format with XmlConvert, so
        /// text does not depend on the current culture. DateTime is written in UTC mode and byte[]
        /// as Base64.
        /// </summary>
        static SimpleTypeRegistry()
        {
            CoreTypes = new Dictionary<Type, Converter2>();
            AddCore<string>(
                read: value => value,
                write: value => value
            );
            AddCore(
                read: value => Convert.ToBoolean(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<sbyte>(
                read: value => Convert.ToSByte(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<byte>(
                read: value => Convert.ToByte(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<short>(
                read: value => Convert.ToInt16(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<ushort>(
                read: value => Convert.ToUInt16(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<int>(
                read: value => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<uint>(
                read: value => Convert.ToUInt32(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<long>(
                read: value => Convert.ToInt64(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<ulong>(
                read: value => Convert.ToUInt64(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<float>(
                read: value => Convert.ToSingle(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<double>(
                read: value => Convert.ToDouble(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<decimal>(
                read: value => Convert.ToDecimal(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value)
            );
            AddCore<DateTime>(
                read: value => Convert.ToDateTime(value, CultureInfo.InvariantCulture),
                write: value => XmlConvert.ToString(value, XmlDateTimeSerializationMode.Utc)
            );
            AddCore<byte[]>(read: Convert.FromBase64String, write: Convert.ToBase64String);
        }
        /// <summary>
        /// Wraps typed delegates into the object-typed Converter2, and the write side casts back to
        /// TValue.
        /// </summary>
        private static void AddCore<TValue>(Func<string, TValue> read, Func<TValue, string> write) { CoreTypes.Add(typeof(TValue), new Converter2(value => read(value), value => write((TValue)value))); }

        /// <summary>
        /// A type registered here overrides any core converter for the same type in this registry
        /// only; registering a type twice throws.
        /// </summary>
        public void Add<T>(Func<string, T> read, Func<T, string> write) { handlers.Add(typeof(T), new Converter2(value => read(value), value => write((T)value))); }
        /// <summary>
        /// The given default is written as an empty string and every other value as its name, so
        /// Enum(Color.Red) writes Red as "" and Blue as "Blue"; parsing uses Enum.Parse with the
        /// given case rule.
        /// </summary>
        public void Enum<T>(T defval, bool ignoreCase) { Type type = typeof(T); handlers.Add(type, new Converter2(value => System.Enum.Parse(type, value, ignoreCase), value => !Equals(value, defval) ? value.ToString() : "")); }
        /// <summary>
        /// Case is ignored when reading.
        /// </summary>
        public void Enum<T>(T defval) { this.Enum(defval, true); }
        /// <summary>
        /// readText is called only when a reader exists, so the element is not consumed when the
        /// type has to be built as an object instead.
        /// </summary>
        internal bool TryReadValue(Func<string> readText, Type type, out object value)
        { Func<string, object> reader = GetReader(type, true); if (reader != null) { string text = readText(); value = reader(text); return true; } else { value = null; return false; } }
        /// <summary>
        /// A null value returns false with empty text. An unregistered enum is written as its
        /// ToString form when allowEnum is set, for example "A, B" for a combined flags value.
        /// </summary>
        internal bool TryWriteValue(object value, out String text, bool allowEnum)
        {
            if (value == null) { text = ""; return false; }
            Type type = value.GetType(); Converter2 converter = GetConverter(type);
            if (converter != null) { text = converter.Write(value); return true; }
            if (value is System.Enum && allowEnum)
            { text = value.ToString(); return true; }
            text = null;
            return false;
        }

        /// <summary>
        /// Enums without a registered converter are parsed case-insensitively, and text that fails
        /// to parse yields the enum's zero value instead of an exception, so "bogus" reads as 0.
        /// </summary>
        private Func<string, object> GetReader(Type type, bool allowEnum)
        {
            Converter2 converter = this.GetConverter(type); if (converter != null) { return value => converter.Read(value); }
            if (allowEnum && type.IsEnum)
            {
                return value => { try { return System.Enum.Parse(type, value, true); } catch (Exception) { return Activator.CreateInstance(type); } };
            }
            return null;
        }
        /// <summary>
        /// Instance handlers are checked before the core table, and null means the type is not a
        /// simple value.
        /// </summary>
        private Converter2 GetConverter(Type type) { Converter2 converter; if (handlers.TryGetValue(type, out converter)) { return converter; } if (CoreTypes.TryGetValue(type, out converter)) { return converter; } return null; }

        /// <summary>
        /// Stores a pair of object-typed read and write delegates for one type.
        /// </summary>
        private sealed class Converter2
        {
            private readonly Func<string, object> read;
            private readonly Func<object, string> write;
            public Converter2(Func<string, object> read, Func<object, string> write) { this.read = read; this.write = write; }
            public object Read(string value) { return read(value); }
            public string Write(object value) { return write(value); }
        }
    }
}
