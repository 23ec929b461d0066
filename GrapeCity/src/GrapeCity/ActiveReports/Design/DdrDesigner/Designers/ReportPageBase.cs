/*
 * Base for designer action pages that edit a report. The constructor takes the report component
 * from the given ReportDesigner, creates a property provider for it, and by default adds a
 * vertical StackLayoutManager. It also looks up the master content service from the site's service
 * provider. Derived pages reach the report, designer and provider through the protected and public
 * accessors. SetShadowProperty and SetNestedShadowProperty write values through the designer's
 * ShadowProperties descriptors instead of through the report's own properties.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using Image = System.Drawing.Image;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class ReportPageBase : DesignerActionPage
    {
        private readonly ReportDesigner _reportDesigner;
        private readonly Report _report;
        private readonly PropertyItemProvider _properties;
        private readonly IMasterContentService _masterContentService;


        /// <summary>
        /// The stack layout manager is added to ComponentsToDispose and is not stored in a field;
        /// passing false for needStackLayers skips it entirely.
        /// </summary>
        protected ReportPageBase(ReportDesigner reportDesigner, bool needStackLayers = true)
            : base(reportDesigner.Component.Site, "")
        {
            _reportDesigner = reportDesigner;
            _report = (Report)reportDesigner.Component;
            _properties = PropertyItemProvider.Create(_report);
            if (needStackLayers)
            {
                var layer = new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical };
                ComponentsToDispose.Add(layer);
            }
            // When ServiceProvider is null the lookup is skipped and MasterContentService stays
            // null, just as when the service is not registered.
            if (ServiceProvider != null) _masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
        }

        /// <summary>
        /// Gets Report document that is processed.
        /// </summary>
        public Report Report => _report;

        /// <summary>
        /// Gets Reprot document designer.
        /// </summary>
        protected ReportDesigner ReportDesigner => _reportDesigner;

        /// <summary>Gets property service.</summary>
        protected PropertyItemProvider Properties => _properties;
        /// <summary>Gets control rendering provider.</summary>
        public ControlRendering ControlRendering => new ControlRendering(ServiceProvider, null);

        /// <summary>
        /// Sets property for shadow object (must be reflected afterwards).
        /// </summary>
        /// <param name="property">Property name.</param>
        /// <param name="value">Value.</param>
        public void SetShadowProperty(string property, object value)
        {
            var propertyDescriptor = ReportDesigner.ShadowProperties[property];
            // An unknown property name is ignored silently instead of throwing.
            if (propertyDescriptor == null) return;
            propertyDescriptor.SetValue(ReportDesigner.Component, value);
        }

        /// <summary>
        /// Sets nested property value for shadow object (must be reflected afterwards).
        /// </summary>
        /// <param name="properties">The path to nested property as list of nested property names.</param>
        /// <param name="value">New value for nested property.</param>
        public void SetNestedShadowProperty(string[] properties, object value)
        {
            // For a path like {"A","B","C"}, A's descriptor comes from ShadowProperties and its
            // value on Report becomes the owner. B's descriptor comes from A's child properties,
            // and B's value becomes the new owner. C's descriptor comes from B's children and is
            // then set on B's value. For a single name, the owner is Report itself and the loop
            // does not run. Any missing descriptor or null owner on the way ends the call
            // silently.
            if (properties == null || properties.Length == 0) return;
            var parentPropertyDescriptor = ReportDesigner.ShadowProperties[properties[0]];
            if (parentPropertyDescriptor == null) return;
            var parentComponent = properties.Length == 1 ? Report : parentPropertyDescriptor.GetValue(Report);
            if (parentComponent == null) return;
            for (var i = 1; i < properties.Length; i++)
            {
                var childDescriptorCollection = parentPropertyDescriptor.GetChildProperties();
                if (childDescriptorCollection == null) return;
                parentPropertyDescriptor = childDescriptorCollection[properties[i]];
                if (parentPropertyDescriptor == null) return;
                // The last descriptor is never read, because its owner object is the target that
                // SetValue writes to.
                if (i < properties.Length - 1)
                {
                    parentComponent = parentPropertyDescriptor.GetValue(parentComponent);
                }
                if (parentComponent == null) return;
            }

            parentPropertyDescriptor.SetValue(parentComponent, value);
        }

        /// <summary>
        /// Null when there is no service provider or no IMasterContentService is registered.
        /// </summary>
        public IMasterContentService MasterContentService => _masterContentService;
    }
}
