/*
 * Base page for section wizard pages. It keeps the designer, exposes the designer's component as a
 * Section, and uses the component's Site as the page's service provider. By default it lays the
 * page's child controls out in a vertical stack, and derived pages add their editors in their own
 * constructors.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    class ReportSectionPageBase: DesignerActionPage
    {
        private readonly ReportSectionDesigner _designer;
        private readonly Section _section;

        protected ReportSectionPageBase(ReportSectionDesigner designer) : this(designer, true)
        {
        }

        /// <summary>
        /// Pass false for useStackLayout to skip the stack manager and leave the layout to the
        /// derived page.
        /// </summary>
        protected ReportSectionPageBase(ReportSectionDesigner designer, bool useStackLayout) : base(designer.Component.Site, "")
        {
            _designer = designer;
            // The as-cast yields null for a component that is not a Section, and derived pages
            // then see a null Section.
            _section = designer.Component as Section;
            if(useStackLayout)
            {
                var layoutManager = new StackLayoutManager(this, ServiceProvider);
                layoutManager.Direction = StackLayoutDirection.Vertical;
                // Adding the manager to ComponentsToDispose ties its lifetime to the page.
                ComponentsToDispose.Add(layoutManager);
            }
        }

        protected Section Section
        {
            get { return _section; }
        }

        protected SectionReportComponentDesigner Designer
        {
            get { return _designer; }
        }
    }
}
