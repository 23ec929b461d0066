/*
 * Supplies a type-descriptor context for a property being edited in the report designer and
 * forwards every service request to the given provider. The container comes from the designer host
 * when one is registered and otherwise stays null. Instance resolves lazily to a report item and
 * caches it: the bound component if it is a ReportItem or IReportItemChild, otherwise the primary
 * selection if that is a ReportItem, otherwise the bound component anyway.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportItemContext : ITypeDescriptorContext, IServiceProvider
    {
        /// <summary>
        /// Throws on a null provider; the binding is a struct, so this keeps its own copy.
        /// </summary>
        public ReportItemContext(IServiceProvider serviceProvider, BindingFactory componentProperty)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _serviceProvider = serviceProvider;
            var host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                _container = host.Container;
            }
            _componentProperty = componentProperty;
        }

        public IContainer Container
        {
            get
            {
                return _container;
            }
        }

        public object Instance
        {
            get
            {
                // Only a non-null result is cached, so a null component is looked up again on each
                // access.
                if (_instance == null)
                {
                    _instance = GetReportItem();
                }
                return _instance;
            }
        }

        private object GetReportItem()
        {
            if (_componentProperty.Component is ReportItem || _componentProperty.Component is IReportItemChild)
            {
                return _componentProperty.Component;
            }
            // Without a selection service the bound component is returned unchanged.
            var s = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if(s == null)
            {
                return _componentProperty.Component;
            }
            var ri = s.PrimarySelection as ReportItem;
            if (ri != null)
            {
                return ri;
            }
            return _componentProperty.Component;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // Returns the binding's descriptor wrapper, which carries its chosen converter.
                return _componentProperty.Property;
            }
        }
        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }
    }
}
