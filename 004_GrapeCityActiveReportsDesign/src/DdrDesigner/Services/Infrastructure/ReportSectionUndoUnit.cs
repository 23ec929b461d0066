/*
 * Records a page header or footer appearing or disappearing on a sited ReportSectionPage as an
 * undo unit. It wraps the shared section toggle, which supplies the display name and is disposed
 * on Close.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    using TransactedSectionChange = GrapeCity.ActiveReports.Design.Win.Internal.PageSectionToggle;
	sealed class ReportSectionUndoUnit : UndoService.UndoUnit
	{
		private readonly TransactedSectionChange sectionChange;

		public ReportSectionUndoUnit(ReportSectionPage sectionPage, PropertyDescriptor propertyDescriptor, PageHeaderFooter oldSectionValue, PageHeaderFooter newSectionValue) :
			base(sectionPage.Site.GetService(typeof(UndoService)) as UndoService, propertyDescriptor.Name)
		{
			// The toggle gets whichever section is non-null, whether the section was created (old
			// value null), and whether the property is PageHeader. For example, adding a header
			// passes the new header, true, true.
			sectionChange = new TransactedSectionChange(UndoService, oldSectionValue ?? newSectionValue, oldSectionValue == null, propertyDescriptor.Name == nameof(ReportSectionPage.PageHeader));
		}

		protected override void UndoCore()
		{
			sectionChange.Swap();
		}

		public override void Close()
		{
			sectionChange.Dispose();
			base.Close();
		}

		public override string DisplayName => sectionChange.ActionName;
	}
}
