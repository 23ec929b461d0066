/*
 * Wraps one property of one component so designer UI can read and write it, pick its type
 * converter and find its UI editor, and supplies a descriptor context built on that wrapped
 * property. A BindingFactory is made by Create, either from a descriptor or by looking a property
 * name up on the component. Its constructor settles the converter and editor from the property's
 * attributes, then builds the accessor that GetValue and SetValue go through.
 * ReportItemDescriptorContext holds one BindingFactory, forwards service requests to its provider,
 * and works out lazily which report item counts as the context instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using PropertyAccessor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.PropertyDescriptorEx;

    internal partial struct BindingFactory
    {
        private PropertyAccessor _property;
        private readonly object _component;
        private UITypeEditor _editor;
        private List<BindingFactory> _additionalComponentsToNotify;
        private TypeConverter _typeConverter;

        private BindingFactory(PropertyDescriptor prop, object comp)
        {
            _property = null;
            _component = comp;
            _editor = prop.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            _additionalComponentsToNotify = null;
            _typeConverter = prop.Converter;
            // The attributes are copied into an array once, so the loop below and the accessor
            // built at the end see the same set.
            var attrs = new Attribute[prop.Attributes.Count];
            prop.Attributes.CopyTo(attrs, 0);
            foreach (var a in attrs)
            {
                var typeAttrib = a as TypeConverterAttribute;
                // The converter is replaced when the current converter's simple type name differs
                // from the attribute's ConverterTypeName string; Type.GetType then resolves that
                // string.
                if (typeAttrib != null && _typeConverter.GetType().Name != typeAttrib.ConverterTypeName)
                {
                    try
                    {
                        // The parameterless constructor is tried first. On any exception, the
                        // constructor that takes the property type is tried instead, the form that
                        // converters such as EnumConverter need.
                        _typeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(typeAttrib.ConverterTypeName));
                    }
                    catch
                    {
                        _typeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(typeAttrib.ConverterTypeName), prop.PropertyType);
                    }
                }
                var uiAttrib = a as EditorAttribute;
                // The attribute is used only when GetEditor found no editor. Once one is set,
                // later EditorAttribute entries are ignored, so the first one in the array wins.
                if (_editor == null && uiAttrib != null)
                {
                    _editor = (UITypeEditor)Activator.CreateInstance(Type.GetType(uiAttrib.EditorTypeName));
                }
            }
            // The accessor resolves the same converter from the TypeConverterAttribute in attrs.
            _property = new PropertyAccessor(prop, attrs);
        }

        public static BindingFactory Create(PropertyDescriptor prop, object comp)
        {
            return new BindingFactory(prop, comp);
        }

        /// <summary>
        /// Looks the property up on the instance first, so properties supplied per instance by a
        /// custom type descriptor are found. It then falls back to the type's static properties and
        /// throws only if both lookups miss.
        /// </summary>
        public static BindingFactory Create(object component, string propertyName)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            // An empty name is rejected in the same way as null, with ArgumentNullException.
            if (propertyName == null || propertyName.Length == 0)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            var prop = TypeDescriptor.GetProperties(component)[propertyName];
            if (prop == null)
            {
                prop = TypeDescriptor.GetProperties(component.GetType())[propertyName];
                if (prop == null)
                {
                    throw new ArgumentException("Property '" + propertyName + "' does not exist.");
                }
            }

            return new BindingFactory(prop, component);
        }

        [Obsolete(
            "Use SetValue or GetValue instead of accessing the property descriptor directly. Alternatively, encapsulate the required property of the PropertyDescriptor on this class.")]
        public PropertyAccessor Property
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
            get { return _component; }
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
        /// The value goes through the accessor built in the constructor, and the write is always
        /// made against the stored component.
        /// </summary>
        public void SetValue(object value)
        {
            _property.SetValue(Component, value);
        }

        public object GetValue()
        {
            // In default(BindingFactory) the accessor is null, and in that case null is returned
            // instead of throwing.
            if (_property != null)
            {
                return _property.GetValue(Component);
            }

            return null;
        }

        /// <summary>
        /// Each call wraps another component's property in its own BindingFactory, which settles
        /// its own converter and editor. That wrapper is appended to a list created on the first
        /// call, and duplicates are kept.
        /// </summary>
        public void AddComponentUpdateNotification(IComponent component, PropertyDescriptor propertyDescriptor)
        {
            var propStore = new BindingFactory(propertyDescriptor, component);
            if (_additionalComponentsToNotify == null)
            {
                _additionalComponentsToNotify = new List<BindingFactory>();
            }

            _additionalComponentsToNotify.Add(propStore);
        }
    }

    internal partial class ReportItemDescriptorContext : ITypeDescriptorContext, IServiceProvider
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IContainer _container;
        private readonly BindingFactory _componentProperty;
        private object _instance;

        /// <summary>
        /// The service provider is required. The container stays null when the provider offers no
        /// IDesignerHost.
        /// </summary>
        public ReportItemDescriptorContext(IServiceProvider sp, BindingFactory componentProperty)
        {
            if (sp == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _serviceProvider = sp;
            var designer = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designer != null)
            {
                _container = designer.Container;
            }

            _componentProperty = componentProperty;
        }

        /// <summary>
        /// Always reports that the change may go ahead, and no change notification is sent.
        /// </summary>
        public bool OnComponentChanging()
        {
            return true;
        }

        public void OnComponentChanged()
        {
        }

        public IContainer Container
        {
            get { return _container; }
        }

        public object Instance
        {
            get
            {
                // The result is cached after the first non-null resolution. If GetReportItem
                // returns null, it is recomputed on every access.
                if (_instance == null)
                {
                    _instance = GetReportItem();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Order matters: the component itself wins if it is a report item or a child of one; then
        /// the primary selection if it is a ReportItem, or its parent if it is a child of one; otherwise the bound component.
        /// </summary>
        private object GetReportItem()
        {
            if (_componentProperty.Component is GrapeCity.ActiveReports.PageReportModel.ReportItem ||
                _componentProperty.Component is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)
            {
                return _componentProperty.Component;
            }

            // Without a selection service there is nothing to consult, so the bound component is
            // used.
            var selectionService = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService == null)
            {
                return _componentProperty.Component;
            }

            var reportItem = selectionService.PrimarySelection as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            if (reportItem != null)
            {
                return reportItem;
            }

            // Example: the primary selection is a report item child. Its Parent is returned, or
            // the bound component if Parent is null.
            var reportItemChild = selectionService.PrimarySelection as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
            if (reportItemChild != null)
            {
                reportItem = reportItemChild.Parent;
            }

            return reportItem ?? _componentProperty.Component;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            // Exposes the accessor through the obsolete Property getter.
            get { return _componentProperty.Property; }
        }

        /// <summary>
        /// Every request is forwarded unchanged, so converters and editors that use this context
        /// see the designer's services.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }
    }
}
