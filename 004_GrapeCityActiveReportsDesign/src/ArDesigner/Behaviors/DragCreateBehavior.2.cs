/*
 * Lets the user draw a new report control onto a section: press the left button while a toolbox
 * item is selected, drag, then release. Mouse-down resolves the item from the toolbox service, or
 * else from the EUD service, and starts a move on the container surface with a hidden control
 * whose view previews the shape. Mouse-move snaps the end point through that move and repaints the
 * preview, mouse-up inserts the item through the section surface, and Escape cancels. `_ptStart`,
 * `_ptEnd`, `_activeSurface`, `_constraints` and `_captured` carry the drag between these calls.
 * Cross-section controls are drawn on the complementary section, so Y values are shifted by the
 * offset between the two surfaces.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Win;
using ComponentModel_Design = System.ComponentModel.Design;
using Drawing_Design = System.Drawing.Design;


namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed partial class DragCreateBehavior : SectionBehaviorBase
	{
		#region ctor

		static DragCreateBehavior()
		{
			// (-1,-1) marks a point that has not been set; if `_ptEnd` still holds it at mouse-up,
			// no control is created.
			PtEmpty = new Point(-1, -1);
		}

		public DragCreateBehavior(SectionSurface sectionSurface)
			: base(sectionSurface)
		{
			_ptStart = _ptEnd = PtEmpty;
		}

		#endregion

		#region behavior methods
		/// <summary>
		/// A drag begins only on an unhandled left press whose toolbox item resolves to a type.
		/// </summary>
		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			IARDesignerService eudService = HostControl.EUDService;
			var tbService = DesignerHost.GetService(typeof(System.Drawing.Design.IToolboxService)) as IToolboxService;
			// A real toolbox service, other than `DefaultToolboxService`, takes precedence;
			// otherwise the EUD service's item is kept as a plain object and turned into a
			// `ToolboxItem` by `GetToolItem`.
			if (tbService != null && !(tbService is DefaultToolboxService))
			{
				_selectedToolboxItem = tbService.GetSelectedToolboxItem();
			}
			else if (eudService != null)
			{
				_oldSelectedToolboxItem = eudService.ToolBoxItem;
			}

			if (_selectedToolboxItem == null && _oldSelectedToolboxItem == null)
			{
				return;
			}

			ToolboxItem tbi = _selectedToolboxItem ?? GetToolItem(_oldSelectedToolboxItem);

			var ctrlType = BehaviorsImpl.GetToolboxItemType(tbi, DesignerHost);
			if (ctrlType == null)
			{
				return;
			}

			var ds = (SectionSurface)SurfaceItem;
			// If the section refuses this type, the event is still marked handled, but no drag
			// starts.
			if (!BehaviorsImpl.AcceptItem(ds, ctrlType))
			{
				e.Handled = true;
				return;
			}

			var sel = DesignerHost.GetService(typeof(ComponentModel_Design.ISelectionService)) as ComponentModel_Design.ISelectionService;
			sel?.SetSelectedComponents(new object[] { SurfaceItem.Section }, ComponentModel_Design.SelectionTypes.Replace);

			_ptStart = e.Location;
			_isLine = false;
			_isCSC = false;

			ARControl ctrl;
			// Types that do not derive from `ARControl` get a TextBox only to drive the preview
			// and the move; the original toolbox item is still the one inserted later.
			if (ctrlType.IsSubclassOf(typeof(ARControl)))
			{
				ctrl = (ARControl)Activator.CreateInstance(ctrlType);
			}
			else
			{
				ctrl = (ARControl)Activator.CreateInstance(typeof(SectionReportModel.TextBox));
			}

			_isLine = (ctrl is Line || ctrl is CrossSectionLine);
			_activeSurface = ds;
			// The start point is moved into the complementary surface's coordinates. For example,
			// with that surface's top at 200, this one's at 50 and a start Y of 30, the start Y
			// becomes 30 - 150 = -120.
			if (ctrl is CrossSectionControl)
			{
				_activeSurface = ds.GetComplementarySection();
				_ptStart.Y -= _activeSurface.Bounds.Top - ds.Bounds.Top;
				_isCSC = true;
			}

			_constraints = HostControl.ContainerSurface;

			var cis = _activeSurface.GetControlItem(ctrl);
			_fakeControlView = _activeSurface.GetControlView(cis);

			// The control is hidden and has empty bounds, so only the decorations show. Lines are
			// anchored by their start point, and other controls by their top-left corner.
			ctrl.Visible = false;
			ctrl.Bounds = Rectangle.Empty;
			_constraints.BeginMove(
				new[] { _activeSurface.GetControlView(cis) },
				_isLine ? HitTestPoints.Start : HitTestPoints.TopLeft
			);

			// Capture sends later mouse and key events to this behavior until `Cleanup` releases
			// it.
			Group.Capture(this, true);
			_captured = true;
			e.Handled = true;
			_decorationLayer = HostControl.CreateDecorationLayer();
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			var view = HostControl;
			// With no drag in progress, only the cursor is set: the toolbox service's own cursor
			// if it sets one, a cross if an item is selected, and otherwise the default.
			if (!_captured)
			{
				if (!e.Handled)
				{
					var dh = DesignerHost;
					if (_toolboxService == null)
					{
						_toolboxService = dh.GetService(typeof(IToolboxService)) as IToolboxService;
					}
					bool isTooltipItem = false;
					if (_toolboxService != null)
					{
						isTooltipItem = (_toolboxService.GetSelectedToolboxItem(dh) != null);
					}
					else if (view.EUDService != null)
					{
						if (view.EUDService.ToolBoxItem != null)
						{
							isTooltipItem = true;
						}
					}
					if (_toolboxService != null && _toolboxService.SetCursor())
					{
						e.Handled = true;
					}
					else if (isTooltipItem)
					{
						view.Cursor = Cursors.Cross;
						e.Handled = true;
					}
					else
					{
						view.Cursor = Cursors.Default;
					}
				}
				return;
			}

			_ptEnd = e.Location;
			var s = (SectionSurface)SurfaceItem;
			// The end point gets the same shift into the active surface's coordinates that the
			// start point got at mouse-down.
			_ptEnd.Y -= _activeSurface.Bounds.Top - s.Bounds.Top;

			var vpb = _fakeControlView as PageBreakView;
			// For a page break the start Y follows the end Y, so both points stay on one row.
			if (vpb != null)
			{
				_ptStart.Y = _ptEnd.Y;
			}

			var start = new SizeF(SurfaceItem.LocalToReport(_ptEnd));
			// Holding Ctrl asks the move to expand the container. When the snapped position
			// differs from the raw one, the snapped position replaces the end point.
			var dragModifier = ((Control.ModifierKeys & Keys.Control) == Keys.Control) ? MoveControlsOptions.AutoExpandContainer : MoveControlsOptions.None;
			SizeF snap = _constraints.MoveControls(start, dragModifier);
			if (!start.Equals(snap))
			{
				_ptEnd = (Point)SurfaceItem.ReportToLocal(snap);
			}

			if (_isCSC)
			{
				// For footer sections the end Y becomes the pointer's Y in the complementary
				// surface, capped at that surface's height. For example, with a height of 100 and
				// the pointer at 60 there, the offset is -40 and the end Y is 60; with the pointer
				// at 130 the offset is 30 and the end Y stays 100.
				if (s.Section is PageFooter || s.Section is ReportFooter || s.Section is GroupFooter)
				{
					_ptEnd.Y = _activeSurface.Bounds.Height;
					int ctrlLocalAffset = e.Location.Y + (s.Bounds.Top - _activeSurface.Bounds.Top - _activeSurface.Bounds.Height);
					if (ctrlLocalAffset < 0)
					{
						_ptEnd.Y += ctrlLocalAffset;
					}
				}
			}

			PaintDecorations();
			_constraints.PaintDecoration(snap, dragModifier);
			view.Cursor = Cursors.Cross;
			e.Handled = true;
		}

		public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			if (!_captured)
			{
				return;
			}
			// `CreateControl` uses the drag points before `Cleanup` resets them, so this order is
			// required.
			CreateControl();
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!_captured)
			{
				return;
			}
			// Escape cancels without creating anything; every key is swallowed while the drag is
			// captured.
			if (e.KeyCode == Keys.Escape)
			{
				Cleanup();
			}
			e.Handled = true;
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			if (_captured)
			{
				e.Handled = true;
			}
		}
		#endregion

		internal static ToolboxItem GetToolItem(object obj)
		{
			Type type;
			if (obj is string)
			{
				// A string is lowercased, appended to the section report model namespace and
				// resolved by `SerializationManager`; any other object uses its runtime type.
				type = SerializationManager.GetTypeFromString("GrapeCity.ActiveReports.SectionReportModel." + ((string)obj).ToLower(CultureInfo.InvariantCulture));
			}
			else
			{
				type = obj.GetType();
			}
			return new ToolboxItem(type);
		}

		private void PaintDecorations()
		{
			// The preview is rebuilt on every move from the two points in report coordinates, and
			// the rulers highlight their bounding rectangle.
			_decorationLayer.Clear();
			PointF locStart = SurfaceItem.LocalToReport(_ptStart);
			PointF locEnd = SurfaceItem.LocalToReport(_ptEnd);
			if (_fakeControlView != null)
			{
				foreach (DecorationItem item in _fakeControlView.GetDecorations(locStart, locEnd))
				{
					_decorationLayer.Add(item);
				}
			}
			RectangleF boundingRect = BehaviorsImpl.GetBoundingRectangle(locStart, locEnd);
			BehaviorsImpl.ShowRulersHighlight(_activeSurface, boundingRect);
		}

		private void Cleanup()
		{
			HostControl.RemoveDecorationLayer(_decorationLayer);
			_decorationLayer = null;

			BehaviorsImpl.HideRulersHighlight(HostControl);
			_constraints.EndMove();
			_constraints = null;
			Group.Release(this);
			_captured = false;
			// The points are reset to `PtEmpty`, so a later press and release with no move in
			// between creates nothing.
			_ptEnd = _ptStart = PtEmpty;
		}

		private void CreateControl()
		{
			Rectangle defaultBounds;

			if (_ptEnd == PtEmpty)
			{
				return;
			}

			var h = HostControl;
			SectionSurface sectionSurface = (SectionSurface)SurfaceItem;
			Action<ToolboxItem> insertToolboxItem = (_ =>
			{
				// This undoes the earlier shift and puts both points back in this section's
				// coordinates.
				int delta = _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
				_ptStart.Y += delta;
				_ptEnd.Y += delta;

				defaultBounds = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);
				RectangleF reportBounds = SurfaceItem.LocalToReport(defaultBounds);
				// A box smaller than `MinimalControlSize` in either dimension gets the item's
				// default size, but not for lines. Cross-section controls take only the default
				// width and keep the dragged height.
				if (reportBounds.Width < DecorationLayer.Defaults.MinimalControlSize.Width || reportBounds.Height < DecorationLayer.Defaults.MinimalControlSize.Height)
				{
					if (!_isLine)
					{
						reportBounds.Size = BehaviorsImpl.GetDefaultControlSize(_);
						Size localDefSize = SurfaceItem.ReportToLocal(reportBounds.Size);
						if (_isCSC)
						{
							defaultBounds.Width = localDefSize.Width;
						}
						else
						{
							defaultBounds.Size = localDefSize;
						}
					}
				}
				// When a cross-section line is drawn from a section below its partner (delta < 0),
				// it is forced vertical by copying the start X. The end Y collapses onto the start
				// Y when that test is met.
				if (_isLine && _isCSC && delta < 0)
				{
					var hh = Math.Abs(delta);

					if (hh - _activeSurface.Bounds.Height + _ptEnd.Y >= 0)
					{
						_ptEnd.Y = _ptStart.Y;
					}
					_ptEnd.X = _ptStart.X;
				}
				if (_isLine)
				{
					sectionSurface.InvokeToolboxItem(_, _ptStart, _ptEnd);
				}
				else
				{
					sectionSurface.InvokeToolboxItem(_, defaultBounds);
				}
			});

			// The toolbox service's item is preferred. The EUD item is also cleared from the
			// service once it has been inserted.
			if (_selectedToolboxItem != null)
			{
				insertToolboxItem(_selectedToolboxItem);
				_selectedToolboxItem = null;
			}
			else if (_oldSelectedToolboxItem != null)
			{
				insertToolboxItem(GetToolItem(_oldSelectedToolboxItem));
				_oldSelectedToolboxItem = null;
				h.EUDService.ToolBoxItem = null;
			}

			DesignerHost.Activate();
		}
	}
}
