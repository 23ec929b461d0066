/*
 * For footer sections, routes toolbox drag-and-drop to the DropFromToolboxBehavior of the
 * complementary section, so cross-section controls dropped on a footer are handled there. Other
 * sections route every event to NullBehavior.
 */
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DropCrossSectionToFooterFakeBehavior : SectionBehaviorBase
	{
		private readonly IBehavior _nativeBehavior;

		private SectionSurface _headerSurface;

		public DropCrossSectionToFooterFakeBehavior(SectionSurface surfaceItem)
			: base(surfaceItem)
		{
			var section = surfaceItem.Section;
			if (section.Type == Document.Section.SectionType.GroupFooter ||
				section.Type == Document.Section.SectionType.PageFooter ||
				section.Type == Document.Section.SectionType.ReportFooter)
			{
				// Resolving HeaderSurface here caches the complementary section at construction
				// time.
				_nativeBehavior = HeaderSurface.BehaviorsList.LocateBehavior<DropFromToolboxBehavior>();
			}
			else
				_nativeBehavior = NullBehavior.Instance;
		}

		private IBehavior NativeBehavior
		{
			get { return _nativeBehavior; }
		}

		private SectionSurface HeaderSurface
		{
			get
			{
				_headerSurface = _headerSurface ?? ((SectionSurface)SurfaceItem).GetComplementarySection();
				return _headerSurface;
			}
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			// DragEnter forwards only toolbox data whose type derives from CrossSectionControl.
			// DragOver, DragDrop and DragLeave are forwarded unconditionally, leaving their
			// filtering to the native behavior.
			if (!(DesignerHost.GetService(typeof(IToolboxService)) is IToolboxService ts) || !ts.IsToolboxItem(e.Data, DesignerHost))
				return;

			var toolboxItem = ts.DeserializeToolboxItem(e.Data, DesignerHost);
			var type = toolboxItem != null ? BehaviorsImpl.GetToolboxItemType(toolboxItem, DesignerHost) : null;
			if (type != null && type.IsSubclassOf(typeof(GrapeCity.ActiveReports.SectionReportModel.CrossSectionControl)))
			{
				NativeBehavior.OnDragEnter(e);
			}
		}

		public override void OnDragOver(BehaviorDragEventArgs drgevent)
		{
			NativeBehavior.OnDragOver(drgevent);
		}

		public override void OnDragDrop(BehaviorDragEventArgs drgevent)
		{
			NativeBehavior.OnDragDrop(drgevent);
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			NativeBehavior.OnDragLeave(e);
		}
	}
}
