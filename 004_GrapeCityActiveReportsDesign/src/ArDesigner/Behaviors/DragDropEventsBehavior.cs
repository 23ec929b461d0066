/*
 * Forwards OLE drag-and-drop events on a section to the end-user designer service and copies the
 * drop effect it chooses back into the behavior's event args.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	/// <summary>
	/// Handles OLE DnD events
	/// </summary>
	internal sealed class DragDropEventsBehavior : SectionBehaviorBase
	{
		public DragDropEventsBehavior(SectionSurface surfaceItem)
			: base(surfaceItem)
		{ }

		#region private

		IARDesignerService EudService
		{
			get { return HostControl != null ? HostControl.EUDService : null; }
		}

		#endregion

		#region IBehavior implementation

		public override void OnDragDrop(BehaviorDragEventArgs drgevent)
		{
			DragEventArgs ee = ConvertArgs(drgevent);
			if (EudService != null)
				EudService.OnCallDragDrop(this, ee);
			// Copying the effect back lets the drag source see the service's decision.
			drgevent.Effect = ee.Effect;
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			if (EudService != null)
				EudService.OnCallDragLeave(this, e);
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			DragEventArgs ee = ConvertArgs(e);
			if (EudService != null)
				EudService.OnCallDragEnter(this, ee);
			e.Effect = ee.Effect;
		}

		public override void OnDragOver(BehaviorDragEventArgs drgevent)
		{
			DragEventArgs ee = ConvertArgs(drgevent);
			if (EudService != null)
				EudService.OnCallDragOver(this, ee);
			drgevent.Effect = ee.Effect;
		}

		/// <summary>
		/// Throws ArgumentNullException for null args. When the service is a Designer, the location
		/// is converted from section-local to screen coordinates for a new DragEventArgs. Otherwise
		/// the original args object is passed through unchanged.
		/// </summary>
		DragEventArgs ConvertArgs(BehaviorDragEventArgs args)
		{
			if (args == null)
				throw new System.ArgumentNullException(nameof(args));
			if (EudService is Designer)
			{
				Point pt = HostControl.LocalToScreen(SurfaceItem, args.Location);
				pt = HostControl.PointToScreen(pt);
				return new DragEventArgs(args.Data, args.KeyState, pt.X, pt.Y, args.AllowedEffect, args.Effect);
			}
			return args;
		}
		#endregion
	}
}
