/*
 * Supplies the shared base for designer action pages that edit a report. The constructor takes the
 * report from the designer's component, builds a property provider for it, optionally attaches a
 * vertical stack layout, and looks up the master content service. The two shadow-property setters
 * write values through the designer's shadow property table rather than straight onto the report,
 * doing nothing when a name in the path is unknown.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    class ReportPageBase : DesignerActionPage
    {
        private readonly ReportDesigner _reportDesigner;
        /// <summary>
        /// Held per page instance, so Report returns the report of the designer that constructed
        /// this page.
        /// </summary>
        private readonly Report _report;
        private readonly PropertyItemProvider _properties;
        private readonly IMasterContentService _masterContentService;

        /// <summary>
        /// With needLayout false no layout manager is created, so the derived page must arrange its
        /// own controls. The layout goes into ComponentsToDispose so it is released together with
        /// the page.
        /// </summary>
        protected ReportPageBase(ReportDesigner reportDesigner, bool needLayout = true) : base(reportDesigner.Component.Site, "")
        {
            this._reportDesigner = reportDesigner;
            _report = (Report)reportDesigner.Component;
            _properties = PropertyItemProvider.Create(_report);

            if (needLayout)
            {
                StackLayoutManager layout = new StackLayoutManager(this, ServiceProvider);
                layout.Direction = StackLayoutDirection.Vertical;
                this.ComponentsToDispose.Add(layout);
            }
            // Without a service provider the lookup is skipped and MasterContentService stays
            // null, so callers must check it.
            if(this.ServiceProvider != null)
                _masterContentService = this.ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
        }

        public Report Report => _report;

        protected ReportDesigner ReportDesigner => this._reportDesigner;
        protected PropertyItemProvider Properties => this._properties;

        /// <summary>
        /// Each read builds a new ControlRendering, so it is cheap to hold only as long as it is
        /// needed.
        /// </summary>
        public ControlRendering ControlRendering => new ControlRendering(ServiceProvider, null);

        public void SetShadowProperty(string propertyName, object value)
        {
            var property = _reportDesigner.ShadowProperties[propertyName];
            if (property == null)
                return;
            property.SetValue(_reportDesigner.Component, value);
        }

        /// <summary>
        /// Walks a dotted path one name at a time. For ["A","B","C"], A's value is read from
        /// Report; at i=1 child B is found and its value read from A's value; at i=2 child C is
        /// found but not read, because it is the final target. C is then set on B's value. A null
        /// path, an unknown name or a null intermediate value ends the call without writing
        /// anything.
        /// </summary>
        public void SetNestedShadowProperty(string[] propertyNames, object value)
        {
            if (propertyNames == null || propertyNames.Length == 0)
                return;
            var shadowProperty = _reportDesigner.ShadowProperties[propertyNames[0]];
            if (shadowProperty == null)
                return;
            var parentObj = shadowProperty.GetValue(Report);
            if (parentObj == null)
                return;
            for (int i = 1; i < propertyNames.Length; ++i)
            {
                var children = shadowProperty.GetChildProperties();
                if (children == null)
                    return;
                shadowProperty = children[propertyNames[i]];
                if (shadowProperty == null)
                    return;
                if (i < propertyNames.Length - 1)
                    parentObj = shadowProperty.GetValue(parentObj);
                if (parentObj == null)
                    return;
            }
            shadowProperty.SetValue(parentObj, value);
        }

        public IMasterContentService MasterContentService => _masterContentService;
    }
}
