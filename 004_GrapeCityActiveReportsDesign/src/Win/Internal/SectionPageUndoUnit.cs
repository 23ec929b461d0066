/*
 * Undo step for a page header or footer section of a report section page. Undo swaps a
 * SectionChange, and Close disposes it before the base close runs.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using UndoUnit = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService.UndoUnit;
    internal sealed class SectionPageUndoUnit : UndoUnit
    {
        private readonly SectionChange sectionChange;

        public SectionPageUndoUnit(ReportSectionPage sectionPage, PropertyDescriptor propertyDescriptor, PageHeaderFooter oldSectionValue,
            PageHeaderFooter newSectionValue) : 
            base(sectionPage.Site.GetService(typeof(UndoService)) as UndoService, propertyDescriptor.Name)
        {
            // Passes whichever section is not null, whether the old section was null, and whether
            // the property is PageHeader. Any other property name counts as not the header.
            // Example: an old value of null with a new footer passes the footer, true and false.
            this.sectionChange = new SectionChange(this.UndoService, oldSectionValue ?? newSectionValue, oldSectionValue is null, 
                propertyDescriptor.Name == "PageHeader");
        }

        protected override void UndoCore()
        {
            this.sectionChange.Swap();
        }

        public override void Close()
        {
            this.sectionChange.Dispose();
            base.Close();
        }

        public override string DisplayName => this.sectionChange.ActionName;
    }
}
