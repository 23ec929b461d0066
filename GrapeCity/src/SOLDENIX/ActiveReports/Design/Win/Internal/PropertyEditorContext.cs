using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Wraps a PropertyDescriptor together with the component it belongs to.
    /// </summary>
    internal struct PropertyEditorContext
    {
        private readonly DelegatingPropertyDescriptor _property;
        private readonly TypeConverter _typeConverter;
        private readonly System.Drawing.Design.UITypeEditor _editor;
        private readonly object _component;
        private List<PropertyEditorContext> _additionalComponentsToNotify;

        /// <param name="property">
        /// The PropertyDescriptor for the property to be edited or interacted with.
        /// </param>
        /// <param name="component">
        /// The object this property is a part of.
        /// </param>
        private PropertyEditorContext(PropertyDescriptor property, object component)
        {
            // A struct constructor must assign every field; _property is set last, once the
            // converter and editor are settled.
            _property = null;
            _component = component;

            _editor = property.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            _additionalComponentsToNotify = null;
            _typeConverter = property.Converter;
            // The copied array is scanned here and also handed to the wrapping descriptor, so the
            // wrapper reports the same attributes.
            var attributes = new Attribute[property.Attributes.Count];
            property.Attributes.CopyTo(attributes, 0);
            foreach (var attribute in attributes)
            {
                // A converter named by an attribute replaces the descriptor's own when the names
                // differ; with several such attributes the last one wins.
                if (attribute is TypeConverterAttribute typeConverter
                    && _typeConverter.GetType().Name != typeConverter.ConverterTypeName)
                {
                    try
                    {
                        _typeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(typeConverter.ConverterTypeName));
                    }
                    catch
                    {
                        // Converters without a parameterless constructor are tried again with the
                        // property type as the single argument.
                        _typeConverter = (TypeConverter)Activator.CreateInstance(
                            Type.GetType(typeConverter.ConverterTypeName), new object[] { property.PropertyType });
                    }
                }

                // The attribute's editor is used only when the descriptor supplied none; after
                // that the first editor found stays.
                if (attribute is EditorAttribute editor && _editor == null)
                {
                    _editor = (UITypeEditor)Activator.CreateInstance(Type.GetType(editor.EditorTypeName));
                }
            }

            _property = new DelegatingPropertyDescriptor(property, _typeConverter, attributes);
        }

        /// <summary>
        /// Creates a PropertyEditorContext given a PropertyDescriptor and a component.
        /// </summary>
        /// <param name="property">
        /// The PropertyDescriptor for the property to be edited or interacted with.
        /// </param>
        /// <param name="component">
        /// The object this property is a part of.
        /// </param>
        /// <returns>
        /// A new PropertyEditorContext.
        /// </returns>
        public static PropertyEditorContext Create(PropertyDescriptor property, object component)
        {
            return new PropertyEditorContext(property, component);
        }
        /// <summary>
        /// Creates a PropertyEditorContext given a component and a property name.
        /// </summary>
        /// <param name="component">
        /// The object this property is a part of.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property to be edited or interacted with.
        /// </param>
        /// <returns>
        /// A new PropertyEditorContext.
        /// </returns>
        public static PropertyEditorContext Create(object component, string propertyName)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // An empty name is rejected the same way as null.
            if (propertyName == null || propertyName.Length == 0)
            {
                throw new ArgumentNullException("propertyName");
            }

            // Instance properties come first so providers attached to the component are seen; the
            // type's own properties are the fallback.
            var property = TypeDescriptor.GetProperties(component)[propertyName];
            if (property == null)
            {
                property = TypeDescriptor.GetProperties(component.GetType())[propertyName];
                if (property == null)
                {
                    throw new ArgumentException("Property '" + propertyName + "' does not exist.");
                }
            }

            return new PropertyEditorContext(property, component);
        }

        /// <summary>
        /// Gets the property description for the property this object represents.
        /// </summary>
        [Obsolete("Use SetValue or GetValue instead of accessing the property descriptor directly. Alternatively, encapsulate the required property of the PropertyDescriptor on this class.")]
        public DelegatingPropertyDescriptor Property
        {
            get { return _property; }
        }

        /// <summary>
        /// Gets the PropertyType of the property this object represents.
        /// </summary>
        public Type PropertyType
        {
            get { return _property.PropertyType; }
        }

        /// <summary>
        /// Gets the component this object is a property of.
        /// </summary>
        public object Component
        {
            get { return _component; }
        }

        /// <summary>
        /// Gets a type converter for the property type this property exposes.
        /// </summary>
        public TypeConverter TypeConverter
        {
            get { return _typeConverter; }
        }

        /// <summary>
        /// Gets the editor for the property type this property exposes.
        /// </summary>
        public System.Drawing.Design.UITypeEditor UITypeEditor
        {
            get { return _editor; }
        }

        /// <summary>
        /// Sets the value, this is just a shortcut for setting the value via the property descriptor.
        /// </summary>
        /// <param name="value">
        /// The value to set.
        /// </param>
        public void SetValue(object value)
        {
            _property.SetValue(Component, value);
        }

        /// <summary>
        /// Gets the value, this is just a shortcut for getting the value via the property descriptor.
        /// </summary>
        public object GetValue()
        {
            // A default instance has no descriptor, so GetValue returns null for it.
            if (_property != null)
            {
                return _property.GetValue(Component);
            }
            return null;
        }

        /// <summary>
        /// Adds another component to be notified when this components value is changed.
        /// </summary>
        /// <param name="component">
        /// The component to notify of changes.
        /// </param>
        /// <param name="property">
        /// The property to use when notifying the component of chages.
        /// </param>
        public void AddComponentUpdateNotification(IComponent component, PropertyDescriptor property)
        {
            var compInfo = new PropertyEditorContext(property, component);

            // Created on first use. Because this is a struct, the list is stored only on the
            // instance this is called on; copies made earlier keep null.
            if (_additionalComponentsToNotify == null)
            {
                _additionalComponentsToNotify = new List<PropertyEditorContext>();
            }

            _additionalComponentsToNotify.Add(compInfo);
        }
    }
}
