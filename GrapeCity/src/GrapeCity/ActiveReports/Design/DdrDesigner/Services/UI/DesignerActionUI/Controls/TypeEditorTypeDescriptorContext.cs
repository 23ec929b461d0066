/*
 * Supplies the context a UITypeEditor receives when a property of a designer component is edited
 * in a dialog. Services and the designer container come from the given service provider. The
 * property being edited comes from the ComponentProperty. The object that owns the property is
 * worked out on first use of Instance, either by a caller-supplied delegate or by GetReportItem,
 * and then kept.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// This class supports editing via dialog in the PropertyGrid if
    /// UITypeEditor attribute is set to property of the object.
    /// </summary>
    internal class TypeEditorTypeDescriptorContext : ITypeDescriptorContext
    {
        /// <summary>
        /// Stays null when the service provider offers no IDesignerHost.
        /// </summary>
        private readonly IContainer _container;   
        private readonly IServiceProvider _serviceProvider;
        private ComponentProperty _componentProperty;

        /// <summary>
        /// When set, this delegate replaces GetReportItem for resolving Instance.
        /// </summary>
        private readonly Func<ComponentProperty, object> _getComponent;
        private object _instance;

        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componentProperty)
            : this(serviceProvider, componentProperty, null)
        {
        }

        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componentProperty, Func<ComponentProperty, object> getComponent)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");            
            _serviceProvider = serviceProvider;
            var host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                _container = host.Container;
            }
            _componentProperty = componentProperty;
            _getComponent = getComponent;
        }

        public bool OnComponentChanging()
        {
            throw new NotImplementedException();
        }

        public void OnComponentChanged()
        {
            throw new NotImplementedException();
        }

        public IContainer Container
        {
            get { return _container; }
        }

        public object Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The result is cached only when it is not null. A null result is looked up
                    // again on the next read.
                    _instance = _getComponent != null ? _getComponent(_componentProperty) : GetReportItem();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match wins.
        /// </summary>
        private object GetReportItem()
        {
            // Report items and their children own their properties directly.
            if (_componentProperty.Component is ReportItem || _componentProperty.Component is IReportItemChild)
            {
                return _componentProperty.Component;
            }
            // A custom type descriptor may hand the property to another object. For example, a
            // wrapper component returns the inner item that actually declares PropertyDescriptor.
            var ctd = _componentProperty.Component as ICustomTypeDescriptor;
            if (ctd != null)
            {
                return ctd.GetPropertyOwner(PropertyDescriptor);
            }
            // Without a selection service, the component itself is the fallback.
            var selection = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selection == null)
            {
                return _componentProperty.Component;
            }
            // A selected section-report control or section is preferred over the component.
            if (selection.PrimarySelection is ARControl)
            {
                return (ARControl)selection.PrimarySelection;
            }
            if (selection.PrimarySelection is Section)
            {
                return (Section)selection.PrimarySelection;
            }
            // A page report item in the primary selection is used if there is one. Otherwise the
            // component is returned.
            return (selection.PrimarySelection as ReportItem) ?? _componentProperty.Component;
        }

        /// <summary>
        /// This is also the descriptor passed to GetPropertyOwner above.
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return _componentProperty.Property; }
        }

        /// <summary>
        /// Forwards every request, so a type editor can reach any designer service the host
        /// provides, such as IWindowsFormsEditorService.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }
    }
}
