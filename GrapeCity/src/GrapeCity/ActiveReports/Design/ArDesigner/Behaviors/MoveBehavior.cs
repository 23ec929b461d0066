/*
 * Lets a user drag selected report controls on the section designer surface to move them, or to
 * copy them when Ctrl is held, within one section or into another section. Mouse-down on a
 * control's move area records an anchor point and a drag-delay box. Mouse-move then captures the
 * behavior group and, once the pointer leaves that box, snapshots the selection, picks a target
 * section surface and starts a move on the container surface, which adjusts every offset. While
 * dragging, decorations and ruler highlights show the adjusted offset; mouse-up applies it inside
 * a designer transaction through DropControls and then runs a deferred selection action. Cleanup
 * resets all drag state after every capture, whether the drop completed or Escape cancelled it.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class MoveBehavior : SectionBehaviorBase
	{
		/// <summary>
		/// How PerformSelect treats the clicked control: Replace keeps an already selected control
		/// in the selection and otherwise replaces the selection, Inverse always calls SetSelected
		/// with Primary, and Force does nothing for a control that is already selected.
		/// </summary>
		private enum PerformSelectOptions
		{
			Replace,
			Inverse,
			Force
		}

		/// <summary>
		/// Modifier state read at the moment of a move or drop; Copy comes from Ctrl and NoSnap
		/// from Alt, and both are mapped onto MoveControlsOptions by GetMoveOptions.
		/// </summary>
		[Flags]
		private enum DropControlsOption
		{
			None = 0x0,
			Copy = 0x1,
			NoSnap = 0x2
		}

		private const int KeyStateCtrl = 0x8;

		private const int KeyStateAlt = 0x20;

		/// <summary>
		/// Anchor in the source surface's local coordinates; CalcMoveDelta measures every offset
		/// from this point.
		/// </summary>
		private Point _mouseDownPoint;

		/// <summary>
		/// Drag-delay box around the mouse-down point; Rectangle.Empty means no drag can start, and
		/// Cleanup resets it to that value.
		/// </summary>
		private Rectangle _dragBoxFromMouseDown;

		/// <summary>
		/// True while this behavior holds the group capture; OnMouseUp ignores the release unless
		/// it is set.
		/// </summary>
		private bool _captured;

		private IControlItem _activeControl;

		private IDecorationLayer _decorationLayer;

		private bool _dragging;

		/// <summary>
		/// Read-only snapshot of the selection taken when dragging starts, so later selection
		/// changes do not alter which controls are dropped.
		/// </summary>
		private IList<IControlItem> _draggedControls;

		private ISectionItem _sourceSection;

		private SectionSurface _targetSurface;

		/// <summary>
		/// True when the selection spans more than one section; each control then stays in its own
		/// section, and the target is pinned to the source section.
		/// </summary>
		private bool _multiSectionSelection;

		/// <summary>
		/// Container surface in move mode; it is set by UpdateTargetSurface and ended either when
		/// the target changes or in Cleanup.
		/// </summary>
		private IDesignSurface _surfaceConstraints;

		/// <summary>
		/// Built by DropControls and invoked after its transaction, so copies are selected only
		/// once they exist.
		/// </summary>
		private Action _selectAction;

		private static Cursor __dragDropCopyCursor;

		/// <summary>
		/// Reads the lock flag from the designer of the report's root component; when it is set,
		/// clicks only change the selection and no drag can begin.
		/// </summary>
		private bool LockedControls
		{
			get
			{
				var host = this.DesignerHost;
				return ((ReportDesigner.ReportDesigner)host.GetDesigner(host.RootComponent)).LockControls;
			}
		}

		public MoveBehavior(SectionSurface surface)
			: base(surface)
		{
		}

		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			// Only a left click on a control's move area is handled here; any other hit clears the
			// active control so a later mouse-move cannot start a drag.
			var surface = (SectionSurface)SurfaceItem;
			var hitTest = surface.GetHitTest(new Point(e.X, e.Y));
			if ((hitTest.HitPoint == HitTestPoints.HitMove) && (e.Button == MouseButtons.Left))
			{
				surface.DesignSurfaceView.Capture = false;
				// Shift or Ctrl means toggle; when controls are unlocked, the toggle is deferred
				// to OnMouseUp or to StartDragging so that Ctrl-drag can still copy an already
				// selected group.
				var toggle = (Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0;
				var control = hitTest.ControlItem;
				if (LockedControls)
				{
					PerformSelect(control, toggle ? PerformSelectOptions.Inverse : PerformSelectOptions.Replace);
				}
				else
				{
					if (!toggle)
						PerformSelect(control, PerformSelectOptions.Replace);

					// Computed after the selection update, so a plain click that replaces a mixed
					// selection leaves this false.
					_multiSectionSelection = HostControl.SelectionService.SelectedItems
						.OfType<IControlItem>()
						.Any(selected => control.Section != selected.Section);
					_activeControl = control;
					_mouseDownPoint = e.Location;
					_sourceSection = (SectionSurface)SurfaceItem;
					// The drag starts only once the pointer leaves this box, so small jitters on a
					// click do not move controls.
					_dragBoxFromMouseDown = BehaviorsImpl.GetDragDelayRect(e.Location);
				}
				e.Handled = true;
				return;
			}
			if (_activeControl != null)
			{
				_activeControl = null;
			}
		}

		public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (e.Handled || LockedControls)
			{
				return;
			}
			var view = HostControl;
			var surface = (SectionSurface) SurfaceItem;
			// While captured, each move re-evaluates the target section, the feedback and the
			// cursor using the current modifier keys.
			if (_captured)
			{
				e.Handled = true;
				if (!_dragging && !StartDragging(e.Location))
				{
					return;
				}
				var option = DropControlsOption.None;
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					option |= DropControlsOption.Copy;
				}
				if ((Control.ModifierKeys & Keys.Alt) != 0)
				{
					option |= DropControlsOption.NoSnap;
				}
				var screenLocation = HostControl.LocalToScreen(SurfaceItem, e.Location);
				UpdateTargetSurface(screenLocation);
				if (TargetAcceptsDraggedItems())
				{
					DrawFeedback(screenLocation, option);
				}
				else
				{
					ClearFeedback();
				}
				UpdateCursor(option);
			}
			else
			{
				// The first move with the left button held after a handled mouse-down captures the
				// group, so later events reach this behavior even outside the control.
				if ((e.Button == MouseButtons.Left) && (_activeControl != null))
				{
					Group.Capture(this, true);
					_captured = true;
				}
				// Hover feedback: over a move area, the cursor comes from the control view under
				// the pointer.
				var hitTest = surface.GetHitTest(new Point(e.X, e.Y));
				if (hitTest.HitPoint == HitTestPoints.HitMove && hitTest.ControlItemView != null)
				{
					view.Cursor = hitTest.ControlItemView.GetCursor(hitTest.HitPoint);
					e.Handled = true;
				}
			}
		}

		public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
		{
			if (!_captured)
			{
				return;
			}
			// Modifiers are re-read at release, so pressing or releasing Ctrl during the drag
			// decides between copy and move.
			if (_dragging)
			{
				ClearFeedback();
				var option = DropControlsOption.None;
				if ((Control.ModifierKeys & Keys.Control) != 0)
				{
					option |= DropControlsOption.Copy;
				}
				if ((Control.ModifierKeys & Keys.Alt) != 0)
				{
					option |= DropControlsOption.NoSnap;
				}
				var hc = HostControl;
				var surfaceItem = SurfaceItem;
				var screenLocation = hc.LocalToScreen(surfaceItem, e.Location);
				UpdateTargetSurface(screenLocation);
				if (TargetAcceptsDraggedItems())
				{
					// Invalidated before the transaction for the old positions and after it for
					// the new ones, plus the target surface where controls or copies land.
					HostControl.Invalidate(_draggedControls);

					var targetPoint = hc.ScreenToLocal(screenLocation, _targetSurface);
					var desc = (option & DropControlsOption.Copy) != 0
						? CommonResources.PastingControls
						: CommonResources.MovingControls;
					// The drop runs inside one wrapped transaction described as paste or move, and
					// the stored select action is passed in as the second callback.
					BehaviorsImpl.DoWrappedTransaction(DesignerHost, desc,
						_ => DropControls(targetPoint, option),
						_ => _selectAction());
					HostControl.Invalidate(_draggedControls);
					HostControl.Invalidate(_targetSurface);
				}
			}
			else if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
			{
				PerformSelect(_activeControl, PerformSelectOptions.Inverse);
			}
			Cleanup();
			e.Handled = true;
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			// Outside a drag, Escape moves the selection up from the primary control to its
			// section.
			if (!_dragging)
			{
				if (e.KeyCode == Keys.Escape)
				{
					ParentSelection();
					e.Handled = true;
				}
				return;
			}
			if (e.KeyCode == Keys.ControlKey)
			{
				UpdateCursor(DropControlsOption.Copy);
			}
			else if (e.KeyCode == Keys.Escape)
			{
				// Escape during a drag cancels it: Cleanup removes the feedback and ends the move
				// without calling DropControls.
				Cleanup();
			}
			e.Handled = true;
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			if (!_dragging)
			{
				return;
			}
			if (e.KeyCode == Keys.ControlKey)
			{
				UpdateCursor(DropControlsOption.None);
			}
			e.Handled = true;
		}

		private bool StartDragging(Point location)
		{
			if (!_dragging)
			{
				// Example: if the delay box is the rectangle (8,8,5,5), a move to (10,10) stays
				// inside it and returns false, while a move to (20,10) starts the drag.
				_dragging = (_dragBoxFromMouseDown != Rectangle.Empty) && !_dragBoxFromMouseDown.Contains(location);
				if (!_dragging)
				{
					return false;
				}
				// Forces the toggled control into the selection, so a Shift or Ctrl drag of an
				// unselected control still carries it along.
				if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
				{
					PerformSelect(_activeControl, PerformSelectOptions.Force);
				}
				var layerSite = (IDecorationLayerSite) HostControl;
				_decorationLayer = layerSite.CreateDecorationLayer();
				// Built after the forced select, so the snapshot includes the active control.
				_draggedControls = new List<IControlItem>(BehaviorsImpl.PrepareSelectionList(DesignerHost, HostControl.SelectionService, _activeControl, true)).AsReadOnly();
				var screenLocation = HostControl.LocalToScreen(SurfaceItem, location);
				UpdateTargetSurface(screenLocation);
			}
			return true;
		}

		private void UpdateTargetSurface(Point screenLocation)
		{
			SurfaceItemBase targetSurface;
			// A multi-section drag always targets the source section; otherwise the section under
			// the pointer is used.
			if (_multiSectionSelection)
			{
				targetSurface = HostControl.GetSectionSurface(_sourceSection);
			}
			else
			{
				targetSurface = HostControl.HitTest(screenLocation).Surface as SurfaceItemBase;
				if (targetSurface == null)
				{
					var designerPoint = HostControl.ScreenToDesigner(screenLocation);
					// Each section's bounds are widened by 100000 on both sides, so a pointer left
					// or right of the sections still matches the section at the same height.
					targetSurface = HostControl.Items.OfType<SurfaceItemBase>().Select(item => new { sectionItem = item, sectionBoundsExtended = Rectangle.Inflate(item.Bounds, 100000, 0) })
						.Where(pair => pair.sectionBoundsExtended.Contains(designerPoint))
						.Select(pair => pair.sectionItem).FirstOrDefault();

					// Above every section the first section is chosen, otherwise the last one, so
					// a target always exists.
					if (targetSurface == null)
					{
						var sections = ((IActiveReportItem)HostControl).Sections;
						var top = HostControl.GetSectionSurface(sections[0]);
						var bottom = HostControl.GetSectionSurface(sections[sections.Count - 1]);
						targetSurface = designerPoint.Y < top.Bounds.Y ? top : bottom;
					}
				}
			}
			// Move mode is rebuilt only when the target changes; the previous move is ended first
			// so that only one is active.
			if (targetSurface != _targetSurface)
			{
				_targetSurface = null;
				var sectionSurface = HostControl.GetSectionSurface(targetSurface.Section);
				if (sectionSurface == null)
				{
					throw new InvalidOperationException("Failed to locate section surface");
				}
				if (_surfaceConstraints != null)
				{
					_surfaceConstraints.EndMove();
				}
				_targetSurface = sectionSurface;
				var views = new List<IControlItemView>();
				foreach (var control in _draggedControls)
				{
					// In the source section the existing views are reused; for any other section,
					// views are created on the target so feedback draws there.
					views.AddRange((_targetSurface == (SectionSurface)_sourceSection)
						? (IEnumerable<IControlItemView>)HostControl.GetControlViews(control)
						: HostControl.CreateControlViews(control, _targetSurface));
				}
				_surfaceConstraints = HostControl.ContainerSurface;
				_surfaceConstraints.BeginMove(views, HitTestPoints.HitMove);
			}
		}

		private bool TargetAcceptsDraggedItems()
		{
			if (_targetSurface == null)
			{
				return false;
			}
			if (_targetSurface.IsDisabled)
			{
				return false;
			}
			// A drop into a different section requires the target to accept the report item type
			// of every dragged control; a disabled target never accepts.
			return  _multiSectionSelection || _sourceSection == _targetSurface || _draggedControls.All(control => BehaviorsImpl.AcceptItem(_targetSurface, control.ReportItem.GetType()));
		}

		private void ClearFeedback()
		{
			if (_decorationLayer != null)
			{
				_decorationLayer.Clear();
			}
			BehaviorsImpl.HideRulersHighlight(HostControl);
		}

		private void DrawFeedback(Point screenLocation, DropControlsOption option)
		{
			ClearFeedback();
			var delta = CalcMoveDelta(screenLocation, option);
			if (_decorationLayer != null)
			{
				_decorationLayer.Clear();
				// Collects the move decorations of every dragged control at the current offset;
				// only the first control in the snapshot is drawn with the FirstDraggedControl
				// style.
				foreach (var decoration in _draggedControls.Select(control => new { item = control, firstControl = _draggedControls.First() })
					.Select(controlPair => new { controlPair, decorationViewOptions = (DecorationViewOptions)((controlPair.firstControl == controlPair.item) ? DecorationViewOptions.FirstDraggedControl : DecorationViewOptions.Default) })
					.Select(optionsPair => new { optionsPair, itemSurface = GetTargetSection(optionsPair.controlPair.item) })
					.Select(surfacePair => new { surfacePair, itemView = surfacePair.itemSurface.GetControlView(surfacePair.optionsPair.controlPair.item) })
					.SelectMany(viewPair => viewPair.itemView.GetDecorations(HitTestPoints.HitMove, delta, viewPair.surfacePair.optionsPair.decorationViewOptions), (viewPair, decorationItem) => decorationItem))
				{
					_decorationLayer.Add(decoration);
				}
				_surfaceConstraints.PaintDecoration(delta, GetMoveOptions(option));
			}
			// Ruler highlights show one union rectangle per target section; for example, bounds
			// (0,0,1,1) and (2,0,1,1) merge to (0,0,3,1), and an offset of (0.5,0.25) shifts it to
			// (0.5,0.25,3,1).
			var dictionary = new Dictionary<SectionSurface, RectangleF>();
			foreach (var control in _draggedControls)
			{
				var section = GetTargetSection(control);
				if (dictionary.ContainsKey(section))
				{
					dictionary[section] = RectangleF.Union(dictionary[section], control.Bounds);
				}
				else
				{
					dictionary[section] = control.Bounds;
				}
			}
			foreach (var pair in dictionary)
			{
				var bounds = pair.Value;
				bounds.Offset(delta.ToPointF());
				BehaviorsImpl.ShowRulersHighlight(pair.Key, bounds);
			}
		}

		/// <summary>
		/// For a single-section selection every control lands on the current target; in a
		/// multi-section drag each control keeps its own section.
		/// </summary>
		private SectionSurface GetTargetSection(IControlItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (!_multiSectionSelection)
			{
				return _targetSurface;
			}
			return HostControl.GetSectionSurface(item.Section);
		}

		private Section GetSourceSection(IControlItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (!_multiSectionSelection)
			{
				return _sourceSection.ReportItem;
			}
			return HostControl.GetSectionSurface(item.Section).Section;
		}

		private bool DropControls(Point location, DropControlsOption option)
		{
			// DropControls is only valid during a drag with a non-empty snapshot; otherwise it
			// throws.
			if (!_dragging || (_draggedControls == null) || (_draggedControls.Count == 0))
			{
				throw new InvalidOperationException("DragObject was unexpectedly set to null");
			}
			var host = DesignerHost;
			var rightMostPosition = 0f;
			var bottomMostPosition = new Dictionary<ISectionItem, float>();
			// Tracks the right-most edge over all updated controls and the lowest bottom per
			// section, so the report width and section heights can be grown after the loop.
			Action<IControlItem> updatePageProps = control =>
			{
				var bounds = control.EffectiveBoundsWithinSection;
				rightMostPosition = Math.Max(rightMostPosition, bounds.Right);
				float bottom;
				if (!bottomMostPosition.TryGetValue(control.Section, out bottom))
				{
					bottom = float.MinValue;
				}
				bottom = Math.Max(bottom, bounds.Bottom);
				bottomMostPosition[control.Section] = bottom;
			};

			var screenPoint = HostControl.LocalToScreen(_targetSurface, location);
			var delta = CalcMoveDelta(screenPoint, option);
			var manager = new SerializationManager(host);
			var eudService = HostControl.EUDService;
			var componentChangeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			var sectionControlsProperty = TypeDescriptor.GetProperties(typeof(Section))["Controls"];

			// Wraps each change to a section's Controls collection in component changing and
			// changed notifications, so change listeners see every add and remove.
			Action<Section, Action<Section>> controlsEdit = (section, edit) =>
			{
				componentChangeService.OnComponentChanging(section, sectionControlsProperty);
				edit(section);
				componentChangeService.OnComponentChanged(section, sectionControlsProperty, null, null);
			};

			var isCopyOperation = (option & DropControlsOption.Copy) != 0;

			var copiedControls = new List<IControlItem>();
			// Processes controls by section order and then by their order within the section, so
			// copies and moved controls are added in the same relative order.
			foreach (var draggedControl in _draggedControls
				.OrderBy(control => SurfaceItem.Report.Sections.IndexOf(control.Section.ReportItem))
				.ThenBy(control => control.Section.ReportItem.Controls.IndexOf(control.ReportItem)))
			{
				var targetSurface = GetTargetSection(draggedControl);
				var crossSectionMove = !_multiSectionSelection && (draggedControl.Section != targetSurface);
				var controlOriginal = draggedControl.ReportItem;
				var affectedControl = controlOriginal;
				var ccItem = draggedControl as CrossSectionControlItem;
				if (ccItem != null)
				{
					// A cross-section control that stays in its section is re-targeted to its
					// starting surface; moving it into the header or footer paired with its own
					// section is not treated as a cross-section move.
					if (!crossSectionMove)
					{
						targetSurface = ccItem.StartingSurface;
					}
					else if (IsCoupleSection(draggedControl.Section.ReportItem, targetSurface.Section))
					{
						crossSectionMove = false;
					}
				}
				var targetSection = targetSurface.Section;

				if (isCopyOperation)
				{
					affectedControl = CloneControl(manager, controlOriginal);
				}
				var allow = true;
				var sourceSection = GetSourceSection(draggedControl);
				IControlItem updatingItem;
				// When this service is present it can veto each control; a vetoed control is
				// skipped, and for a copy the changed notification is raised only when the add is
				// allowed.
				if (eudService != null)
				{
					var newPos = affectedControl.Bounds;
					newPos.Offset(delta.ToPointF());

					if (isCopyOperation)
					{
						eudService.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, affectedControl.Name, affectedControl, null, null, targetSection.Name, ref allow);
						if (allow)
							eudService.OnLayoutChanged(LayoutChangeType.ControlAdd);
					}
					else
					{
						eudService.OnLayoutChanging(LayoutChangeType.ControlMove, SelectionType.Control, affectedControl.Name, newPos, affectedControl.Bounds, sourceSection.Name, targetSection.Name, ref allow);
					}

					if (!allow)
					{
						continue;
					}
				}
				if (isCopyOperation)
				{
					// A cross-section copy dropped into a page, report or group footer is added to
					// the matching header section instead.
					if (affectedControl is CrossSectionControl
						&& (targetSection.Type == SectionType.PageFooter || targetSection.Type == SectionType.ReportFooter || targetSection.Type == SectionType.GroupFooter))
					{
						var headerSct = GetHeaderSection(targetSection);
						controlsEdit(headerSct, section => headerSct.Controls.Add(affectedControl));
					}
					else
						controlsEdit(targetSection, section => targetSection.Controls.Add(affectedControl));
					updatingItem = targetSurface.GetControlItem(affectedControl);
					copiedControls.Add(updatingItem);
				}
				else
				{
					// A plain move within one section only updates bounds; a cross-section move
					// detaches the control from its source section without destroying it before
					// adding it to the target.
					if (crossSectionMove)
					{
						controlsEdit(sourceSection, section => sourceSection.Controls.RemoveNoDestroy(controlOriginal));
						if (affectedControl is CrossSectionControl
						&& (targetSection.Type == SectionType.PageFooter || targetSection.Type == SectionType.ReportFooter || targetSection.Type == SectionType.GroupFooter))
						{
							var headerSct = GetHeaderSection(targetSection);
							controlsEdit(headerSct, section => headerSct.Controls.Add(affectedControl));
						}
						else
							controlsEdit(targetSection, section => targetSection.Controls.Add(affectedControl));

					}
					updatingItem = GetTargetSection(draggedControl).GetControlItem(controlOriginal);
				}

				// Only items whose report control is sited in the designer are moved, and only
				// those count toward the width and height growth.
				if (updatingItem != null && updatingItem.ReportItem != null && ((System.ComponentModel.IComponent)updatingItem.ReportItem).Site != null)
				{
					var originalHeight = updatingItem.Bounds.Height;
					updatingItem.UpdateBounds(HitTestPoints.HitMove, delta);

					if (updatingItem is CrossSectionControlItem && !crossSectionMove)
					{
						CrossSectionControlItem crossItem = updatingItem as CrossSectionControlItem;
						CrossSectionControl crossSectionControl = crossItem.Control;
						var startSectionHeight = crossItem.StartingSurface.Section.Height;
						// For a cross-section control dropped on a footer, the start is pinned to
						// the starting section's height and the end follows the pointer's report Y
						// plus the control's original height.
						if (targetSection is PageFooter || targetSection is ReportFooter || targetSection is GroupFooter)
						{
							var p = HostControl.ScreenToLocal(screenPoint, _targetSurface);
							var toPoint = new SizeF(SurfaceItem.LocalToReport(p));
							crossSectionControl.Start = new PointF(crossSectionControl.Start.X, startSectionHeight);
							crossSectionControl.End = new PointF(crossSectionControl.End.X, toPoint.Height + originalHeight);
						}
						// Keeps the start of a cross-section control from lying below the bottom
						// of its starting section.
						if (crossSectionControl.Start.Y > startSectionHeight)
							crossSectionControl.Start = new PointF(crossSectionControl.Start.X, startSectionHeight);
					}
					updatePageProps(updatingItem);
				}
			}

			IActiveReportItem hc = HostControl;
			// Widens the report only when a control now extends past the print width; sections
			// likewise only grow, never shrink.
			if (hc != null && hc.PrintWidth < rightMostPosition)
			{
				hc.UpdateWidth(rightMostPosition);
			}

			foreach (var pair in bottomMostPosition)
			{
				ISectionItem sectionItem = HostControl.GetSectionSurface(pair.Key);
				if (sectionItem.Height < pair.Value)
				{
					sectionItem.UpdateHeight(pair.Value);
				}
			}

			_selectAction = () => 
			{
				if (copiedControls.Count > 0)
				{
					HostControl.SelectionService.SetSelected(copiedControls, SelectionTypes.Replace);
				}
			};

			// Returns false only when a copy added no controls, for example when every add was
			// vetoed.
			if (isCopyOperation && copiedControls.Count == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pairs are page header with page footer and report header with report footer in either
		/// order; a group header and footer pair only when the footer's mirrored section has the
		/// header's name.
		/// </summary>
		internal bool IsCoupleSection(Section first, Section second)
		{
			bool resValue = false;
			SectionType firstType = first.Type;
			SectionType secondType = second.Type;

			if (firstType == SectionType.PageHeader && secondType == SectionType.PageFooter ||
				firstType == SectionType.PageFooter && secondType == SectionType.PageHeader ||
				firstType == SectionType.ReportHeader && secondType == SectionType.ReportFooter ||
				firstType == SectionType.ReportFooter && secondType == SectionType.ReportHeader)
			{
				resValue = true;
			}
			else if (firstType == SectionType.GroupHeader && secondType == SectionType.GroupFooter ||
					 firstType == SectionType.GroupFooter && secondType == SectionType.GroupHeader)
			{
				if (firstType == SectionType.GroupFooter && GetGroupHeaderSection(first).Name == second.Name)
				{
					resValue = true;
				}
				else if (secondType == SectionType.GroupFooter && GetGroupHeaderSection(second).Name == first.Name)
				{
					resValue = true;
				}
			}
			return resValue;
		}

		/// <summary>
		/// Finds a group footer's header by its mirrored position; for example, with 7 sections and
		/// the footer at index 5, this returns the section at index 7 - 5 - 1 = 1.
		/// </summary>
		internal Section GetGroupHeaderSection(Section section)
		{
			var report = SurfaceItem.Report;
			var count = report.Sections.Count;
			var index = report.Sections.IndexOf(section);
			return report.Sections[count - index - 1];
		}

		/// <summary>
		/// Returns the mirrored header for a group footer, the first page or report header for a
		/// page or report footer, and null for any other section type.
		/// </summary>
		internal Section GetHeaderSection(Section section)
		{
			Section headerSct = null;

			var report = SurfaceItem.Report;
			var sectionsCount = report.Sections.Count;
			if (section.Type == SectionType.GroupFooter)
			{
				headerSct = GetGroupHeaderSection(section);
			}
			else
			{
				for (var i = 0; i < sectionsCount; i++)
				{
					if (section.Type == SectionType.PageFooter && report.Sections[i].Type == SectionType.PageHeader)
					{
						headerSct = report.Sections[i];
						break;
					}
					else if (section.Type == SectionType.ReportFooter && report.Sections[i].Type == SectionType.ReportHeader)
					{
						headerSct = report.Sections[i];
						break;
					}
				}
			}
			return headerSct;
		}

		/// <summary>
		/// Cleanup is safe to call from any state: each resource is released only if present, and
		/// then every drag field returns to its idle value.
		/// </summary>
		private void Cleanup()
		{
			if (_decorationLayer != null)
			{
				ClearFeedback();
				((IDecorationLayerSite)HostControl).RemoveDecorationLayer(_decorationLayer);
				_decorationLayer = null;
			}
			if (_captured)
			{
				Group.Release(this);
			}
			if (_surfaceConstraints != null)
			{
				_surfaceConstraints.EndMove();
				_surfaceConstraints = null;
			}
			_draggedControls = null;
			_multiSectionSelection = _captured = _dragging = false;
			_dragBoxFromMouseDown = Rectangle.Empty;
			_activeControl = null;
			_targetSurface = null;
		}

		private void UpdateCursor(DropControlsOption option)
		{
			// A target that does not accept the drop shows the No cursor; otherwise the cursor is
			// the copy cursor when Copy is set and SizeAll when it is not.
			var cursor = !TargetAcceptsDraggedItems()
				? Cursors.No
				: (option & DropControlsOption.Copy) != 0 ? DragDropCopyCursor : Cursors.SizeAll;
			HostControl.Cursor = cursor;
		}

		private void PerformSelect(IControlItem item, PerformSelectOptions options)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			var selection = HostControl.SelectionService;
			var isSelected = selection.IsSelected(item);
			// Force yields -1 for an already selected control, which skips the SetSelected call
			// below.
			var addToSelection = (SelectionTypes)((options == PerformSelectOptions.Force)
				? (isSelected ? -1 : (int)SelectionTypes.Primary)
				: ((options == PerformSelectOptions.Inverse) ? (int)SelectionTypes.Primary : (isSelected ? (int)SelectionTypes.Primary : (int)SelectionTypes.Replace)));
			if (addToSelection != (SelectionTypes)(-1))
			{
				selection.SetSelected(new[] { item }, addToSelection);
			}
		}

		private void ParentSelection()
		{
			var selection = HostControl.SelectionService;
			// Only a primary selection that is an ArControlItem leads to its section being
			// selected; anything else leaves the selection unchanged.
			var primary = selection.SelectedItems.Where(selection.IsPrimary).FirstOrDefault() as ControlItems.ArControlItem;
			if (primary == null)
			{
				return;
			}
			var parent = primary.Section;
			if (parent != null)
			{
				selection.SetSelected(new[] { parent }, SelectionTypes.Replace);
			}
		}

		private SizeF CalcMoveDelta(Point screenLocation, DropControlsOption option)
		{
			// Example: with the mouse-down point at (10,10) and the pointer at (40,25) in target
			// coordinates, the raw offset is (30,15) before it is converted to report units and
			// adjusted by the move constraints.
			var dest = HostControl.ScreenToLocal(screenLocation, _targetSurface);
			var delta = dest - (Size)_mouseDownPoint;
			var deltaSngSize = new SizeF(SurfaceItem.LocalToReport(delta));
			// Needs move mode to be active, which UpdateTargetSurface sets up before any feedback
			// or drop.
			deltaSngSize = _surfaceConstraints.MoveControls(deltaSngSize, GetMoveOptions(option));
			return deltaSngSize;
		}

		private static MoveControlsOptions GetMoveOptions(DropControlsOption option)
		{
			var result = MoveControlsOptions.None;

			if ((option & DropControlsOption.Copy) != 0)
			{
				result |= MoveControlsOptions.Copy;
			}

			if ((option & DropControlsOption.NoSnap) != 0)
			{
				result |= MoveControlsOptions.NoSnap;
			}

			return result;
		}

		private static ARControl CloneControl(SerializationManager manager, ARControl control)
		{
			return manager.Clone(control);
		}

		private static Cursor DragDropCopyCursor
		{
			get
			{
				// Loads the copy cursor from resource bytes on first use and caches it for all
				// instances.
				return __dragDropCopyCursor ?? (__dragDropCopyCursor = new Cursor(new MemoryStream(CommonResources.DragDropCopy)));
			}
		}
	}
}
