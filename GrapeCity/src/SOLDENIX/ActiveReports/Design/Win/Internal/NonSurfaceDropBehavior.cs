/*
 * When a drag enters a glyph, the base handling runs first. If the drag-drop info classifies the
 * drop as non-surface, the container glyph's component then becomes the logical selection through
 * the notification service.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	class NonSurfaceDropBehavior : DefaultControlBehavior
	{
		public override void OnDragEnter(Glyph glyph, DragEventArgs e_)
		{
			base.OnDragEnter(glyph, e_);
			DragDropInfo dropInfo = new DragDropInfo(this, glyph, e_, false);
			if (dropInfo.IsNonSurfaceDragDrop)
			{
				dropInfo.NotificationService.SetLogicalSelection(dropInfo.ContainerGlyph.Component);
			}
		}
	}
}
