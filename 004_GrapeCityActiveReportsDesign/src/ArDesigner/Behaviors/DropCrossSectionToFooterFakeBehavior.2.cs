/*
 * Lets cross-section controls be dropped from the toolbox onto group, report or page footers by
 * passing the drag events to the complementary section's `DropFromToolboxBehavior`. Every other
 * section type uses `NullBehavior`, so the calls do nothing. Drag-enter is forwarded only when the
 * data deserializes to a toolbox item whose type derives from `CrossSectionControl`. Drag-over,
 * drop and leave are forwarded without that check, so the target behavior receives them even after
 * an enter it never saw.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed partial class DropCrossSectionToFooterFakeBehavior : SectionBehaviorBase
	{
		public DropCrossSectionToFooterFakeBehavior(SectionSurface sectionSurface)
			: base(sectionSurface)
		{
			GrapeCity.ActiveReports.SectionReportModel.Section section = sectionSurface.Section;
			if (section.Type == Document.Section.SectionType.GroupFooter ||
				(section.Type == Document.Section.SectionType.ReportFooter) ||
				(section.Type == Document.Section.SectionType.PageFooter))
			{
				_nativeBehavior = HeaderSurface.BehaviorsList.LocateBehavior<DropFromToolboxBehavior>();
			}
			else
			{
				_nativeBehavior = NullBehavior.Instance;
			}
		}

		private IBehavior NativeBehavior
		{
			get
			{
				return _nativeBehavior;
			}
		}

		private SectionSurface HeaderSurface
		{
			get
			{
				// The complementary section is looked up on first use and then cached.
				_headerSurface = _headerSurface ?? ((SectionSurface)SurfaceItem).GetComplementarySection();
				return _headerSurface;
			}
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			var toolboxService = DesignerHost.GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolboxService == null || !toolboxService.IsToolboxItem(e.Data, DesignerHost))
			{
				return;
			}
			var tbi = toolboxService.DeserializeToolboxItem(e.Data, DesignerHost);
			var type = tbi != null ? BehaviorsImpl.GetToolboxItemType(tbi, DesignerHost) : null;
			if (type != null && type.IsSubclassOf(typeof(GrapeCity.ActiveReports.SectionReportModel.CrossSectionControl)))
			{
				NativeBehavior.OnDragEnter(e);
			}
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			NativeBehavior.OnDragOver(e);
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			NativeBehavior.OnDragDrop(e);
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			NativeBehavior.OnDragLeave(e);
		}
	}
}
