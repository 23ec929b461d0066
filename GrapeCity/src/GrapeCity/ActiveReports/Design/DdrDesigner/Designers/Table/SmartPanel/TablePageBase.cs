using System.ComponentModel;
using System.ComponentModel.Design;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides the base page for data regions smart panel pages
    /// </summary>
    internal class TablePageBase : DesignerActionPage
    {
        private readonly TableDesigner _tableDesigner;
        private readonly PageReportModel.Table _table;
        private readonly PropertyItemProvider _properties;

        /// <summary>
        /// Constructs the page.
        /// </summary>
        /// <param name="tableDesigner">The designer.</param>
        /// <param name="registerLayoutManager">Indicates whether to register a stack layout manager.</param>
        protected TablePageBase(TableDesigner tableDesigner, string contentID, bool registerLayoutManager = true)
            : base(tableDesigner.Component.Site, contentID)
        {
            _tableDesigner = tableDesigner;
            // Table and property provider are captured once; a page keeps the table it was built
            // for.
            _table = tableDesigner.ReportItem;
            _properties = PropertyItemProvider.Create(_table);

            // Pages that lay out their own docking pass false to skip the vertical stack layout
            // manager.
            if (registerLayoutManager)
            {
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical });
            }
        }

        /// <summary>
        /// Gets the data region
        /// </summary>
        public PageReportModel.Table Table => _table;

        /// <summary>
        /// Gets the designer
        /// </summary>
        protected TableDesigner TableDesigner => _tableDesigner;

        /// <summary>
        /// Gets the PropertyItemProvider implementation used by this page
        /// </summary>
        protected PropertyItemProvider Properties => _properties;

        /// <summary>
        /// Sets the shadow property to the specified value
        /// </summary>
        /// <param name="name">The name of the shadow property</param>
        /// <param name="value">The value to set the property to</param>
        public void SetShadowProperty(string name, object value)
        {
            var property = TableDesigner.ShadowProperties[name];
            if (property == null)
            {
                // An unknown shadow property name is ignored rather than raising an error.
                return;
            }

            property.SetValue(TableDesigner.Component, value);
        }

        /// <summary>
        /// Raises the ComponentChanged event
        /// </summary>
        protected void RaiseComponentChanged()
        {
            // Change notification is sent only when the table is sited and the host provides an
            // IComponentChangeService; otherwise nothing is raised.
            if (_table != null &&
                _table.Site != null &&
                _table.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService service)
            {
                service.OnComponentChanged(_table, null, null, null);
            }
        }
    }
}
