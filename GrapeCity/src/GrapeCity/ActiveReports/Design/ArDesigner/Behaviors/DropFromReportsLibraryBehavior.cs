/*
 * Handles dragging a serialized library entry onto a section and adds it at the drop point. Drag
 * enter accepts only SerializedDataEntry data, starts a move with a throwaway TextBox view and
 * captures the behavior group so later drag events come here. Drag over turns the offset pointer
 * into a target point through MoveControls. Drop adds the entry through AddToReport inside a
 * transaction and selects the new control. _captured pairs each Capture with a Release on leave or
 * drop.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DropFromReportsLibraryBehavior : SectionBehaviorBase
	{
		/// <summary>
		/// Shifts the pointer so the control origin sits up and to the left of the cursor; for
		/// example, a local point of (100, 50) becomes (92, 44) before conversion.
		/// </summary>
		static readonly Size ControlOriginOffset = new Size(-8, -6);

		public DropFromReportsLibraryBehavior(SectionSurface surfaceItem) : base(surfaceItem) { }

		private bool _captured;
		private PointF _targetPoint;

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			if (e.Handled) return;
			bool dataPresent = e.Data.GetDataPresent(typeof(GrapeCity.ActiveReports.Design.Win.Internal.SerializedDataEntry));
			if (!dataPresent) return;

			var sectionSurface = (SectionSurface)SurfaceItem;

			// The TextBox only supplies a preview view for the move and is never added to the
			// report.
			var textBox = new TextBox();
			HostControl.ContainerSurface.BeginMove(
				new List<IControlItemView>(HostControl.CreateControlViews(sectionSurface.GetControlItem(textBox), sectionSurface)),
				HitTestPoints.HitMove);
			e.Effect = DragDropEffects.Copy;

			Group.Capture(this, false);
			_captured = true;
			e.Handled = true;
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			if (_captured)
			{
				var rp = ((SectionSurface)SurfaceItem).LocalToReport(e.Location + ControlOriginOffset);

				MoveControlsOptions options = ((Control.ModifierKeys & Keys.Alt) == Keys.Alt) ? MoveControlsOptions.KeepSize : 0;
				SizeF offsetSize = HostControl.ContainerSurface.MoveControls(new SizeF(rp), options);
				// The applied offset is used directly as the drop position, because the requested
				// move is the absolute report point rather than a delta from drag enter.
				_targetPoint = (PointF)offsetSize;

				e.Effect = DragDropEffects.Copy;
				e.Handled = true;
			}
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			if (_captured)
			{
				Group.Release(this);
				_captured = false;
				e.Handled = true;
			}
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			if (_captured)
			{
				var item = (GrapeCity.ActiveReports.Design.Win.Internal.SerializedDataEntry)e.Data.GetData(typeof(GrapeCity.ActiveReports.Design.Win.Internal.SerializedDataEntry));

				var sectionSurface = (SectionSurface)SurfaceItem;

				ARControl newControl = null;
				// The first callback creates the control from the entry at _targetPoint; the
				// second replaces the current selection with the new control.
				BehaviorsImpl.DoTransaction(DesignerHost, $"Importing '{item.Name}' from library", _ =>
				{
					newControl = GrapeCity.ActiveReports.Design.Win.Internal.ReportPartExtensions.AddToReport(item, DesignerHost, sectionSurface, _targetPoint);
				}, (_) =>
				{
					var selService = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
					selService?.SetSelectedComponents(new IComponent[] { newControl }, SelectionTypes.Replace);
				});
				HostControl.Parent.Invalidate();

				Group.Release(this);
				_captured = false;
				e.Handled = true;
			}
		}
	}
}
