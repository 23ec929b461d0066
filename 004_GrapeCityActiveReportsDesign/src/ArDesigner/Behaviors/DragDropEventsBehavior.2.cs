/*
 * Forwards a section's drag-and-drop events to the EUD service's OnCallDrag handlers and copies
 * the `Effect` they set back onto the behavior's event. When the EUD service is a `Designer`, the
 * handlers receive new arguments with the location converted to screen coordinates. Drag-leave
 * passes its event on unchanged. With no host control or no service, the `Effect` stays as it was.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.Drawing;
using System.Windows.Forms;
using DragEventArgs = System.Windows.Forms.DragEventArgs;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DragDropEventsBehavior : SectionBehaviorBase
	{
		public DragDropEventsBehavior(SectionSurface sectionSurface)
			: base(sectionSurface)
		{
		}

		private IARDesignerService EudService {
			get {
				if (HostControl != null)
				{
					return HostControl.EUDService;
				}
				return null;
			}
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			var args = ConvertArgs(e);
			EudService?.OnCallDragDrop(this, args);
			e.Effect = args.Effect;
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			EudService?.OnCallDragLeave(this, e);
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			var args = ConvertArgs(e);
			EudService?.OnCallDragEnter(this, args);
			e.Effect = args.Effect;
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			var args = ConvertArgs(e);
			EudService?.OnCallDragOver(this, args);
			e.Effect = args.Effect;
		}

		/// <summary>
		/// The conversion goes from surface-local coordinates to host-control coordinates and then
		/// to screen coordinates; any other service receives the original argument object.
		/// </summary>
		private DragEventArgs ConvertArgs(BehaviorDragEventArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException(nameof(args));
			}
			if (EudService is Designer)
			{
				var pt = HostControl.LocalToScreen(SurfaceItem, args.Location);
				Point point = HostControl.PointToScreen(pt);
				return new DragEventArgs(args.Data, args.KeyState, point.X, point.Y, args.AllowedEffect, args.Effect);
			}
			return args;
		}
	}
}
