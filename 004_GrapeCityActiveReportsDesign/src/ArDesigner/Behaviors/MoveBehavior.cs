/*
 * Lets the user move or copy selected report controls by dragging them across the designer's
 * section surfaces, using the mouse and keyboard. A left press on a control's move zone stores the
 * active control, the press point and a drag-delay rectangle. Later mouse moves capture the
 * behavior group, start the drag once the pointer leaves that rectangle, track the target section
 * surface and draw decoration feedback. Mouse up drops the controls inside a designer transaction,
 * and Cleanup then resets the shared drag fields, so the handlers depend on the down, move, up
 * order. Ctrl copies, Alt turns off snapping, and while controls are locked a press only changes
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal sealed partial class MoveBehavior : SectionBehaviorBase
    {
        public MoveBehavior(SectionSurface owner) : base(owner)
        {
        }

        /// <summary>
        /// Only a left press on a control's move zone starts anything. Any other press clears the
        /// remembered active control, so a later move cannot begin a drag from a stale press.
        /// </summary>
        public override void OnMouseDown(Glyph itemGlyph, BehaviorMouseEventArgs e)
        {
            if (e.Handled)
                return;

            var surface = (SectionSurface)SurfaceItem;

            var hitTestInfo = surface.GetHitTest(new Point(e.X, e.Y));
            if (hitTestInfo.HitPoint == HitTestPoints.HitMove)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The view's own mouse capture is released here. Capture for the drag is taken
                    // later through Group.Capture in OnMouseMove.
                    surface.DesignSurfaceView.Capture = false;

                    // Ctrl or Shift means the press edits an existing selection instead of
                    // replacing it.
                    var modified = (Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0;

                    var activeControl = hitTestInfo.ControlItem;

                    // With locked controls no drag state is recorded, so OnMouseMove returns at
                    // once and OnMouseUp finds nothing captured. The press only selects, toggling
                    // when a modifier is held.
                    if (LockedControls)
                    {
                        PerformSelect(activeControl, modified ? PerformSelectOptions.Inverse : PerformSelectOptions.Force);
                    }
                    else
                    {
                        // Without modifiers the pressed control becomes the selection, or stays
                        // primary if it was already selected. With modifiers the selection is left
                        // as is until mouse up or StartDragging decides.
                        if (!modified)
                            PerformSelect(activeControl, PerformSelectOptions.Replace);

                        // If any selected control lies in a section other than the pressed
                        // control's section, the drag switches to a mode where every control keeps
                        // its own section and is only offset.
                        _multiSectionSelection = HostControl.SelectionService.SelectedItems.OfType<IControlItem>().Any(e => !ReferenceEquals(activeControl.Section, ((IControlItem)e).Section));
                        _activeControl = activeControl;
                        _mouseDownPoint = e.Location;
                        _sourceSection = (SectionSurface)SurfaceItem;
                        // StartDragging begins a drag only after the pointer leaves this rectangle
                        // around the press point, so small jitters stay plain clicks.
                        _dragBoxFromMouseDown = BehaviorsImpl.GetDragDelayRect(e.Location);
                    }

                    e.Handled = true;
                    return;
                }
            }

            if (_activeControl != null)
                _activeControl = null;
        }

        /// <summary>
        /// A drag needs two moves: the first move with the left button and an active control
        /// captures the group, and the following moves run the captured branch.
        /// </summary>
        public override void OnMouseMove(Glyph itemGlyph, BehaviorMouseEventArgs e)
        {
            if (e.Handled || LockedControls)
                return;

            var view = HostControl;
            var surface = (SectionSurface)SurfaceItem;

            if (_captured)
            {
                e.Handled = true;

                // Captured moves only test the drag threshold until StartDragging succeeds, so no
                // feedback is drawn before the pointer leaves the delay rectangle.
                if (!_dragging && !StartDragging(e.Location))
                    return;

                // Modifiers are read on every move, so pressing Ctrl or Alt mid-drag changes copy
                // and snap behavior at once.
                var moveDropOptions = DropControlsOption.None;
                if ((Control.ModifierKeys & Keys.Control) != 0)
                    moveDropOptions |= DropControlsOption.Copy;
                if ((Control.ModifierKeys & Keys.Alt) != 0)
                    moveDropOptions |= DropControlsOption.NoSnap;

                // Screen coordinates are used because the target can be a different section
                // surface from the one that received the event.
                var screenMouseLocation = HostControl.LocalToScreen(SurfaceItem, e.Location);
                UpdateTargetSurface(screenMouseLocation);

                // Feedback is drawn only where the drop would be accepted. Elsewhere it is
                // cleared, and UpdateCursor shows the "no" cursor.
                if (TargetAcceptsDraggedItems())
                    DrawFeedback(screenMouseLocation, moveDropOptions);
                else
                    ClearFeedback();

                UpdateCursor(moveDropOptions);
                return;
            }

            // Capture is taken only when a press stored an active control, so a drag that begins
            // over empty space never starts.
            if (e.Button == MouseButtons.Left && _activeControl != null)
            {
                Group.Capture(this, true);
                _captured = true;
            }

            // Cursor adjustment.
            var hitTestInfo = surface.GetHitTest(new Point(e.X, e.Y));
            // When nothing is being dragged, hovering over a control's move zone sets the cursor
            // from that control's view.
            if (hitTestInfo.HitPoint == HitTestPoints.HitMove && hitTestInfo.ControlItemView != null)
            {
                view.Cursor = hitTestInfo.ControlItemView.GetCursor(hitTestInfo.HitPoint);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Without capture the press never led toward a drag, so the event is left unhandled for
        /// other behaviors.
        /// </summary>
        public override void OnMouseUp(Glyph itemGlyph, BehaviorMouseEventArgs e)
        {
            if (!_captured)
                return;

            if (_dragging)
            {
                ClearFeedback();

                // The options are rebuilt from the current keys, so the drop uses whatever Ctrl or
                // Alt state holds at release.
                var dropOptions = DropControlsOption.None;
                if ((Control.ModifierKeys & Keys.Control) != 0)
                    dropOptions |= DropControlsOption.Copy;
                if ((Control.ModifierKeys & Keys.Alt) != 0)
                    dropOptions |= DropControlsOption.NoSnap;

                var view = HostControl;

                var item = SurfaceItem;
                var screenPoint = view.LocalToScreen(item, e.Location);

                // Determine target surface
                UpdateTargetSurface(screenPoint);

                // If the target refuses the controls, nothing is dropped and Cleanup alone runs.
                if (TargetAcceptsDraggedItems())
                {
                    // Invalidating before the drop repaints the old positions, and invalidating
                    // after it repaints the new ones and the target surface.
                    HostControl.Invalidate(_draggedControls);

                    // DropControls takes a point local to the target surface and turns it back
                    // into a screen point for CalcMoveDelta.
                    var localPoint = view.ScreenToLocal(screenPoint, _targetSurface);
                    // A drop with Ctrl held is recorded as a paste, and any other drop as a move.
                    var transactionName = (dropOptions & DropControlsOption.Copy) != 0 ? CommonResources.PastingControls : CommonResources.MovingControls;
                    // DropControls sets _selectAction during the transaction. It is passed as the
                    // second delegate so copied controls can be selected.
                    BehaviorsImpl.DoWrappedTransaction(DesignerHost, transactionName,
                        c => DropControls(localPoint, dropOptions), o => _selectAction());

                    HostControl.Invalidate(_draggedControls);
                    HostControl.Invalidate(_targetSurface);
                }
            }
            else if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
            {
                // A Ctrl or Shift click that never became a drag toggles the pressed control. This
                // waits until mouse up so a modified press can still drag the whole selection.
                PerformSelect(_activeControl, PerformSelectOptions.Inverse);
            }

            // Cleanup runs on every captured release, whether or not a drop happened.
            Cleanup();

            e.Handled = true;
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            // Handled already.
            if (e.Handled)
                return;

            // Outside a drag, Escape replaces the selection with the section of the primary
            // control.
            if (!_dragging)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    ParentSelection();
                    e.Handled = true;
                }
                return;
            }

            // During a drag, pressing Ctrl shows the copy cursor at once. Escape abandons the drag
            // without dropping, because Cleanup clears all drag state and releases capture.
            if (e.KeyCode == Keys.ControlKey)
            {
                UpdateCursor(DropControlsOption.Copy);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                Cleanup();
            }
            // Every key is consumed while a drag is under way.
            e.Handled = true;
        }

        public override void OnKeyUp(KeyEventArgs e)
        {
            // Only releases during a drag matter, and releasing Ctrl restores the move cursor.
            if (!_dragging)
                return;

            if (e.KeyCode == Keys.ControlKey)
            {
                UpdateCursor(DropControlsOption.None);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns true once a drag is under way. The call that first leaves the delay rectangle
        /// also sets up the decoration layer, the dragged-control list and the first target
        /// surface.
        /// </summary>
        private bool StartDragging(Point position)
        {
            if (!_dragging)
            {
                // An empty rectangle means no usable press was recorded, so no drag can start.
                _dragging = (_dragBoxFromMouseDown != Rectangle.Empty)
                            && !_dragBoxFromMouseDown.Contains(position);

                if (!_dragging)
                    return false;

                // A modified press did not select at mouse down, so the pressed control is forced
                // into the selection here and is dragged with the rest.
                if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
                    PerformSelect(_activeControl, PerformSelectOptions.Force);

                _decorationLayer = ((IDecorationLayerSite)HostControl).CreateDecorationLayer();

                // This read-only snapshot of the controls to move stays fixed for the whole drag,
                // even if the selection changes.
                _draggedControls = new List<IControlItem>(
                    BehaviorsImpl.PrepareSelectionList(DesignerHost, HostControl.SelectionService, _activeControl, true)).AsReadOnly();

                var screenPoint = HostControl.LocalToScreen(SurfaceItem, position);
                UpdateTargetSurface(screenPoint);
            }
            return true;
        }

        /// <summary>
        /// Chooses the section surface that receives the drop for a screen point. When that surface
        /// changes, it ends the previous constraint move and starts a new one with control views
        /// for the new target.
        /// </summary>
        private void UpdateTargetSurface(Point screenMouseLocation)
        {
            SurfaceItemBase newTargetSurface;

            // If the controls were selected in multiple sections use source section.
            if (_multiSectionSelection)
            {
                // In multi-section mode the target is pinned to the source section, because each
                // control stays in its own section anyway.
                newTargetSurface = HostControl.GetSectionSurface(_sourceSection);
            }
            else
            {
                // Use the hit test surface to locate the target surface
                var hitTest = HostControl.HitTest(screenMouseLocation);
                // A pointer over a surface that is not a SurfaceItemBase yields null and falls
                // through to the vertical lookup below.
                newTargetSurface = hitTest.Surface as SurfaceItemBase;

                // If the point is outside of the designer view then use the section at the same vertical position.
                if (newTargetSurface == null)
                {
                    // The bounds are widened by 100000 units to the left and right only, so a
                    // pointer beside the view still matches the section at the same height.
                    var sectionPoint = HostControl.ScreenToDesigner(screenMouseLocation);

                    // Enlarge the bounds of section surfaces to the left and right
                    newTargetSurface = HostControl.Items.OfType<SurfaceItemBase>()
                                                  .Select(c => new { sectionItem = c, sectionBoundsExtended = Rectangle.Inflate(c.Bounds, 100000, 0) })
                                                  .Where(l => l.sectionBoundsExtended.Contains(sectionPoint))
                                                  .Select(n => n.sectionItem)
                                                  .FirstOrDefault();

                    // If the point is also outside of the enlarged sections then use the first or the last section
                    if (newTargetSurface == null)
                    {
                        // Above the first section the first section is used. Any other miss, such
                        // as below the last section, uses the last section.
                        var sections = ((IActiveReportItem)HostControl).Sections;
                        var firstSection = HostControl.GetSectionSurface(sections[0]);
                        var lastSection = HostControl.GetSectionSurface(sections[sections.Count - 1]);

                        newTargetSurface = (sectionPoint.Y < firstSection.Bounds.Y) ? firstSection : lastSection;
                    }
                }
            }

            // The view rebuild runs only on a real change. _targetSurface is nulled first so it is
            // never left pointing at the old surface if the lookup throws.
            if (!ReferenceEquals(newTargetSurface, _targetSurface))
            {
                _targetSurface = null;

                var targetSectionSurface = HostControl.GetSectionSurface(newTargetSurface.Section);
                if (targetSectionSurface == null)
                    throw new InvalidOperationException("Failed to locate section surface");

                if (_surfaceConstraints != null)
                    _surfaceConstraints.EndMove();

                _targetSurface = targetSectionSurface;

                // The source section reuses the existing control views, and other sections get new
                // views created on them so feedback can be drawn there.
                var controlViews = new List<IControlItemView>();
                foreach (var item in _draggedControls)
                    controlViews.AddRange(ReferenceEquals(_targetSurface, _sourceSection) ? HostControl.GetControlViews(item) : HostControl.CreateControlViews(item, _targetSurface));

                _surfaceConstraints = HostControl.ContainerSurface;
                _surfaceConstraints.BeginMove(controlViews, HitTestPoints.HitMove);
            }
        }

        /// <summary>
        /// Multi-section drags and drops back into the source section are accepted whenever the
        /// target exists and is enabled. Otherwise every dragged control's report item type must be
        /// accepted by the target.
        /// </summary>
        private bool TargetAcceptsDraggedItems()
        {
            // User can't drag controls on disabled sections
            if (_targetSurface == null)
                return false;
            if (_targetSurface.IsDisabled)
                return false;
            return (_multiSectionSelection || ReferenceEquals(_sourceSection, _targetSurface)) ||
                   _draggedControls.All(a => BehaviorsImpl.AcceptItem(_targetSurface, a.ReportItem.GetType()));
        }

        /// <summary>
        /// Both the decoration layer and the ruler highlight are cleared. The layer can be null
        /// before a drag starts.
        /// </summary>
        private void ClearFeedback()
        {
            if (_decorationLayer != null)
                _decorationLayer.Clear();
            BehaviorsImpl.HideRulersHighlight(HostControl);
        }

        /// <summary>
        /// Computes the constrained move delta, then redraws decorations for each dragged control
        /// shifted by that delta and highlights the rulers for each target section.
        /// </summary>
        private void DrawFeedback(Point point, DropControlsOption options)
        {
            ClearFeedback();
            var delta = CalcMoveDelta(point, options);

            if (_decorationLayer != null)
            {
                _decorationLayer.Clear();
                // The first dragged control gets positioning-host decorations and the others get
                // decorations without resizers. Each is drawn through its view on its own target
                // section.
                foreach (var decorationItem in _draggedControls
                                              .Select(c => new { item = c, firstControl = _draggedControls.First() })
                                              .Select(f => new
                                              {
                                                  f.firstControl,
                                                  f.item,
                                                  decorationViewOptions = f.firstControl == f.item
                                                                              ? DecorationViewOptions.PositioningHost
                                                                              : DecorationViewOptions.NoResizers
                                              })
                                              .Select(g => new { f = g, targetSect = GetTargetSection(g.item) })
                                              .Select(h => new
                                              {
                                                  h.f,
                                                  h.targetSect,
                                                  itemView = h.targetSect.GetControlView(h.f.item)
                                              })
                                              .SelectMany(p => p.itemView.GetDecorations(HitTestPoints.HitMove, delta, p.f.decorationViewOptions), (q, r) => r))
                {
                    _decorationLayer.Add(decorationItem);
                }

                _surfaceConstraints.PaintDecoration(delta, GetMoveOptions(options));
            }

            // Show ruler guide lines.
            var sections = new Dictionary<SectionSurface, RectangleF>();
            // Control bounds are merged per target section so each section shows one ruler
            // highlight. For example, (0,0,10,5) and (20,2,10,5) unite to (0,0,30,7), and that
            // rectangle is then offset by the delta.
            foreach (var item in _draggedControls)
            {
                var targetSect = GetTargetSection(item);
                if (sections.ContainsKey(targetSect))
                    sections[targetSect] = RectangleF.Union(sections[targetSect], item.Bounds);
                else
                    sections[targetSect] = item.Bounds;
            }
            foreach (var pair in sections)
            {
                var sectionBounds = pair.Value;
                sectionBounds.Offset(delta.ToPointF());
                BehaviorsImpl.ShowRulersHighlight(pair.Key, sectionBounds);
            }
        }

        /// <summary>
        /// In multi-section mode every control maps to its own section's surface, and otherwise all
        /// controls map to the current target.
        /// </summary>
        private SectionSurface GetTargetSection(IControlItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            return _multiSectionSelection ? HostControl.GetSectionSurface(item.Section) : _targetSurface;
        }

        /// <summary>
        /// The section a control is moved out of: its own section in multi-section mode, otherwise
        /// the section where the drag started.
        /// </summary>
        private Section GetSourceSection(IControlItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            return _multiSectionSelection ? HostControl.GetSectionSurface(item.Section).Section : _sourceSection.ReportItem;
        }

        /// <summary>
        /// Applies the move or copy to the report model for each dragged control. It raises layout
        /// events, moves controls between sections with change notifications and offsets their
        /// bounds, then grows the report width and section heights to fit. It returns false only
        /// when a copy added no control.
        /// </summary>
        private bool DropControls(Point screenPoint, DropControlsOption options)
        {
            // A drop is valid only during a drag with at least one dragged control.
            if (!_dragging || _draggedControls == null || _draggedControls.Count == 0)
                throw new InvalidOperationException("DragObject was unexpectedly set to null");

            var designerHost = DesignerHost;

            // Track the rightmost edge across all dropped controls and the lowest bottom per
            // section, for the resizing at the end.
            var rightMostPosition = 0.0f;
            var bottomMostPosition = new Dictionary<ISectionItem, float>();

            // Collects the extents used to update section heights and report width. Called for each dropped control.
            Action<IControlItem> UpdateControls = c =>
            {
                var bounds = c.EffectiveBoundsWithinSection;
                rightMostPosition = Math.Max(rightMostPosition, bounds.Right);

                // float.MinValue seeds the first control of each section, so that control's bottom
                // is always taken.
                float cbm;
                if (!bottomMostPosition.TryGetValue(c.Section, out cbm))
                    cbm = float.MinValue;
                cbm = Math.Max(cbm, bounds.Bottom);
                bottomMostPosition[c.Section] = cbm;
            };

            // Determine the offset.
            var mousePoint = HostControl.LocalToScreen(_targetSurface, screenPoint);
            // The delta is computed once and the same offset is applied to every control, keeping
            // their relative layout.
            SizeF delta = CalcMoveDelta(mousePoint, options);

            // The serialization manager makes the clones used when copying.
            var serializationManager = new SerializationManager(designerHost);

            // Layout events are raised only when this service exists, and without it no change can
            // be vetoed.
            var evm = HostControl.EUDService;

            var changeService = (System.ComponentModel.Design.IComponentChangeService)designerHost.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
            // use manual notifications for sections so that ui was updated correctly
            // i.e. designer items added or removed etc.
            // and also required for transaction to work
            var sectionControlsProperty = TypeDescriptor.GetProperties(typeof(Section))["Controls"];

            // Changing must be raised before the edit and Changed after it, both for the same
            // section and Controls property.
            void CallWithChangeNotifications(Section section, Action<Section> action)
            {
                changeService.OnComponentChanging(section, sectionControlsProperty);
                action(section);
                changeService.OnComponentChanged(section, sectionControlsProperty, null, null);
            }

            var performCopy = (options & DropControlsOption.Copy) != 0;

            var copiedControls = new List<IControlItem>();
            // Controls are handled in section order, then in their order inside the section, so
            // copies are added in their original relative order.
            foreach (var draggedControl in _draggedControls.OrderBy(dx => SurfaceItem.Report.Sections.IndexOf(dx.Section.ReportItem)).ThenBy(dy => dy.Section.ReportItem.Controls.IndexOf(dy.ReportItem)))
            {
                var targetSectionSurface = GetTargetSection(draggedControl);
                // A control is out of band when it leaves its own section, which never happens in
                // multi-section mode.
                var outOfBandMovement = !_multiSectionSelection && !ReferenceEquals(draggedControl.Section, targetSectionSurface);

                var controlOriginal = draggedControl.ReportItem;
                var affectedControl = controlOriginal;

                // A cross-section control moved within its band stays bound to its starting section;
                // moving it into its paired section is not treated as a move out of band.
                if (draggedControl is CrossSectionControlItem crossSectionControlItem)
                {
                    if (!outOfBandMovement)
                        targetSectionSurface = crossSectionControlItem.StartingSurface;
                    else if (IsCoupleSection(draggedControl.Section.ReportItem, targetSectionSurface.Section))
                        outOfBandMovement = false;
                }

                var targetSection = targetSectionSurface.Section;

                // Copy the control
                if (performCopy)
                    affectedControl = CloneControl(serializationManager, controlOriginal);

                // Raise event if extension supports it
                var doTransaction = true;
                // The source section is read from the original control, before any cloning or
                // moving changes its placement.
                var sourceSection = GetSourceSection(draggedControl);
                if (evm != null)
                {
                    // The move event receives the proposed bounds, which are the current bounds
                    // offset by the delta, together with the current bounds.
                    RectangleF bounds = affectedControl.Bounds;
                    bounds.Offset(delta.ToPointF());

                    if (performCopy)
                    {
                        // For a copy, the add event is raised, and if it is not vetoed the changed
                        // event follows at once.
                        evm.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, affectedControl.Name, affectedControl, null, null, targetSection.Name, ref doTransaction);
                        if (doTransaction)
                            evm.OnLayoutChanged(LayoutChangeType.ControlAdd);
                    }
                    else
                    {
                        evm.OnLayoutChanging(LayoutChangeType.ControlMove, SelectionType.Control, affectedControl.Name, bounds, affectedControl.Bounds, sourceSection.Name, targetSection.Name, ref doTransaction);
                    }
                    // A veto skips only this control, and the other controls are still processed.
                    if (!doTransaction)
                        continue;
                }

                // Place the control in the target section.
                IControlItem newControl;
                if (performCopy)
                {
                    // A copied cross-section control dropped into a page, report or group footer
                    // is added to the header that GetHeaderSection pairs with that footer.
                    if (affectedControl is CrossSectionControl && (targetSection.Type == SectionType.PageFooter || targetSection.Type == SectionType.ReportFooter || targetSection.Type == SectionType.GroupFooter))
                    {
                        var headerSct = GetHeaderSection(targetSection);
                        CallWithChangeNotifications(headerSct, id => { headerSct.Controls.Add(affectedControl); });
                    }
                    else
                    {
                        CallWithChangeNotifications(targetSection, _ => { targetSection.Controls.Add(affectedControl); });
                    }
                    newControl = targetSectionSurface.GetControlItem(affectedControl);
                    copiedControls.Add(newControl);
                }
                else
                {
                    // A move inside the control's own section changes no collection, and only its
                    // bounds are updated below.
                    if (outOfBandMovement)
                    {
                        // The original leaves its source section before it joins the target, so it
                        // is never in two Controls collections at once.
                        CallWithChangeNotifications(sourceSection, _ => { sourceSection.Controls.RemoveNoDestroy(controlOriginal); });

                        if (affectedControl is CrossSectionControl && (targetSection.Type == SectionType.PageFooter || targetSection.Type == SectionType.ReportFooter || targetSection.Type == SectionType.GroupFooter))
                        {
                            var headerSct = GetHeaderSection(targetSection);
                            CallWithChangeNotifications(headerSct, _ => { headerSct.Controls.Add(affectedControl); });
                        }
                        else
                        {
                            CallWithChangeNotifications(targetSection, _ => { targetSection.Controls.Add(affectedControl); });
                        }
                    }

                    // For a move, the item is found again on the target surface, because moving
                    // between sections may give it a new item.
                    newControl = GetTargetSection(draggedControl).GetControlItem(controlOriginal);
                }

                // Only controls that still have a site are offset and measured, so a control
                // removed from the designer is skipped.
                if (newControl?.ReportItem != null && ((IComponent)newControl.ReportItem).Site != null)
                {
                    // The height before the offset is kept because it sizes the end point of a
                    // cross-section control dropped into a footer.
                    float originalHeight = newControl.Bounds.Height;

                    newControl.UpdateBounds(HitTestPoints.HitMove, delta);

                    // When a cross-section control stays in its band and the target is a footer,
                    // the start is pinned to the starting section's height and the end to the drop
                    // height plus the original height. Any start below that height is clamped, so
                    // a start Y of 2.5 with height 2 becomes 2.
                    if (newControl is CrossSectionControlItem && !outOfBandMovement)
                    {
                        var ssControl = (CrossSectionControlItem)newControl;
                        var nsControl = ssControl.Control;
                        var h = ssControl.StartingSurface.Section.Height;
                        if (targetSection is PageFooter || targetSection is ReportFooter || targetSection is GroupFooter)
                        {
                            var pos = HostControl.ScreenToLocal(mousePoint, _targetSurface);
                            var posF = new SizeF(SurfaceItem.LocalToReport(pos));
                            nsControl.Start = new PointF(nsControl.Start.X, h);
                            nsControl.End = new PointF(nsControl.End.X, posF.Height + originalHeight);
                        }
                        if (nsControl.Start.Y > h)
                            nsControl.Start = new PointF(nsControl.Start.X, h);
                    }

                    UpdateControls(newControl);
                }
            }

            IActiveReportItem reportControl = HostControl;
            // The report width only grows, to the rightmost dropped edge, and never shrinks.
            if (reportControl != null && reportControl.PrintWidth < rightMostPosition)
                reportControl.UpdateWidth(rightMostPosition);

            // Each section height likewise only grows, to its lowest dropped bottom.
            foreach (var item in bottomMostPosition)
            {
                ISectionItem surface = HostControl.GetSectionSurface(item.Key);
                if (surface.Height < item.Value)
                    surface.UpdateHeight(item.Value);
            }

            // The selection is deferred to _selectAction, which OnMouseUp passes to the
            // transaction wrapper. Only copies change the selection.
            _selectAction = () =>
            {
                if (copiedControls.Count > 0)
                    HostControl.SelectionService.SetSelected(copiedControls, System.ComponentModel.Design.SelectionTypes.Replace);
            };

            return !(performCopy && copiedControls.Count == 0);
        }

        /// <summary>
        /// Page header/footer and report header/footer pairs always match. A group header and
        /// footer match only when GetGroupHeaderSection maps the footer to the other section by
        /// name.
        /// </summary>
        internal bool IsCoupleSection(Section activeSection, Section targetSection)
        {
            var isCoupleSection = false;
            var activeSectionType = activeSection.Type;
            var targetSectionType = targetSection.Type;
            if ((activeSectionType == SectionType.PageHeader && targetSectionType == SectionType.PageFooter)
              || (activeSectionType == SectionType.PageFooter && targetSectionType == SectionType.PageHeader)
              || (activeSectionType == SectionType.ReportHeader && targetSectionType == SectionType.ReportFooter)
              || (activeSectionType == SectionType.ReportFooter && targetSectionType == SectionType.ReportHeader))
            {
                isCoupleSection = true;
            }
            else if ((activeSectionType == SectionType.GroupHeader && targetSectionType == SectionType.GroupFooter)
              || (activeSectionType == SectionType.GroupFooter && targetSectionType == SectionType.GroupHeader))
            {
                if (activeSectionType == SectionType.GroupFooter && GetGroupHeaderSection(activeSection).Name == targetSection.Name)
                    isCoupleSection = true;
                else if (targetSectionType == SectionType.GroupFooter && GetGroupHeaderSection(targetSection).Name == activeSection.Name)
                    isCoupleSection = true;
            }

            return isCoupleSection;
        }

        /// <summary>
        /// Assumes group headers and footers mirror each other around the middle of the section
        /// list. With 7 sections, a footer at index 5 maps to index 7 - 5 - 1 = 1.
        /// </summary>
        internal Section GetGroupHeaderSection(Section activeSection)
        {
            SectionReport report = this.SurfaceItem.Report;
            int count = report.Sections.Count;
            int index = report.Sections.IndexOf(activeSection);
            return report.Sections[count - index - 1];
        }

        /// <summary>
        /// Returns null when no matching header exists. For page and report footers it returns the
        /// first section of the paired header type.
        /// </summary>
        internal Section GetHeaderSection(Section activeSection)
        {
            Section headerSection = null;
            SectionReport report = this.SurfaceItem.Report;
            int count = report.Sections.Count;
            if (activeSection.Type == SectionType.GroupFooter)
            {
                headerSection = GetGroupHeaderSection(activeSection);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    if (activeSection.Type == SectionType.PageFooter && report.Sections[i].Type == SectionType.PageHeader)
                    {
                        headerSection = report.Sections[i];
                        break;
                    }
                    else if (activeSection.Type == SectionType.ReportFooter && report.Sections[i].Type == SectionType.ReportHeader)
                    {
                        headerSection = report.Sections[i];
                        break;
                    }
                }
            }

            return headerSection;
        }

        /// <summary>
        /// Resets every drag field so the next press starts fresh. It runs after each captured
        /// release and on Escape, and each step checks its own resource, so it also works when no
        /// drag started.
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
                Group.Release(this);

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

        /// <summary>
        /// The "no" cursor takes priority over copy, and copy over the plain move cursor.
        /// </summary>
        private void UpdateCursor(DropControlsOption options)
        {
            bool disallow = !TargetAcceptsDraggedItems();
            HostControl.Cursor = disallow
                                     ? Cursors.No
                                     : ((options & DropControlsOption.Copy) != 0
                                            ? DragDropCopyCursor
                                            : Cursors.SizeAll);
        }

        /// <summary>
        /// PerformSelect maps these values to designer selection types.
        /// </summary>
        private enum PerformSelectOptions
        {
            Force = 0x0,
            Inverse = 0x1,
            Replace = 0x2
        }

        private void PerformSelect(IControlItem item, PerformSelectOptions options)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            var selectionService = HostControl.SelectionService;
            var isSelected = selectionService.IsSelected(item);
            // Force leaves an already selected item alone, using -1 to mean no call, and otherwise
            // makes it primary. Inverse always passes Primary. Replace keeps a selected item
            // primary so a multi-selection survives, and otherwise replaces the selection.
            var selectionType = options == PerformSelectOptions.Force
                                    ? (isSelected ? (System.ComponentModel.Design.SelectionTypes)(-1)  // already selected, keep the selection
                                                    : System.ComponentModel.Design.SelectionTypes.Primary)
                                    : (options == PerformSelectOptions.Inverse
                                        ? System.ComponentModel.Design.SelectionTypes.Primary
                                        : (isSelected ? System.ComponentModel.Design.SelectionTypes.Primary       // Primary control is already selected
                                            : System.ComponentModel.Design.SelectionTypes.Replace));

            if (selectionType != (System.ComponentModel.Design.SelectionTypes)(-1))
                selectionService.SetSelected(new IReportItem[] { item }, selectionType);
        }

        /// <summary>
        /// Selects the section that holds the primary control. Nothing happens when the primary
        /// item is not an ArControlItem.
        /// </summary>
        private void ParentSelection()
        {
            var selectionService = HostControl.SelectionService;
            var pc = selectionService.SelectedItems.Where(selectionService.IsPrimary).First() as ArControlItem;
            if (pc == null)
                return;
            var section = pc.Section;
            if (section != null)
            {
                selectionService.SetSelected(new IReportItem[] { section }, System.ComponentModel.Design.SelectionTypes.Replace);
            }
        }

        /// <summary>
        /// Read from the root designer on each access, so changing the lock takes effect without
        /// restarting the behavior.
        /// </summary>
        private bool LockedControls
        {
            get
            {
                var designerHost = DesignerHost;
                return ((ReportDesigner.ReportDesigner)designerHost.GetDesigner(designerHost.RootComponent)).LockControls;
            }
        }

        /// <summary>
        /// The delta is the pointer position local to the target minus the press point: a press at
        /// (10,10) with the pointer at (40,25) gives (30,15). This is converted to report units and
        /// then passed through the surface constraints. It needs _surfaceConstraints, which
        /// UpdateTargetSurface sets.
        /// </summary>
        private SizeF CalcMoveDelta(Point itemLocation, DropControlsOption options)
        {
            // Create a vector transformation between the previous and current mouse drag point positions.
            var approximateLocation = HostControl.ScreenToLocal(itemLocation, _targetSurface) - (Size)_mouseDownPoint;
            var vtDelta = new SizeF(SurfaceItem.LocalToReport(approximateLocation));
            vtDelta = _surfaceConstraints.MoveControls(vtDelta, GetMoveOptions(options));

            return vtDelta;
        }

        /// <summary>
        /// Converts drop flags into the matching constraint flags, and any other bits are dropped.
        /// </summary>
        private static MoveControlsOptions GetMoveOptions(DropControlsOption options)
        {
            var moveOptions = MoveControlsOptions.None;
            if ((options & DropControlsOption.Copy) != 0)
                moveOptions |= MoveControlsOptions.Copy;
            if ((options & DropControlsOption.NoSnap) != 0)
                moveOptions |= MoveControlsOptions.NoSnap;
            return moveOptions;
        }

        private static ARControl CloneControl(SerializationManager m, ARControl control)
        {
            return m.Clone(control);
        }

        // Cursors
        private static Cursor __dragDropCopyCursor;

        /// <summary>
        /// The copy cursor is built from resource bytes on first use and cached in the static field
        /// for all instances.
        /// </summary>
        private static Cursor DragDropCopyCursor
        {
            get
            {
                return __dragDropCopyCursor ?? (__dragDropCopyCursor = new Cursor(new MemoryStream(CommonResources.DragDropCopy)));
            }
        }
    }
}
