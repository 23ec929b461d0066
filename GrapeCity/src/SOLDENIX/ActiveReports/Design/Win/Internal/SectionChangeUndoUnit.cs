/*
 * Records adding or removing a page header or footer on a report section page as an undo unit. A
 * PageSectionToggle built from the old and new sections does the work: undo swaps the state, Close
 * disposes it before the base closes, and the display name is its action name.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using UndoUnit = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService.UndoUnit;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance",
		Justification = "We can't do anything here.")]
	internal sealed class SectionChangeUndoUnit : UndoUnit
	{
		private readonly PageSectionToggle sectionChange;

		/// <summary>
		/// The page must be sited so the undo service can be found; the property name becomes the
		/// unit name.
		/// </summary>
		public SectionChangeUndoUnit(ReportSectionPage page, System.ComponentModel.PropertyDescriptor property,
			PageHeaderFooter oldSection, PageHeaderFooter newSection)
			: base(page.Site.GetService(typeof(UndoService)) as UndoService, property.Name)
		{
			// Whichever section exists is passed along; a null old section marks an addition, and
			// the property name "PageHeader" selects the header, any other name giving false.
			// Adding header H: oldSection null, newSection H gives the toggle H, true, true.
			this.sectionChange = new PageSectionToggle(this.UndoService, oldSection ?? newSection,
				oldSection == null, property.Name == "PageHeader");
		}

		protected override void UndoCore()
		{
			sectionChange.Swap();
		}

		public override void Close()
		{
			// The toggle is released before base.Close runs.
			this.sectionChange.Dispose();
			base.Close();
		}

		public override string DisplayName
		{
			get
			{
				return this.sectionChange.ActionName;
			}
		}
	}
}
