/*
 * Adapts property descriptors and type-descriptor contexts for the report designer's property
 * editors. DelegatingPropertyDescriptor forwards value reads, writes, resets, serialization checks
 * and type information to a wrapped descriptor. It reports its own converter and the attributes it
 * was given instead of the wrapped descriptor's. DesignerTypeDescriptorContext gives editors an
 * ITypeDescriptorContext built from a service provider and a PropertyEditorContext. It takes
 * Container from the designer host, if there is one, passes service lookups through, and resolves
 * Instance to a report item once, then caches it.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Forwards the value related methods to a wrapped PropertyDescriptor
    /// and exposes a substitute type converter.
    /// </summary>
    internal sealed class DelegatingPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Wrapped descriptor; every member below except Converter passes straight through to it.
        /// </summary>
        private readonly PropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Converter reported to callers in place of the wrapped descriptor's own.
        /// </summary>
        private readonly TypeConverter _converter;

        /// <summary>
        /// The base takes the wrapped property's name but the supplied attribute array, so
        /// Attributes reflects that array rather than the wrapped descriptor; property is
        /// dereferenced here and must not be null.
        /// </summary>
        public DelegatingPropertyDescriptor(PropertyDescriptor property, TypeConverter converter, Attribute[] attributes)
            : base(property.Name, attributes)
        {
            _propertyDescriptor = property;
            _converter = converter;
        }

        public override bool CanResetValue(object component)
        {
            return _propertyDescriptor.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return _propertyDescriptor.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _propertyDescriptor.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _propertyDescriptor.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _propertyDescriptor.ShouldSerializeValue(component);
        }

        public override Type ComponentType
        {
            get { return _propertyDescriptor.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return _propertyDescriptor.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return _propertyDescriptor.PropertyType; }
        }

        /// <summary>
        /// The only member that does not forward to the wrapped descriptor.
        /// </summary>
        public override TypeConverter Converter
        {
            get { return _converter; }
        }
    }

    // An ITypeDescriptorContext that resolves the report item being edited.
    internal class DesignerTypeDescriptorContext : ITypeDescriptorContext
    {
        /// <summary>
        /// Stays null when the service provider offers no IDesignerHost.
        /// </summary>
        private readonly IContainer _container;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// PropertyEditorContext is a struct, so this field holds a copy taken at construction.
        /// </summary>
        private PropertyEditorContext _componentProperty;
        /// <summary>
        /// Cache for Instance; it is filled on first read.
        /// </summary>
        private object _instance;

        public DesignerTypeDescriptorContext(IServiceProvider serviceProvider, PropertyEditorContext componentProperty)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _serviceProvider = serviceProvider;

            var host = _serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost))
                as System.ComponentModel.Design.IDesignerHost;
            if (host != null)
            {
                _container = host.Container;
            }

            _componentProperty = componentProperty;
        }

        public bool OnComponentChanging()
        {
            throw new NotSupportedException();
        }

        public void OnComponentChanged()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the container representing this TypeDescriptorContext.
        /// </summary>
        /// <value>
        /// The container.
        /// </value>
        public IContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Gets the object that is connected with this TypeDescriptorContext.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public object Instance
        {
            get
            {
                // If GetReportItem yields null, for example because the component is null, the
                // lookup runs again on the next read.
                if (_instance == null)
                {
                    _instance = GetReportItem();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Resolution order: the component itself if it is a ReportItem or IReportItemChild;
        /// otherwise the primary selection if it is a ReportItem; otherwise the parent of a primary
        /// selection that is an IReportItemChild; otherwise the component.
        /// </summary>
        private object GetReportItem()
        {
            if (_componentProperty.Component is ReportItem || _componentProperty.Component is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)
            {
                return _componentProperty.Component;
            }
            // Without a selection service there is nothing else to inspect, so the component is
            // used.
            var s = _serviceProvider.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            if (s == null)
            {
                return _componentProperty.Component;
            }
            var reportItem = s.PrimarySelection as ReportItem;
            if (reportItem != null)
            {
                return reportItem;
            }
            var child = s.PrimarySelection as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
            if (child != null)
            {
                reportItem = child.Parent;
                // A child with no parent falls through to the component fallback.
                if (reportItem != null)
                {
                    return reportItem;
                }
            }
            return _componentProperty.Component;
        }

        /// <summary>
        /// Gets the PropertyDescriptor for this TypeDescriptorContext.
        /// </summary>
        /// <value>
        /// The property descriptor.
        /// </value>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return _componentProperty.Property; }
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type serviceType.-or- null if there is no service object of type serviceType.
        /// </returns>
        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }
    }
}
