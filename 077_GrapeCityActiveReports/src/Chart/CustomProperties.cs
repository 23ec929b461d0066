/*
 * A named bag of typed values that shows itself to property grids as if each entry were a real
 * property. Each entry is a CustomPropertyDescriptor in _pdc that stores its own value, so the
 * indexer, AddProperty and the ICustomTypeDescriptor members all read and write through that
 * collection, which is created lazily wherever it may be null. Setting an unknown name through the
 * indexer declares a descriptor typed after the value. ToXml writes each non-null value with a
 * type attribute, and FromXmlImpl reads entries back, using an existing descriptor's type or
 * declaring one from that attribute.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.Design;
using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Summary description for CustomProperties.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(Converter))]
    public sealed class CustomProperties : Item, ICustomTypeDescriptor
    {
        /// <summary>
        /// Left out of binary serialization, so a deserialized instance starts with null here; that
        /// is why members test for null and call ResetProperties before use.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptorCollection _pdc;

        /// <summary>
        /// Palette state set by other chart code; it lives outside _pdc, so it is neither listed in
        /// the grid nor written by ToXml.
        /// </summary>
        private PaletteColorer _paletteColorer;
        private ColorPaletteHandler _colorPaletteHandler;

        /// <summary>
        /// Text the descriptor converter shows for a null value and turns back into null.
        /// </summary>
        internal const string NullValue = "(null)";

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        /// <summary>
        /// Computed once per type: public instance properties not marked GraphXmlNonSerializable.
        /// The dynamic entries in _pdc are not CLR properties and are not part of this list.
        /// </summary>
        private static readonly PropertyInfo[] AllProperties = (from p in typeof(CustomProperties).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                                                where Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null
                                                                select p).ToArray();

        public CustomProperties()
        {
            ResetProperties();
        }

        public CustomProperties(string xml) : this(xml, null)
        {
        }

        /// <summary>
        /// Parses the text, then loads its entries into this freshly constructed, empty bag;
        /// without a context, a FromXml-direction context over the parsed document is built.
        /// </summary>
        public CustomProperties(string xml, GraphXmlSerializationContext context) : this()
        {
            XmlDocument doc = new XmlDocument();
            // Prohibiting DTDs and dropping the resolver keeps the reader from processing DTDs or
            // fetching external resources; a DOCTYPE makes Load throw.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml), settings))
            {
                doc.Load(reader);
            }

            // The document element is taken as the root; a leading declaration or comment
            // node is skipped.
            FromXmlImpl(doc.DocumentElement, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// Counts every descriptor, including those holding null; the string converter shows it as
        /// the second number.
        /// </summary>
        public int GetPropertiesCount()
        {
            return GetProperties().Count;
        }

        /// <summary>
        /// Gives the clone its own collection of cloned descriptors, each attached to the clone, so
        /// the two bags never share a descriptor; a cloneable value is cloned with it, others are
        /// shared by reference.
        /// </summary>
        public override object Clone()
        {
            CustomProperties clone = (CustomProperties)base.Clone();
            // Replaces whatever base.Clone left in this field before the entries are copied.
            clone._pdc = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            // Clone PropertyDescriptors
            foreach (object pd in GetAllProperties())
            {
                CustomPropertyDescriptor clonedPd = (CustomPropertyDescriptor)((CustomPropertyDescriptor)pd).Clone();
                clone._pdc.Add(clonedPd);
                // Attaching after the add makes the cloned descriptor report dirty state to the
                // clone rather than to this instance.
                clonedPd.AttachParent(clone);
            }
            return clone;
        }

        /// <summary>
        /// Declares one entry per pair, typed after the pair value's runtime type and carrying its
        /// validator, then stores the value; a pair whose Value is null throws
        /// NullReferenceException at GetType.
        /// </summary>
        public CustomProperties(KeyValuePair[] initialValues)
            : this()
        {
            foreach (KeyValuePair pair in initialValues)
            {
                AddProperty(pair.Key, pair.Value.GetType(), pair.Validator);
                // The assignment runs the validator just attached, so an initial value it rejects
                // stops construction here.
                this[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Reading dirty state on this bag always yields false.
        /// </summary>
        protected override bool IsDirty
        {
            get { return false; }
        }

        /// <summary>
        /// Drops every descriptor, and with them every stored value.
        /// </summary>
        internal void ResetProperties()
        {
            _pdc = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        /// <summary>
        /// Declares a property or changes its type. Same name and type: only the validator is
        /// replaced and the value kept. Different type: the old descriptor is removed and its value
        /// carried to the new one, unchanged when assignable, otherwise through Convert.ChangeType
        /// with invariant culture; an InvalidCastException leaves the new entry null. The new
        /// descriptor is appended, so a retyped property moves to the end of the order.
        /// </summary>
        internal void AddProperty(string name, Type type, ICustomPropertyValueValidator validator)
        {
            if (_pdc == null)
            {
                ResetProperties();
            }

            FixUpPropertyName(ref name);

            CustomPropertyDescriptor newProp = new CustomPropertyDescriptor(name, type, validator);
            // PropertyDescriptorCollection's string indexer matches names case-sensitively, so
            // "width" and "Width" are separate entries.
            CustomPropertyDescriptor oldProp = (CustomPropertyDescriptor)_pdc[name];

            if (oldProp != null)
            {
                if (oldProp.PropertyType == type)
                {
                    oldProp.Validator = validator;
                    return;
                }

                // Rebuilds the collection without the old entry, keeping the order of the
                // remaining ones.
                PropertyDescriptorCollection newColl = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

                foreach (PropertyDescriptor pd in _pdc)
                {
                    if (pd != oldProp)
                    {
                        newColl.Add(pd);
                    }
                }

                _pdc = newColl;

                // Values live in the descriptors, so taking oldProp out of the collection does not
                // lose its value.
                object o = oldProp.GetValue(this);

                if (o == null)
                {
                    newProp.SetValue(this, null);
                }
                else if (type.IsAssignableFrom(o.GetType()))
                {
                    newProp.SetValue(this, o);
                }
                else
                {
                    try
                    {
                        // Example: an Int32 5 retyped to String becomes "5"; the string "abc"
                        // retyped to Int32 raises FormatException, which this catch does not
                        // handle.
                        newProp.SetValue(this, Convert.ChangeType(o, type, CultureInfo.InvariantCulture));
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
            }
            _pdc.Add(newProp);
            // Links the descriptor to this bag and raises its dirty flag through it; the SetValue
            // calls above ran while the descriptor had no parent.
            newProp.AttachParent(this);
        }

        /// <summary>
        /// Counts descriptors whose value is non-null, and zero when no collection exists; the
        /// string converter shows this as the first number.
        /// </summary>
        public int CountNotNullProperties()
        {
            if (_pdc == null)
            {
                return 0;
            }

            int count = 0;
            foreach (PropertyDescriptor pd in _pdc)
            {
                if (pd.GetValue(this) != null)
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Keeps only descriptors holding non-null values, in their current order.
        /// </summary>
        internal void ClearNullProperties()
        {
            if (_pdc == null)
            {
                ResetProperties();
            }

            ArrayList notNull = new ArrayList();

            foreach (PropertyDescriptor pd in _pdc)
            {
                if (pd.GetValue(this) != null)
                {
                    notNull.Add(pd);
                }
            }

            _pdc = new PropertyDescriptorCollection(
                (PropertyDescriptor[])notNull.ToArray(typeof(PropertyDescriptor)));
        }

        internal bool Contains(string propertyName)
        {
            FixUpPropertyName(ref propertyName);
            // Returns false without creating the collection when none exists.
            return _pdc != null && _pdc[propertyName] != null;
        }

        /// <summary>
        /// Maps the exact, case-sensitive spelling HiloLine to HiLoLine so both reach one entry;
        /// every other name passes unchanged.
        /// </summary>
        private static void FixUpPropertyName(ref string propName)
        {
            if (propName.Equals("HiloLine"))
            {
                propName = "HiLoLine";
            }
        }

        /// <summary>
        /// Get returns null for unknown names. Set on an unknown name declares a descriptor typed
        /// after the value's runtime type, so null there throws ArgumentException; set on a known
        /// name goes through that descriptor's type check and validator and never retypes it.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                if (_pdc == null)
                {
                    // Returns null when no descriptors exist, as for an unknown name.
                    return null;
                }
                FixUpPropertyName(ref propertyName);
                PropertyDescriptor pd = _pdc[propertyName];
                return pd == null ? null : pd.GetValue(this);
            }
            set
            {
                if (_pdc == null)
                {
                    ResetProperties();
                }
                FixUpPropertyName(ref propertyName);

                PropertyDescriptor pd = _pdc[propertyName];

                if (pd == null)
                {
                    if (value == null)
                    {
                        throw new ArgumentException("Property value can't be null for newly creating properties", "propertyName");
                    }

                    // Example: this["Width"] = 5 on an empty bag declares Width as Int32; a later
                    // this["Width"] = 5.0 throws InvalidCastException, whereas AddProperty with
                    // typeof(double) would retype it.
                    AddProperty(propertyName, value.GetType(), null);
                    pd = _pdc[propertyName];
                }
                pd.SetValue(this, value);
            }

        }

        public string GetClassName()
        {
            // The true flag makes TypeDescriptor skip this class's own ICustomTypeDescriptor
            // implementation, which would otherwise lead back into these methods.
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            // Resolves to the nested Converter named in the attribute on this class.
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// The first descriptor in the current order, or null when the bag is empty.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            PropertyDescriptorCollection pdc = GetAllProperties();

            if (pdc.Count > 0)
            {
                return pdc[0];
            }
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
             return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Attribute filters are ignored; every entry is returned, including those holding null.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetAllProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetAllProperties();
        }

        /// <summary>
        /// Descriptors ignore the component argument and hold values themselves, so the owner
        /// returned here is only what grids pass back in.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private PropertyDescriptorCollection GetAllProperties()
        {
            if (_pdc == null)
            {
                ResetProperties();
            }

            return _pdc;
        }

        /// <summary>
        /// Two bags are equal when they hold the same number of non-null values and each non-null
        /// value here equals the value under the same name there; null entries and declared types
        /// play no part. Example: {A=1, B=null} equals {A=1}, but not {A=1L}, since Int32 1 does
        /// not equal Int64 1.
        /// </summary>
        public override bool Equals(object obj)
        {
            CustomProperties cp = obj as CustomProperties;

            if (cp == null)
            {
                return false;
            }

            // Equal when the same reference or holding the same non-null values under the same
            // names.
            if (ReferenceEquals(this, cp))
            {
                return true;
            }

            if (CountNotNullProperties() != cp.CountNotNullProperties())
            {
                return false;
            }

            foreach (PropertyDescriptor pd in GetProperties())
            {
                object value = pd.GetValue(this);
                // The lookup goes through the indexer, so a name missing in cp yields null and
                // fails the comparison.
                if (value != null && !object.Equals(value, cp[pd.Name]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One constant for every instance keeps the hash consistent with Equals whatever the
        /// contents; every instance lands in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Writes one child per non-null value, named after the property and tagged with the value
        /// type's short Name; null values are left out, so a fresh bag read from this XML has no
        /// entry for them.
        /// </summary>
        internal override XmlNode ToXml(string nodeName, GraphXmlSerializationContext context)
        {
            XmlElement node = context.Doc.CreateElement(nodeName);

            if (_pdc != null)
                foreach (var pd in _pdc)
            {
                string name = ((PropertyDescriptor) pd).Name;
                object value = this[name];
                if (value != null)
                {
                    XmlNode valueNode = ChartSerializer.ToXml(value, name, context);
                    ((XmlElement)valueNode).SetAttribute("type", value.GetType().Name);
                    // The type attribute set just above is what FromXmlImpl uses to declare
                    // entries it does not already have.
                    node.AppendChild(valueNode);
                }
            }

            return node;
        }

        internal override void FromXml(XmlNode node, GraphXmlSerializationContext context)
        {
            FromXmlImpl(node, context);
        }

        /// <summary>
        /// Each child node is an entry named by the node name. Known names are read with the
        /// existing descriptor's type; unknown names need a type attribute, resolved by
        /// ChartSerializer.FindType, and are declared without a validator before the value is set.
        /// A child without that attribute throws InvalidOperationException, and existing entries
        /// absent from the XML keep their values.
        /// </summary>
        private void FromXmlImpl(XmlNode node, GraphXmlSerializationContext context)
        {
            foreach(XmlNode childNode in node.ChildNodes)
            {
                string childNodeName = childNode.Name;
                FixUpPropertyName(ref childNodeName);

                PropertyDescriptor pd = _pdc == null ? null : _pdc[childNodeName];
                if (pd != null)
                {
                    // The current value is handed to the serializer so it can be filled in place.
                    object o = this[childNodeName];
                    ChartSerializer.FromXml(ref o, childNode, pd.PropertyType, context);

                    // Collections add themselves to this[childNodeName] while deserializing,
                    // so the this[childNodeName] = o assignment is skipped for them
                    if (o is IList && !o.GetType().IsArray)
                    {
                        continue;
                    }

                    // Reassigning runs the descriptor's type check and validator on the value
                    // read.
                    this[childNodeName] = o;
                }
                else
                {
                    object value = null;
                    XmlAttribute typeAtt = childNode.Attributes["type"];
                    if (typeAtt == null)
                    {
                        throw new InvalidOperationException("type attribute is not found for custom property " + childNodeName);
                    }

                    var valueType = ChartSerializer.FindType(typeAtt.Value);

                    ChartSerializer.FromXml(ref value, childNode, valueType, context);
                    // Declared with the attribute's type rather than the value's runtime type.
                    AddProperty(childNodeName, valueType, null);
                    this[childNodeName] = value;
                }
            }
        }

        // NOTE: Don't change the namings of properties to ensure serialization routines
        internal PaletteColorer PaletteColorer
        {
            get { return _paletteColorer; }
            set { _paletteColorer = value; }
        }

        // NOTE: Don't change the namings of properties to ensure serialization routines
        internal ColorPaletteHandler ColorPaletteHandler
        {
            get { return _colorPaletteHandler; }
            set { _colorPaletteHandler = value; }
        }
        /// <summary>
        /// Returns the live collection, created on first use.
        /// </summary>
        internal PropertyDescriptorCollection PropertyDescriptions
        {
            get
            {
                if (_pdc == null)
                {
                    ResetProperties();
                }

                return this._pdc;
            }
        }

        /// <summary>
        /// Grid and designer converter for the whole bag: it summarises the bag as text, builds
        /// InstanceDescriptors for generated code, and turns an empty string into a new empty bag.
        /// </summary>
        internal sealed class Converter : ExpandableObjectConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    // Constructor choice for generated code is left to ConstructorResolver.
                    return ConstructorResolver.GetBestConstructor(value, typeof(CustomProperties));
                }

                if (destinationType == typeof(string))
                {
                    // Example: a bag with 3 entries, 2 of them non-null, is shown as "(2/3
                    // values)".
                    MethodInfo countNotNull = value.GetType().GetMethod("CountNotNullProperties");
                    MethodInfo propertyCount = value.GetType().GetMethod("GetPropertiesCount");

                    return String.Format(culture,
                        "({0}/{1} values)",
                        countNotNull.Invoke(value, new object[] { }),
                        propertyCount.Invoke(value, new object[] { }));
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string s = value as string;
                if (s != null)
                {
                    // Only the empty string is handled here; any other text goes to the base
                    // converter, which throws NotSupportedException.
                    if (s.Length == 0)
                    {
                        return new CustomProperties();
                    }
                }
                return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
