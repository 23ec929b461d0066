/*
 * Lets the user draw a new report control by dragging on a section. On mouse down it reads the
 * selected toolbox item from either the toolbox service or the end-user designer service. It then
 * creates a hidden placeholder control, starts a constrained move on the container surface and
 * captures input. Mouse moves track the end point, pass it through the surface constraints and
 * paint a preview. Mouse up turns the two points into a rectangle or line and asks the section to
 * invoke the toolbox item. Cross-section controls are tracked on the complementary section, so
 * their Y values are shifted by the vertical offset between the two sections.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.SectionReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class DragCreateBehavior : SectionBehaviorBase
	{
		/// <summary>
		/// Sentinel for "no point". CreateControl returns early while the end point still equals
		/// it, so a press and release with no mouse move creates nothing.
		/// </summary>
		private static readonly Point PtEmpty = new Point(-1, -1);
		private Point _ptStart, _ptEnd;
		private bool _captured;
		private IToolboxService _toolboxService;
		private ToolboxItem _selectedToolboxItem;
		/// <summary>
		/// Item taken from the end-user designer service. It is either a name string or an object
		/// whose runtime type is used; see GetToolItem.
		/// </summary>
		private object _oldSelectedToolboxItem;
		private IDecorationLayer _decorationLayer;
		private bool _isLine;
		/// <summary>
		/// True while drawing a cross-section control, whose points are kept in the complementary
		/// section's coordinates.
		/// </summary>
		private bool _isCSC;
		/// <summary>
		/// View of the hidden placeholder control. It supplies the preview decorations, and a
		/// page-break view pins the start Y to the end Y.
		/// </summary>
		private IControlItemView _fakeControlView;
		/// <summary>
		/// Container surface that constrains the drag. The BeginMove in OnMouseDown is paired with
		/// the EndMove in Cleanup.
		/// </summary>
		private IDesignSurface _constraints;
		private SectionSurface _activeSurface;

		public DragCreateBehavior(SectionSurface surfaceItem)
			: base(surfaceItem)
		{
			_ptStart = _ptEnd = PtEmpty;
		}

		#region IBehavior implementation

		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;
			if (e.Button != MouseButtons.Left)
				return;
			var eud = HostControl.EUDService;

			var toolboxSrv = DesignerHost.GetService(typeof(IToolboxService)) as IToolboxService;
			// When the service is the wrapper type, the end-user designer service's item is read
			// instead.
			if (toolboxSrv != null && !(toolboxSrv is Win.Internal.ToolboxServiceWrapper))
				_selectedToolboxItem = toolboxSrv.GetSelectedToolboxItem();
			else if (eud != null)
				_oldSelectedToolboxItem = eud.ToolBoxItem;

			if (_selectedToolboxItem == null && _oldSelectedToolboxItem == null)
				return;
			// GetToolItem converts the end-user selection into a ToolboxItem when no
			// toolbox-service item was found.
			var controlType = BehaviorsImpl.GetToolboxItemType(_selectedToolboxItem ?? GetToolItem(_oldSelectedToolboxItem), DesignerHost);
			if (controlType == null)
				return;

			var sectionSurface = (SectionSurface)SurfaceItem;
			// A refused type still marks the event handled, so the press goes no further.
			if (!BehaviorsImpl.AcceptItem(sectionSurface, controlType))
			{
				e.Handled = true;
				return;
			}

			// The section itself becomes the only selection before drawing starts.
			var service = DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
			if (service != null)
				service.SetSelectedComponents(new object[] { SurfaceItem.Section }, SelectionTypes.Replace);

			// capture mouse event
			_ptStart = e.Location;
			_isLine = false;
			_isCSC = false;
			ARControl control;
			if (controlType.IsSubclassOf(typeof(ARControl)))
				control = (ARControl)Activator.CreateInstance(controlType);
			else
				control = (ARControl)Activator.CreateInstance(typeof(TextBox));
			_isLine = control is Line || control is CrossSectionLine;
			_activeSurface = sectionSurface;
			if (control is CrossSectionControl)
			{
				_activeSurface = sectionSurface.GetComplementarySection();
				// Moves the start into the complementary section's coordinates. With that
				// section's top at 300 and this one's at 100, a press at local Y 250 becomes 250 -
				// 200 = 50.
				_ptStart.Y -= _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
				_isCSC = true;
			}
			_constraints = HostControl.ContainerSurface;
			var ci = _activeSurface.GetControlItem(control);
			_fakeControlView = _activeSurface.GetControlView(ci);
			// The placeholder is invisible and zero-sized, so it does not appear as a real control
			// during the drag.
			control.Visible = false;
			control.Bounds = Rectangle.Empty;
			// Lines are moved by their bottom hit point; other controls by their left and top hit
			// points.
			_constraints.BeginMove(new[] { _activeSurface.GetControlView(ci) }, _isLine ? HitTestPoints.HitBottom : (HitTestPoints.HitLeft | HitTestPoints.HitTop));
			// Capture routes later mouse and key events to this behavior until Cleanup releases
			// it.
			Group.Capture(this, true);
			_captured = true;
			e.Handled = true;
			_decorationLayer = HostControl.CreateDecorationLayer();
		}

		public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
		{
			var dsv = HostControl;
			if (_captured)
			{
				_ptEnd = e.Location;

				var sectionSurface = (SectionSurface)SurfaceItem;
				// Applies the same offset as OnMouseDown, so both points share the active
				// surface's coordinates.
				_ptEnd.Y -= _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
				if (_fakeControlView is PageBreakView)
				{
					// For a page break the start Y follows the end Y, so the drawn extent stays
					// horizontal.
					_ptStart.Y = _ptEnd.Y;
				}
				var sizeTarget = new SizeF(SurfaceItem.LocalToReport(_ptEnd));
				// Holding Alt passes FreeMove to the constraints.
				MoveControlsOptions f = (Control.ModifierKeys & Keys.Alt) == Keys.Alt ? MoveControlsOptions.FreeMove : MoveControlsOptions.None;
				var size = _constraints.MoveControls(sizeTarget, f);
				// If the constraints adjusted the target, the end point is replaced by the
				// adjusted position.
				if (!sizeTarget.Equals(size))
					_ptEnd = (Point)SurfaceItem.ReportToLocal(size);
				if (_isCSC)
				{
					if (sectionSurface.Section is GrapeCity.ActiveReports.SectionReportModel.PageFooter ||
						sectionSurface.Section is GrapeCity.ActiveReports.SectionReportModel.ReportFooter ||
						sectionSurface.Section is GrapeCity.ActiveReports.SectionReportModel.GroupFooter)
					{
						// For footers, the end Y is capped at the active section's bottom. h is
						// the cursor's distance below that bottom. With active top 100, height 200
						// and footer top 400, a cursor at local Y -250 gives h = -150, so the end
						// Y becomes 50.
						_ptEnd.Y = _activeSurface.Bounds.Height;

						var h = e.Location.Y + (sectionSurface.Bounds.Top - _activeSurface.Bounds.Top - _activeSurface.Bounds.Height);
						if (h < 0)
							_ptEnd.Y += h;
					}
				}

				PaintDecorations();

				_constraints.PaintDecoration(size, f);

				dsv.Cursor = Cursors.Cross;
				e.Handled = true;

			}
			else if (!e.Handled)
			{
				// When not drawing, only the cursor is chosen, to show whether a drag would create
				// a control.
				var designerHost = DesignerHost;
				if (_toolboxService == null)
					_toolboxService = designerHost.GetService(typeof(IToolboxService)) as IToolboxService;
				bool canCreateCtrl = false;
				if (_toolboxService != null)
					canCreateCtrl = _toolboxService.GetSelectedToolboxItem(designerHost) != null;
				else if ((dsv.EUDService != null) && (dsv.EUDService.ToolBoxItem != null))
					canCreateCtrl = true;

				// A true result from SetCursor means the toolbox service has already set the
				// cursor.
				if ((_toolboxService != null) && _toolboxService.SetCursor())
					e.Handled = true;
				else if (canCreateCtrl)
				{
					dsv.Cursor = Cursors.Cross;
					e.Handled = true;
				}
				else
					dsv.Cursor = Cursors.Default;
			}
		}

		public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (!_captured)
				return;

			// Must run before Cleanup, which resets both points to the sentinel.
			CreateControl();
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!_captured)
				return;

			if (e.KeyCode == Keys.Escape)
				Cleanup();
			// While captured, every key is swallowed; only Escape ends the drag without creating
			// anything.
			e.Handled = true;
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			if (_captured)
				e.Handled = true;
		}

		#endregion

		private void PaintDecorations()
		{
			// Clears the previous frame's preview before adding the new decorations.
			_decorationLayer.Clear();

			PointF start = SurfaceItem.LocalToReport(_ptStart);
			PointF end = SurfaceItem.LocalToReport(_ptEnd);
			if (_fakeControlView != null)
			{
				foreach (DecorationItem item in _fakeControlView.GetDecorations(start, end))
				{
					_decorationLayer.Add(item);
				}
			}

			RectangleF rect = BehaviorsImpl.GetBoundingRectangle(start, end);
			BehaviorsImpl.ShowRulersHighlight(_activeSurface, rect);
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
			_ptEnd = _ptStart = PtEmpty;
		}

		private void CreateControl()
		{
			if (_ptEnd == PtEmpty)
				return;

			var dsv = HostControl;
			var sectionSurface = (SectionSurface)SurfaceItem;

			// Adds the offset back, so the points reach this section in its own local coordinates.
			Action<ToolboxItem> sendItem = (item) =>
			{
				int dy = _activeSurface.Bounds.Top - sectionSurface.Bounds.Top;
				_ptStart.Y += dy;
				_ptEnd.Y += dy;
				Rectangle rect = BehaviorsImpl.GetBoundingRectangle(_ptStart, _ptEnd);
				RectangleF size = SurfaceItem.LocalToReport(rect);
				// A drawn area below the minimal size (for example, a tiny drag) gets the item's
				// default size for non-lines. Cross-section controls keep the drawn height and
				// take only the default width.
				if (size.Width < Defaults.MinimalControlSize.Width || size.Height < Defaults.MinimalControlSize.Height)
				{
					if (!_isLine)
					{
						size.Size = BehaviorsImpl.GetDefaultControlSize(item);
						var localSize = SurfaceItem.ReportToLocal(size.Size);
						if (_isCSC)
							rect.Width = localSize.Width;
						else
							rect.Size = localSize;
					}
				}
				if (_isLine)
				{
					// For a cross-section line whose active section lies above, the X values are
					// set equal, giving a vertical line. The end Y collapses to the start Y when
					// the end is at or below the active section's bottom.
					if (_isCSC && dy < 0)
					{
						if (Math.Abs(dy) - _activeSurface.Bounds.Height + _ptEnd.Y >= 0)
						{
							_ptEnd.Y = _ptStart.Y;
						}
						_ptEnd.X = _ptStart.X;
					}
					sectionSurface.InvokeToolboxItem(item, _ptStart, _ptEnd);
				}
				else
					sectionSurface.InvokeToolboxItem(item, rect);
			};
			// A toolbox-service item is preferred over the end-user designer selection.
			if (_selectedToolboxItem != null)
			{
				sendItem(_selectedToolboxItem);
				_selectedToolboxItem = null;
			}
			else if (_oldSelectedToolboxItem != null)
			{
				sendItem(GetToolItem(_oldSelectedToolboxItem));
				_oldSelectedToolboxItem = null;
				// Clears the end-user selection so the next click does not create the same item
				// again.
				dsv.EUDService.ToolBoxItem = null;
			}

			DesignerHost.Activate();
		}

		internal static ToolboxItem GetToolItem(object oldSelectedToolboxItem)
		{
			Type objType;

			// A string name is lowercased invariantly, prefixed with the SectionReportModel
			// namespace and resolved through SerializationManager.
			if (oldSelectedToolboxItem is string name)
				objType = SerializationManager.GetTypeFromString("GrapeCity.ActiveReports.SectionReportModel." + name.ToLower(CultureInfo.InvariantCulture));
			else
				objType = oldSelectedToolboxItem.GetType();

			return new ToolboxItem(objType);
		}
	}
}
