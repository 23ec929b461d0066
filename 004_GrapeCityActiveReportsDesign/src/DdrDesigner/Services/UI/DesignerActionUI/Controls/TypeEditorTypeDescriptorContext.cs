/*
 * Supplies the type-descriptor context handed to property type editors in designer action panels:
 * the property being edited, the design container, services, and the object that owns the
 * property. Services and the container come from the given service provider, and the owning
 * instance is resolved lazily on first use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class TypeEditorTypeDescriptorContext : ITypeDescriptorContext
    {
        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componetProperty) :
            this(serviceProvider, componetProperty, null)
        {
            
        }

        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componetProperty, Func<ComponentProperty, object> getComponent)
        {
            if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
            _serviceProvider = serviceProvider;
            // Without an IDesignerHost service, Container stays null.
            IDesignerHost host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                _container = host.Container;
            }
            _componentProperty = componetProperty;
            _getComponent = getComponent;
        }

        /// <summary>
        /// Change notifications are not offered through this context, and both notification calls
        /// throw NotSupportedException.
        /// </summary>
        public bool OnComponentChanging()
        {
            throw new NotSupportedException();
        }

        public void OnComponentChanged()
        {
            throw new NotSupportedException();
        }

        public IContainer Container
        {
            get { return _container; }
        }

        public object Instance
        {
            get
            {
                // The result is cached after the first non-null lookup, and a null result is
                // looked up again on the next access. A caller-supplied delegate replaces the
                // default lookup.
                if (_instance == null)
                    _instance = _getComponent != null ? _getComponent(_componentProperty) : GetReportItem();
                return _instance;
            }
        }

        /// <summary>
        /// Picks the owner in this order: the component itself if it is a report item or item
        /// child; the owner that a custom type descriptor reports for this property; the component
        /// again when no selection service exists; otherwise the primary selection if it is an
        /// ARControl, Section or ReportItem, falling back to the component.
        /// </summary>
        private object GetReportItem()
        {
            if (_componentProperty.Component is ReportItem || _componentProperty.Component is IReportItemChild)
            {
                return _componentProperty.Component;
            }
            if (_componentProperty.Component is ICustomTypeDescriptor)
            {
                return ((ICustomTypeDescriptor)_componentProperty.Component).GetPropertyOwner(PropertyDescriptor);
            }
            ISelectionService selectionService = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService == null)
            {
                return _componentProperty.Component;
            }
            ARControl control = selectionService.PrimarySelection as ARControl;
            if (control != null)
            {
                return control;
            }
            Section section = selectionService.PrimarySelection as Section;
            if (section != null)
            {
                return section;
            }
            return (selectionService.PrimarySelection as ReportItem) ?? _componentProperty.Component;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return _componentProperty.Property; }
        }

        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }
    }
}
