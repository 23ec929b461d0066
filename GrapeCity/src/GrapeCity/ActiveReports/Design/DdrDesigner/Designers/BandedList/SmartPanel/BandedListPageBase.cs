using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    /// <summary>
    /// Base class for the banded list smart-panel pages. It holds the designer, the component and
    /// the property provider for them.
    /// </summary>
    internal class BandedListPageBase : DesignerActionPage
    {
        private readonly BandedListDesigner _bandedListDesigner;
        private readonly BandedListComponent _bandedList;
        private readonly PropertyItemProvider _properties;

        /// <summary>
        /// Initializes a new instance of <see cref="BandedListPageBase"/> given a smartpanel Id.
        /// </summary>
        /// <param name="designer">The <see cref="BandedListDesigner"/>associated with the page.</param>
        /// <param name="panelId">String that identifies this panel.</param>
        protected BandedListPageBase(BandedListDesigner designer, string panelId)
            : this(designer, true, panelId)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="BandedListPageBase"/> given a smartpanel Id.
        /// </summary>
        /// <param name="designer">The <see cref="BandedListDesigner"/>associated with the page.</param>
        /// <param name="stackElements">Whether the child controls are stacked vertically by a StackLayoutManager.</param>
        /// <param name="panelId">String that identifies this panel.</param>
        protected BandedListPageBase(BandedListDesigner designer, bool stackElements, string panelId)
            : base(designer.Component.Site, panelId)
        {
            // designer.Component and its Site are already read by the base constructor call, so a
            // designer without a component fails before this line.
            _bandedListDesigner = designer;
            _bandedList = designer.BandedListComponent;
            _properties = PropertyItemProvider.Create(designer.Component);
            if (stackElements)
            {
                var stackLayoutManager = new StackLayoutManager(this, this.ServiceProvider);
                stackLayoutManager.Direction = GrapeCity.ActiveReports.Design.Controls.StackLayoutDirection.Vertical;
                // Registered for disposal so the layout manager goes away together with the page.
                this.ComponentsToDispose.Add(stackLayoutManager);
            }
        }

        /// <summary>
        /// Gets the <see cref="BandedListComponent"/> instance associated with this page.
        /// </summary>
        protected BandedListComponent BandedListComponent
        {
            get { return _bandedList; }
        }

        /// <summary>
        /// Gets the <see cref="CustomReportItem"/> instance associated with the <see cref="DesignerActionPage"/>.
        /// </summary>
        protected CustomReportItem ReportItem
        {
            get { return _bandedList.CustomReportItem; }
        }

        /// <summary>
        /// Gets the <see cref="BandedListDesigner"/>
        /// instance associated with this page.
        /// </summary>
        protected BandedListDesigner BandedListDesigner
        {
            get { return _bandedListDesigner; }
        }

        /// <summary>
        /// Gets the <see cref="PropertyItemProvider"/> instance associated
        /// with this page.
        /// </summary>
        protected PropertyItemProvider Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Notifies the designer that the component changed.
        /// </summary>
        protected void RaiseComponentChanged()
        {
            // Each step may be null, and the notification is skipped silently when any of them is
            // missing.
            if (_bandedListDesigner.Component != null)
            {
                if (_bandedListDesigner.Component.Site != null)
                {
                    // Add neccessary null checks.
                    IComponentChangeService componentChanged = _bandedListDesigner.Component.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
                    if (componentChanged == null)
                    {
                        return;
                    }
                    // Null member, old and new values report an unspecified change to the whole
                    // component.
                    componentChanged.OnComponentChanged(_bandedListDesigner.Component, null, null, null);
                }
            }
        }
    }
}
