using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// This class is used to store custom chart properties. These properties allow you to specify future features of the chart. Using custom properties, you can ensure that a future version of the chart will not require redesigning your reports.
    /// </summary>
    [TypeConverter(typeof(CustomPropertiesConverter))]
    [Serializable]
    public sealed class CustomProperties : Item, ICustomTypeDescriptor
    {
        #region Constants

        internal const string NullValue = "(null)";

        #endregion //Constants

        #region Fields

        [NonSerialized]
        private PropertyDescriptorCollection _descriptors;

        private PaletteColorer _paletteColorer;
        private ColorPaletteHandler _colorPaletteHandler;

        private static readonly PropertyInfo[] AllProperties;

        #endregion // Fields

        static CustomProperties()
        {
            // Only public instance properties without GraphXmlNonSerializableAttribute are
            // serialized; the set is computed once per type and shared by every instance.
            AllProperties = typeof(CustomProperties).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => Attribute.GetCustomAttribute(x, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        /// <summary>
        /// Gets all custom properties of <see cref="CustomProperties"/> used in serialization.
        /// </summary>
        internal override PropertyInfo[] GetAllProperties(GraphXmlSerializationContext _) => AllProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProperties"/> class.
        /// </summary>
        public CustomProperties()
        {
            // Every instance starts with an empty descriptor collection, so custom properties
            // exist only after DefineProperty or the indexer setter adds them.
            ResetDescriptors();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProperties"/> class that contains properties saved in the specified <paramref name="xml"/> string.
        /// </summary>
        /// <param name="xml">A string containing individual properties that have been stored as XML.</param>
        public CustomProperties(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProperties"/> class that contains properties saved in the specified <paramref name="xml"/> string, using the specified serialization context.
        /// </summary>
        /// <param name="xml">A string containing individual properties that have been stored as XML.</param>
        /// <param name="context">The serialization context, or null to create a new one.</param>
        public CustomProperties(string xml, GraphXmlSerializationContext context)
            : this()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities named in the XML
            // string.
            doc.XmlResolver = null;
            doc.Load(new System.IO.StringReader(xml));
            // The document element is read as the property container, so a leading declaration
            // or comment is skipped; when no context is given, a new FromXml context bound to
            // this document is created.
            FromXmlInternal(doc.DocumentElement, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// Returns the number of properties that have a value other than null.
        /// </summary>
        /// <returns>An integer value is the number of properties that have a value other than null.</returns>
        public int GetPropertiesCount()
        {
            // This counts defined descriptors, including those whose value is null, so it can
            // exceed CountNotNullProperties.
            return GetProperties().Count;
        }

        /// <summary>
        /// Creates a copy of the current object.
        /// </summary>
        public override object Clone()
        {
            // The base clone shares the descriptor collection, so a fresh collection is built
            // below; otherwise setting a value on the copy would change the original.
            var retVal = (CustomProperties)base.Clone();
            retVal._descriptors = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            foreach (var pd in PropertyDescriptors)
            {
                // Each descriptor holds its own value, so each must be cloned and re-parented to
                // the copy for the two instances to stay independent.
                var newPD = (CustomPropertyDescriptor)((CustomPropertyDescriptor)pd).Clone();
                retVal._descriptors.Add(newPD);
                newPD.AttachParent(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProperties"/> class with specified key-value pairs.
        /// </summary>
        public CustomProperties(KeyValuePair[] initialValues)
            : this()
        {
            // A null value in any pair throws a NullReferenceException at GetType, because the
            // type of the property is taken from its initial value.
            foreach (KeyValuePair kv in initialValues)
            {
                DefineProperty(kv.Key, kv.Value.GetType(), kv.Validator);
                this[kv.Key] = kv.Value;
            }
        }

        #region Overriden Properties

        /// <summary>
        /// Gets a value indicating whether the item has been modified since it was last serialized to XML.
        /// </summary>
        protected override bool IsDirty
        {
            // Always false, so the dirty flags that descriptors raise on this item are never
            // reported back as modified.
            get { return false; }
        }

        #endregion // Overriden Properties

        #region Implementation

        internal void ResetDescriptors()
        {
            _descriptors = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        internal void DefineProperty(string name, Type type, ICustomPropertyValueValidator validator)
        {
            // The collection is field-marked NonSerialized and can be null after binary
            // deserialization, so it is recreated before use.
            if (_descriptors == null)
                ResetDescriptors();

            // Legacy names are mapped first, so a lookup under either spelling finds the same
            // descriptor.
            RemapLegacyCustomPropertyName(ref name);
            var propDescr = new CustomPropertyDescriptor(name, type, validator);

            var existingDescr = (CustomPropertyDescriptor)_descriptors[name];
            if (existingDescr != null)
            {
                // With the same type, the existing descriptor and its value are kept and only the
                // validator is replaced.
                if (existingDescr.PropertyType == type)
                {
                    existingDescr.Validator = validator;
                    return;
                }
                else
                {
                    // Changing the type rebuilds the collection without the old descriptor,
                    // because a descriptor's type is fixed at construction.
                    PropertyDescriptorCollection newCollection = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
                    foreach (PropertyDescriptor descr in _descriptors)
                    {
                        if (descr != existingDescr)
                            newCollection.Add(descr);
                    }
                    _descriptors = newCollection;

                    // The old value moves to the new descriptor: null stays null, an assignable
                    // value is kept as is, and anything else goes through an invariant-culture
                    // Convert.ChangeType.
                    object value = existingDescr.GetValue(this);
                    if (value == null)
                    {
                        propDescr.SetValue(this, null);
                    }
                    else if (type.IsAssignableFrom(value.GetType()))
                    {
                        propDescr.SetValue(this, value);
                    }
                    else
                    {
                        // If the conversion fails with InvalidCastException the new descriptor
                        // keeps a null value; other conversion exceptions, such as
                        // FormatException, are not caught and propagate.
                        try
                        {
                            propDescr.SetValue(this, Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        catch (InvalidCastException)
                        {
                            //ignore incompatible properties
                        }
                    }
                }
            }
            // Reached for both new names and redefinitions with a different type, so each name has
            // exactly one descriptor.
            _descriptors.Add(propDescr);
            propDescr.AttachParent(this);
        }

        /// <summary>
        /// Returns the number of properties that have a value other than null.
        /// </summary>
        /// <returns>An integer value that contains the number of properties that have a value other than null.</returns>
        public int CountNotNullProperties()
        {
            if (_descriptors == null)
                return 0;
            var retVal = 0;
            foreach (PropertyDescriptor descr in _descriptors)
            {
                object value = descr.GetValue(this);
                if (value != null)
                    retVal++;
            }
            return retVal;
        }

        /// <summary>
        /// Descriptors holding null are dropped entirely, so those names lose their type and
        /// validator and must be redefined before reuse.
        /// </summary>
        internal void RemoveNullProperties()
        {
            if (_descriptors == null)
                ResetDescriptors();
            var list = new ArrayList();
            foreach (PropertyDescriptor descr in _descriptors)
            {
                if (descr.GetValue(this) != null)
                    list.Add(descr);
            }
            _descriptors = new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)));

        }

        internal bool HasProperty(string name)
        {
            RemapLegacyCustomPropertyName(ref name);
            if (_descriptors != null)
            {
                return _descriptors[name] != null;
            }
            return false;
        }

        private static void RemapLegacyCustomPropertyName(ref string name)
        {
            // Both the old and new spellings resolve to "SliceLableFormatting", which is the name
            // stored and written to XML.
            if (name.Equals("SliceLabelFormatting"))
            {
                name = "SliceLableFormatting";
            }
        }

        /// <summary>
        /// Gets or sets the value of a custom property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value assigned to the specified custom property, or null if the property is not defined.</returns>
        public object this[string propertyName]
        {
            get
            {
                RemapLegacyCustomPropertyName(ref propertyName);
                var prop = _descriptors?[propertyName];
                return prop?.GetValue(this);
            }
            set
            {
                RemapLegacyCustomPropertyName(ref propertyName);
                var found = _descriptors != null ? _descriptors[propertyName] : null;
                // Assigning to an undefined name defines it with the runtime type of the value and
                // no validator, so a first assignment of null cannot set a type and throws.
                if (found == null)
                {
                    if (value == null)
                        throw new ArgumentException("Type must be not null", "value");
                    DefineProperty(propertyName, value.GetType(), null);
                    found = _descriptors[propertyName];
                }
                // SetValue throws InvalidCastException when the value does not fit the defined
                // type and runs the validator for non-null values.
                found.SetValue(this, value);
            }
        }

        #endregion

        #region ICustomTypeDescriptor

        /// <summary>
        /// Gets the <see cref="System.ComponentModel.TypeConverterAttribute.ConvertTo"/> method of the converter used by the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the <see cref="System.ComponentModel.TypeConverterAttribute.ConvertTo"/> method of the converter used by the <see cref="CustomProperties"/> class.</returns>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Gets the <see cref="System.ComponentModel.AttributeCollection"/> containing the attributes for the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>An <see cref="System.ComponentModel.AttributeCollection"/> that contains the attributes for the <see cref="System.Object"/>.</returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Gets the name of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetComponentName"/> method of the component for this instance of the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that contains the name of this instance of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetComponentName"/>.</returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Gets the converter supported by this <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>A <see cref="System.ComponentModel.TypeConverter"/> instance that is the converter for this object, or <see langword="null"/> if there is none.</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Gets the event that is the default for the instance of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent"/> of the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>An <see cref="System.ComponentModel.EventDescriptor"/> with the name of the default event for this specific instance of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent"/>, or a null reference (<see langword="Nothing"/> in Visual Basic) if this specific instance has no default event.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Returns the default property for the <see cref="CustomProperties"/> class instance.
        /// </summary>
        /// <returns>A <see cref="System.ComponentModel.PropertyDescriptor"/> with the default property of the instance of <see cref="CustomProperties"/> class.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            // The first defined descriptor is the default, or null when no properties are defined.
            var props = GetProperties();
            if (props.Count > 0)
                return props[0];
            return null;
        }

        /// <summary>
        /// Gets an editor of the specified type that is supported by the <see cref="CustomProperties"/> class instance.
        /// </summary>
        /// <param name="editorBaseType">A <see cref="System.Type"/> that represents the editor for this instance of the <see cref="CustomProperties"/> class.</param>
        /// <returns>An <see cref="System.Object"/> of the specified type that is the editor for this object, or <see langword="null"/> if the editor cannot be found.</returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Gets the events for the instance of the <see cref="CustomProperties"/> class using the specified attribute array as a filter.
        /// </summary>
        /// <param name="attributes">An array of type <see cref="System.Attribute"/> that is used as a filter.</param>
        /// <returns>An <see cref="System.ComponentModel.EventDescriptorCollection"/> with the events that match the specified attributes for this instance of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetEvents"/>.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Gets the events for the instance of the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>An <see cref="System.ComponentModel.EventDescriptorCollection"/> with the events for this instance of the <see cref="System.ComponentModel.ICustomTypeDescriptor.GetEvents"/>.</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Gets the <see cref="CustomProperties"/> for the instance of that class using the specified attributes as a filter.
        /// </summary>
        /// <param name="attributes">An array of type <see cref="System.Attribute"/> that is used as a filter.</param>
        /// <returns>A <see cref="System.ComponentModel.PropertyDescriptorCollection"/> with the properties that match the specified attributes for this instance of the <see cref="CustomProperties"/>.</returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored and every defined descriptor is returned.
            return GetProperties();
        }

        /// <summary>
        /// Gets the properties for the instance of the <see cref="CustomProperties"/> class.
        /// </summary>
        /// <returns>A <see cref="System.ComponentModel.PropertyDescriptorCollection"/> with the properties for this instance of the <see cref="CustomProperties"/>.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            if (_descriptors == null)
                ResetDescriptors();
            return _descriptors;
        }

        /// <summary>
        /// Returns an object that contains the property described by the specified property descriptor.
        /// </summary>
        /// <param name="pd">The <see cref="System.ComponentModel.PropertyDescriptor"/> instance.</param>
        /// <returns>An <see cref="System.Object"/> that represents the owner of the specified property.</returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Descriptors keep their own values, so this instance is reported as the owner for
            // every property.
            return this;
        }

        #endregion // ICustomTypeDescriptor

        #region Equality and Serialization

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>.</param>
        /// <returns>A Boolean value <see langword="true"/> if the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>; otherwise, <see langword="false"/>.</returns>
        public override bool Equals(object obj)
        {
            // Two instances compare equal when they are the same reference or hold the same
            // non-null values under the same names.
            var lhs = obj as CustomProperties;
            if (lhs != null)
            {
                if (ReferenceEquals(this, lhs))
                    return true;
                if (CountNotNullProperties() != lhs.CountNotNullProperties())
                    return false;
                foreach (PropertyDescriptor descr in GetProperties())
                {
                    var value = descr.GetValue(this);
                    if (value != null && !object.Equals(value, lhs[descr.Name]))
                        return false;
                }
                return true;
            }
            return base.Equals(obj);
        }

        internal override XmlNode ToXml(string elementName, GraphXmlSerializationContext context)
        {
            var retVal = context.Doc.CreateElement(elementName);
            if (_descriptors != null)
            {
                foreach (PropertyDescriptor descr in _descriptors)
                {
                    var propName = descr.Name;
                    var value = this[propName];
                    // Null values are not written, so properties that were defined but hold null
                    // are not restored when the XML is read back.
                    if (value == null)
                        continue;
                    XmlNode propNode = XmlSerializationHelper.SerializeValue(value, propName, context);
                    ((XmlElement)propNode).SetAttribute("Type", value.GetType().Name);
                    retVal.AppendChild(propNode);
                }
            }
            return retVal;
        }

        internal override void FromXml(XmlNode node, GraphXmlSerializationContext context)
        {
            FromXmlInternal(node, context);
        }

        private void FromXmlInternal(XmlNode parentNode, GraphXmlSerializationContext context)
        {
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                var propertyName = node.Name;
                RemapLegacyCustomPropertyName(ref propertyName);
                // A defined property is read with its existing type; an unknown one needs the Type
                // attribute to choose a type.
                PropertyDescriptor descr = _descriptors != null ? _descriptors[propertyName] : null;
                if (descr != null)
                {
                    var value = this[propertyName];
                    XmlSerializationHelper.ReadValue(ref value, node, descr.PropertyType, context);
                    // A non-array list is filled in place by ReadValue on the existing instance,
                    // so it is not reassigned through the indexer.
                    if (value is IList && !value.GetType().IsArray)
                        //do not overwrite collections
                        continue;
                    this[propertyName] = value;
                }
                else
                {
                    object value = null;
                    var attr = node.Attributes["Type"];
                    if (attr == null)
                        throw new InvalidOperationException("Value type can not be found for property " + propertyName);
                    Type propType = XmlSerializationHelper.ResolveType(attr.Value);
                    XmlSerializationHelper.ReadValue(ref value, node, propType, context);
                    // The property is defined before its value is assigned so the resolved type
                    // from XML is used instead of the runtime type of the value.
                    DefineProperty(propertyName, propType, null);
                    this[propertyName] = value;
                }

            }
        }
        #endregion // Equality and Serialization

        #region Internal Properties

        internal PaletteColorer Colorer
        {
            get { return _paletteColorer; }
            set { _paletteColorer = value; }
        }

        internal ColorPaletteHandler PaletteHandler
        {
            get { return _colorPaletteHandler; }
            set { _colorPaletteHandler = value; }
        }


        #endregion // Internal Properties

        internal PropertyDescriptorCollection PropertyDescriptors
        {
            get
            {
                if (_descriptors == null)
                    ResetDescriptors();
                return _descriptors;
            }
        }

        internal sealed class CustomPropertiesConverter : ExpandableObjectConverter
        {
            /// <summary>
            /// Gets a value indicating whether this <see cref="CustomPropertiesConverter"/> can convert an object of the given source type to the type of this converter, using the specified context.
            /// </summary>
            /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="destinationType">A <see cref="System.Type"/> that represents the type you want to convert the value to.</param>
            /// <returns>A Boolean value <see langword="true"/> if this converter can perform the conversion; otherwise, <see langword="false"/>.</returns>
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                // Announcing InstanceDescriptor support lets designer code serialization rebuild
                // an instance through a constructor.
                if (destinationType == typeof(InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            /// <summary>
            /// Converts the given value object to the specified type, using the specified context and culture information.
            /// </summary>
            /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> (see Globalization and Localization section) to use as the current culture.</param>
            /// <param name="value">The <see cref="System.Object"/> to convert.</param>
            /// <param name="destinationType">The <see cref="System.Type"/> to convert the value parameter to.</param>
            /// <returns>An <see cref="System.Object"/> that represents the converted value.</returns>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return ChartUtilities.CreateInstanceDescriptor(value, typeof(CustomProperties));
                }
                else if (destinationType == typeof(string))
                {
                    // Called through reflection on the runtime type of the value, so it returns
                    // "(class name, N properties)" where N counts defined descriptors, null values
                    // included.
                    var getClassNameMethod = value.GetType().GetMethod("GetClassName");
                    var getPropertyCountMethod = value.GetType().GetMethod("GetPropertiesCount");
                    return string.Format(culture, "({0}, {1} properties)", getClassNameMethod.Invoke(value, new object[0]), getPropertyCountMethod.Invoke(value, new object[0]));
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            /// <summary>
            /// Gets a value indicating whether this <see cref="CustomPropertiesConverter"/> can convert an object of the given source type to the type of this converter, using the specified context.
            /// </summary>
            /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="sourceType">A <see cref="System.Type"/> that represents the type you want to convert the value from.</param>
            /// <returns>A Boolean value. <see langword="true"/> if this converter can perform the conversion; otherwise, <see langword="false"/>.</returns>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Converts the specified value object to the type of this converter, using the specified context and culture information.
            /// </summary>
            /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context, which can be used to extract additional information about the environment from which this converter is invoked.</param>
            /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> (see Globalization and Localization section) to use as the current culture.</param>
            /// <param name="value">The <see cref="System.Object"/> to convert.</param>
            /// <returns>An <see cref="System.Object"/> that represents the converted value.</returns>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                var descr = value as string;
                // Only the empty string converts to a new empty instance; any other string is
                // passed to the base converter.
                if (descr != null && descr.Length == 0)
                    return new CustomProperties();
                return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
