/*
 * Pairs one component with one property descriptor and settles the type converter and UI editor
 * used to read, write and edit that property in the designer. The constructor starts from the
 * descriptor's own converter and editor, then walks its attributes: a TypeConverterAttribute can
 * replace the converter, and an EditorAttribute fills in an editor only when the descriptor
 * supplied none. The chosen converter and the copied attributes are wrapped together, and SetValue
 * and GetValue go through that wrapper against the stored component. Further bindings for other
 * components can be queued through AddComponentUpdateNotification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial struct BindingFactory
    {
        private BindingFactory(PropertyDescriptor descriptor, object component)
        {
            _property = null;
            _component = component;
            _editor = descriptor.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            _additionalComponentsToNotify = null;
            _typeConverter = descriptor.Converter;
            // The attributes are copied into an array so that the same set is both scanned here
            // and handed to the wrapper at the end.
            var attributes = new Attribute[descriptor.Attributes.Count];
            descriptor.Attributes.CopyTo(attributes, 0);
            foreach (var attr in attributes)
            {
                var attrIr = attr as TypeConverterAttribute;
                // The attribute replaces the current converter whenever its converter type name
                // string differs from the short Name of the converter already held.
                if (attrIr != null && _typeConverter.GetType().Name != attrIr.ConverterTypeName)
                {
                    // The converter is first built with a parameterless constructor; if that
                    // throws, it is retried with the property type as its single constructor
                    // argument.
                    try
                    {
                        _typeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(attrIr.ConverterTypeName));
                    }
                    catch
                    {
                        _typeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(attrIr.ConverterTypeName), new object[] { descriptor.PropertyType });
                    }
                }
                var attrEr = attr as EditorAttribute;
                // An editor from an attribute is used only when the descriptor returned none;
                // after the first one is set, later EditorAttributes are ignored.
                if (_editor == null && attrEr != null)
                {
                    _editor = (UITypeEditor)Activator.CreateInstance(Type.GetType(attrEr.EditorTypeName));
                }
            }
            // The wrapper is built after the loop so that it carries whichever converter the
            // attributes finally chose.
            _property = new PropertyDescriptorWrapper(descriptor, _typeConverter, attributes);
        }

        public static BindingFactory Create(PropertyDescriptor descriptor, object component)
        {
            return new BindingFactory(descriptor, component);
        }

        /// <summary>
        /// The lookup goes first through the instance, so per-instance type descriptor providers
        /// count, then falls back to the component's type; it throws ArgumentException when neither
        /// has the property.
        /// </summary>
        public static BindingFactory Create(object component, string propertyName)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (propertyName == null || propertyName.Length == 0)
            {
                throw new ArgumentNullException("propertyName");
            }
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(component)[propertyName];
            if (descriptor == null)
            {
                descriptor = TypeDescriptor.GetProperties(component.GetType())[propertyName];
                if (descriptor == null)
                {
                    throw new ArgumentException("Property '" + propertyName + "' does not exist.");
                }
            }
            return new BindingFactory(descriptor, component);
        }
        [Obsolete("Use SetValue or GetValue instead of accessing the property descriptor directly. Alternatively, encapsulate the required property of the PropertyDescriptor on this class.", false)]
        public PropertyDescriptorWrapper Property
        {
            get
            {
                return _property;
            }
        }
        public Type PropertyType
        {
            get
            {
                return _property.PropertyType;
            }
        }
        public object Component
        {
            get
            {
                return _component;
            }
        }
        public TypeConverter TypeConverter
        {
            get
            {
                return _typeConverter;
            }
        }
        public UITypeEditor UITypeEditor
        {
            get
            {
                return _editor;
            }
        }
        /// <summary>
        /// The write goes through the wrapper, which carries the converter chosen in the
        /// constructor.
        /// </summary>
        public void SetValue(object value)
        {
            _property.SetValue(Component, value);
        }
        public object GetValue()
        {
            // GetValue returns null when no wrapper exists.
            if (_property != null)
            {
                return _property.GetValue(Component);
            }
            return null;
        }
        /// <summary>
        /// Builds a separate binding for the other component and appends it, creating the list on
        /// first use.
        /// </summary>
        public void AddComponentUpdateNotification(IComponent component, PropertyDescriptor descriptor)
        {
            var binding = new BindingFactory(descriptor, component);
            if (_additionalComponentsToNotify == null)
            {
                _additionalComponentsToNotify = new List<BindingFactory>();
            }
            _additionalComponentsToNotify.Add(binding);
        }
    }
}
