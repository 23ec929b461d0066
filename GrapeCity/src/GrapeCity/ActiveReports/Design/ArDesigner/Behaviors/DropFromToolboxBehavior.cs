/*
 * Handles dropping toolbox items onto a section. Drag enter asks IToolboxService whether the data
 * is a toolbox item and deserializes it. When the section accepts the item's type, it builds an
 * invisible preview control of the default size and starts a move. Drag over positions that
 * preview through MoveControls and paints its decorations and ruler highlight. Drop invokes the
 * toolbox item on the section at the target rectangle. Cleanup releases capture, tears down the
 * layer, highlight and move when captured, and always clears _toolboxItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DropFromToolboxBehavior : SectionBehaviorBase
	{
		private ToolboxItem _toolboxItem;
		private bool _captured;
		private IDecorationLayer _decorationLayer;

		private PointF _targetPoint;
		private SizeF _size;

		private IControlItemView _fakeControlView;
		private IControlItem _fakeControlItem;

		/// <summary>
		/// Same pointer offset as the library drop, so the new control's origin sits up and to the
		/// left of the cursor.
		/// </summary>
		static readonly Size ControlOriginOffset = new Size(-8, -6);

		public DropFromToolboxBehavior(SectionSurface surfaceItem) : base(surfaceItem) { }

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			if (e.Handled) return;

			IDesignerHost host = DesignerHost;
			var control = HostControl;
			var sectionSurface = (SectionSurface)SurfaceItem;
			IToolboxService ts = host.GetService(typeof(IToolboxService)) as IToolboxService;
			// Data that is not a toolbox item is left unhandled for other behaviors.
			if (ts == null || !ts.IsToolboxItem(e.Data, host)) return;

			e.Effect = DragDropEffects.Copy;
			_toolboxItem = ts.DeserializeToolboxItem(e.Data, host);

			IDecorationLayerSite dls = HostControl;
			if (dls == null)
				throw new InvalidOperationException("Host control must implement IDecorationLayerSite");
			_decorationLayer = dls.CreateDecorationLayer();

			_size = BehaviorsImpl.GetDefaultControlSize(_toolboxItem);

			// With a null item the behavior still captures but builds no preview, so
			// _fakeControlView stays null and drag over draws no decorations.
			if (_toolboxItem != null)
			{
				Type type = BehaviorsImpl.GetToolboxItemType(_toolboxItem, host);
				// Returning here skips Capture, so _captured stays false and the other drag
				// handlers do nothing.
				if (!BehaviorsImpl.AcceptItem(sectionSurface, type)) return;

				if (type != null)
				{
					ARControl arctl;
					// Types that are not ARControl subclasses are previewed as a TextBox.
					if (type.IsSubclassOf(typeof(ARControl)))
					{
						arctl = (ARControl)Activator.CreateInstance(type);
					}
					else
					{
						arctl = (ARControl)Activator.CreateInstance(typeof(TextBox));
					}
					arctl.Visible = false;
					arctl.Bounds = new RectangleF(PointF.Empty, _size);
					_fakeControlItem = sectionSurface.GetControlItem(arctl);

					_fakeControlView = sectionSurface.GetControlView(_fakeControlItem);
					// The endpoints are set so the preview spans the default size, for example a
					// line from (0, 0) to (width, height); a CrossSectionBox keeps its End.Y.
					if (arctl is Line)
					{
						var line = (Line)arctl;
						line.X1 = line.Y1 = 0;
						line.X2 = _size.Width;
						line.Y2 = _size.Height;
					}

					if (arctl is CrossSectionBox)
					{
						var box = (CrossSectionBox)arctl;
						box.Start = PointF.Empty;
						box.End = new PointF(_size.Width, box.End.Y);
					}

					// Cross-section items take their outline height from the item's own bounds
					// rather than the default size.
					if (_fakeControlItem is CrossSectionControlItem)
					{
						_size.Height = _fakeControlItem.Bounds.Height;
					}

					HostControl.ContainerSurface.BeginMove(
						new List<IControlItemView>(HostControl.CreateControlViews(_fakeControlItem, sectionSurface)),
						HitTestPoints.HitMove);
				}
			}

			Group.Capture(this, false);
			_captured = true;
			e.Handled = true;
		}

		public override void OnDragOver(BehaviorDragEventArgs e)
		{
			if (_captured)
			{
				e.Effect = DragDropEffects.Copy;

				var sectionSurface = (SectionSurface)SurfaceItem;
				// local to report, apply margin...
				var rp = sectionSurface.LocalToReport(e.Location + ControlOriginOffset);

				MoveControlsOptions options = ((Control.ModifierKeys & Keys.Alt) == Keys.Alt) ? MoveControlsOptions.KeepSize : 0;
				SizeF offsetSize = HostControl.ContainerSurface.MoveControls(new SizeF(rp), options);

				// The applied offset becomes the absolute target position, which drop uses for the
				// new control's rectangle.
				_targetPoint = (PointF)offsetSize;

				var rect = new RectangleF(_targetPoint, _size);
				_decorationLayer.Clear();
				if (_fakeControlView != null)
				{
					foreach (var item in _fakeControlView.GetDecorations(HitTestPoints.HitMove, offsetSize, DecorationViewOptions.All))
						_decorationLayer.Add(item);
				}

				HostControl.ContainerSurface.PaintDecoration(offsetSize, options);
				BehaviorsImpl.ShowRulersHighlight(sectionSurface, rect);
				e.Handled = true;
			}
		}

		/// <summary>
		/// The override has an empty body, so no feedback handling runs for this behavior.
		/// </summary>
		public override void OnGiveFeedback(BehaviorGiveFeedbackEventArgs e)
		{
			// do nothing
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			if (_captured)
			{
				Cleanup();
				e.Handled = true;
			}
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			if (!_captured)
				return;
			var control = HostControl;
			var sectionSurface = (SectionSurface)SurfaceItem;
			var host = DesignerHost;
			bool hasControl = false;
			if (_toolboxItem != null)
			{
				Type type = BehaviorsImpl.GetToolboxItemType(_toolboxItem, host);
				try
				{
					// Re-resolves the type by its assembly-qualified name and falls back to the
					// toolbox type if that lookup returns null or throws; the result only decides
					// hasControl.
					type = (type != null ? (Type.GetType(type.AssemblyQualifiedName) ?? type) : null);
				}
				catch (Exception)
				{
					// the type can't be loaded, keep the toolbox type
				}
				if (type is not null)
					hasControl = type.IsSubclassOf(typeof(Control)) || type.IsSubclassOf(typeof(ARControl));
				var rect = new RectangleF(_targetPoint, _size);
				// The target rectangle is converted to local coordinates without rounding before
				// the toolbox item creates the component.
				sectionSurface.InvokeToolboxItem(_toolboxItem, SurfaceItem.ReportToLocalNoRound(rect));
				control.Parent.Invalidate();
			}

			if (hasControl)
			{
				host.Activate();
				control.Focus();
			}

			Cleanup();
			e.Handled = true;
		}

		private void Cleanup()
		{
			// The guard lets both leave and drop call Cleanup without releasing twice.
			if (_captured)
			{
				Group.Release(this);
				_captured = false;
				var control = HostControl;
				control.RemoveDecorationLayer(_decorationLayer);
				BehaviorsImpl.HideRulersHighlight(HostControl);

				control.ContainerSurface.EndMove();
			}
			_toolboxItem = null;
		}
	}
}
