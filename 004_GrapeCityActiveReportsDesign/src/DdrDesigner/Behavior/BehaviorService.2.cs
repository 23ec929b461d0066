/*
 * A control laid over a report designer that paints adorner glyphs and routes mouse, keyboard and
 * drag-and-drop input to each glyph's behavior and to the design-surface constraint service. A
 * mouse down hit-tests the adorners and updates the selection, then builds a TrackingInfo. Once
 * the pointer leaves that record's drag box, the window takes capture and the record drives either
 * an in-window move (drag-over and drop against container glyphs) or a resize through the
 * constraint service's SizeMoveBehaviour. Mouse up, Escape or a stray left-button down ends the
 * capture. Drags coming from outside go through an AdornerDragDropTracker, which keeps the current
 * target glyph from enter to drop or leave. Painting draws root adorners first, then the other
 * adorners clipped to the sections panel, and paints selected control-body glyphs again on top;
 * most input events are also forwarded to EudService when one is available.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Drawing.Gdi;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.PageReportModel;


using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Point = System.Drawing.Point;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed partial class BehaviorService : IDisposable
	{
		#region Inner Classes

		internal partial class AdornerWindow : Control
		{
			private int _lastMouseOffsetSignX;
			private int _lastMouseOffsetSignY;
			/// <summary>
			/// True from a pan-starting mouse down until the next mouse up. While it is set, mouse
			/// moves scroll the owner instead of reaching glyphs, and mouse up only ends the pan.
			/// </summary>
			private bool _isActivePanMode;

			/// <summary>
			/// Last pointer position seen while panning. UpdateScrollPosition subtracts it from
			/// each new position to get the scroll delta, so it must be reset when a pan starts.
			/// </summary>
			private Point _lastMousePosition = Point.Empty;
			/// <summary>
			/// Backing fields for the lazily created pan cursors exposed by DefaultCursor and
			/// ClickCursor.
			/// </summary>
			private Cursor _hand1Cursor;
			private Cursor _hand2Cursor;

			private partial struct TrackingInfo
			{
				/// <summary>
				/// Records the mouse-down glyph, cursor and point, then derives the tracking mode.
				/// ArgumentNullException naming adornerWindow is also thrown when only its
				/// BehaviorService is null, because Initialize reads the constraint service and the
				/// default adorner from it.
				/// </summary>
				public TrackingInfo(AdornerWindow adornerWindow, Glyph containerGlyph, Cursor cursor, Point point)
					: this()
				{
					if (adornerWindow == null || adornerWindow.BehaviorService == null)
					{
						throw new ArgumentNullException("adornerWindow");
					}
					this.adornerWindow = adornerWindow;
					this.cursor = cursor;
					this.point = point;
					this.containerGlyph = containerGlyph;
					this.Initialize();
				}

				/// <summary>
				/// Recomputes the tracking state from the stored glyph, point and cursor, for
				/// example after a modifier click has added an item to the selection.
				/// containerGlyph may already have been replaced by a drag, so the refresh works
				/// from the current value.
				/// </summary>
				internal void Refresh()
				{
					Initialize();
				}

				/// <summary>
				/// Resets every derived field before recomputing it. If the glyph reports
				/// CanMove|CanSize, size tracking wins: trackingSize becomes true and trackingMove
				/// false, so a move is tracked only when sizing is impossible.
				/// </summary>
				private void Initialize()
				{
					trackingMove = false;
					trackingSize = false;
					capabilities = SizeMoveCapabilities.None;
					targetEffects = DragDropEffects.None;
					selectedGlyphs = new GlyphCollection();
					constraintService = adornerWindow.BehaviorService.DesignSurfaceConstraintsService;
					if (containerGlyph == null)
					{
						capabilities = SizeMoveCapabilities.None;
					}
					else
					{
						capabilities = containerGlyph.Behavior.GetSizeMoveCapabilities(containerGlyph, point, cursor);
					}
					trackingMove = (capabilities & SizeMoveCapabilities.CanMove) != 0 && (capabilities & SizeMoveCapabilities.CanSize) == 0;
					trackingSize = (capabilities & SizeMoveCapabilities.CanSize) != 0;
					if (trackingMove || trackingSize)
					{
						Size empty;
						// Resizing uses the system drag threshold, while moving uses a box twice
						// the selection frame size centred on the press point. With a 4×4 frame
						// and a press at (100,50), the box is (96,46,8,8), and Track reports
						// movement once the pointer leaves it.
						if (trackingSize)
						{
							empty = SystemInformation.DragSize;
						}
						else
						{
							empty = new Size(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
						}
						this.dragBoxFromMouseDown = new Rectangle(new Point(point.X - empty.Width / 2, point.Y - empty.Height / 2), empty);
						// The dragged or resized set comes from the default adorner. The same
						// glyphs go into SkipGlyphs so that hit tests during a drag cannot pick
						// them as their own drop target.
						RememberSelectedGlyphs(containerGlyph, adornerWindow.BehaviorService._defaultAdorner);
						RememberSkipGlyphs(containerGlyph);
					}
					else
					{
						// An empty rectangle contains no point, so with a non-null container Track
						// returns true on the first left-button move. Capture is then taken and
						// later moves are forwarded to the container's behavior.
						dragBoxFromMouseDown = Rectangle.Empty;
					}
					// When no glyph was remembered (for example the clicked body glyph has no
					// selected siblings), both modes are cleared and the struct falls back to
					// forwarding events to containerGlyph.
					if (SelectedGlyphs.Count == 0)
					{
						trackingMove = false;
						trackingSize = false;
					}
				}

				private GlyphCollection SelectedGlyphs
				{
					get
					{
						return selectedGlyphs;
					}
				}

				private GlyphCollection SkipGlyphs
				{
					get
					{
						return skipGlyphs;
					}
				}

				public Cursor Cursor
				{
					get
					{
						return cursor;
					}
				}

				public bool TrackingSize
				{
					get
					{
						return trackingSize;
					}
				}

				public bool TrackingMove
				{
					get
					{
						return trackingMove;
					}
				}

				/// <summary>
				/// Returns false only when there is nothing to track at all. Otherwise it returns
				/// true once the point is outside the drag box; OnMouseMove uses this to decide
				/// when to take capture.
				/// </summary>
				public bool Track(Point point)
				{
					if (SelectedGlyphs == null || SelectedGlyphs.Count == 0)
					{
						if (containerGlyph == null)
						{
							return false;
						}
					}
					return !dragBoxFromMouseDown.Contains(point);
				}

				/// <summary>
				/// Returns true even when neither mode is set but a container glyph exists. The
				/// caller then takes capture and OnMouseMoveSelectedGlyphs routes moves to the
				/// container behavior.
				/// </summary>
				public bool StartTrackingSelectedGlyphs()
				{
					if (SelectedGlyphs == null || SelectedGlyphs.Count == 0)
					{
						if (containerGlyph == null)
						{
							return false;
						}
					}
					if (TrackingMove)
					{
						BeginDragSelectedGlyphs();
					}
					else if (TrackingSize)
					{
						OnMouseSizeCaptureSelectedGlyphs();
					}
					return true;
				}

				public void OnMouseMoveSelectedGlyphs(MouseEventArgs e)
				{
					if (TrackingMove)
					{
						DragOverSelectedGlyphs(new Point(e.X, e.Y));
					}
					else if (TrackingSize)
					{
						// Keeps the cursor captured at mouse down for the whole resize, whatever
						// lies under the pointer.
						adornerWindow.Cursor = cursor;
						ResizeSelectedGlyphs(e);
					}
					else if (containerGlyph != null && containerGlyph.Behavior != null)
					{
						containerGlyph.Behavior.OnMouseMove(containerGlyph, e.Button, new Point(e.X, e.Y));
					}
				}

				/// <summary>
				/// e is null when capture ends through Escape or through a left-button down while
				/// capture is still held. The move and resize paths then treat the end as a cancel
				/// or pass MouseButtons.None.
				/// </summary>
				public void StopTrackingSelectedGlyphs(MouseEventArgs e)
				{
					if (TrackingMove)
					{
						EndDragSelectedGlyphs(e);
					}
					else if (TrackingSize)
					{
						EndSizeSelectedGlyphs(e);
					}
					else if (containerGlyph != null)
					{
						if (containerGlyph.Behavior != null)
						{
							// Without event data, the live button state from Control.MouseButtons
							// is reported to the container.
							MouseButtons button = (e != null ? e.Button : Control.MouseButtons);
							containerGlyph.Behavior.OnMouseUp(containerGlyph, button);
						}
					}
				}

				/// <summary>
				/// Reruns the drag-over step at the current pointer position. Ctrl key down and key
				/// up call it during capture so that the copy or move effect, which depends on
				/// Behavior.GetKeyState, updates without a mouse move.
				/// </summary>
				public void GetFeedback()
				{
					if (TrackingMove)
					{
						DragOverSelectedGlyphs(adornerWindow.PointToClient(Control.MousePosition));
					}
				}

				/// <summary>
				/// Commits a resize inside one transaction opened on the first selected glyph's
				/// designer. Each glyph's DefaultControlBehavior gets mouse up and lose capture,
				/// then the constraint service does, and the finally block closes the transaction
				/// even if a behavior throws. It returns before opening a transaction when that
				/// designer is missing or its component is not sited.
				/// </summary>
				private void EndSizeSelectedGlyphs(MouseEventArgs e)
				{
					if (SelectedGlyphs.Count == 0)
					{
						return;
					}
					ReportComponentDesigner reportComponentDesigner = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
					if (reportComponentDesigner == null)
					{
						return;
					}
					if (reportComponentDesigner.Component == null || reportComponentDesigner.Component.Site == null)
					{
						return;
					}
					reportComponentDesigner.StartTransaction();
					try
					{
						foreach (Glyph selectedGlyph in SelectedGlyphs)
						{
							if (selectedGlyph != null)
							{
								DefaultControlBehavior defaultControlBehavior = selectedGlyph.Behavior as DefaultControlBehavior;
								if (defaultControlBehavior != null)
								{
									defaultControlBehavior.OnMouseUp(selectedGlyph, e != null ? e.Button : MouseButtons.None);
									defaultControlBehavior.OnLoseCapture(selectedGlyph, EventArgs.Empty);
								}
							}
						}
						constraintService.SizeMoveBehaviour.OnLoseCapture(SelectedGlyphs[0], EventArgs.Empty);
					}
					finally
					{
						reportComponentDesigner.EndTransaction();
					}
				}

				/// <summary>
				/// The constraint service sees the capture first, with only the first selected
				/// glyph; then every glyph with a DefaultControlBehavior gets the same
				/// SizeCaptureArgs, which carry the capabilities and the press point.
				/// </summary>
				private void OnMouseSizeCaptureSelectedGlyphs()
				{
					SizeCaptureArgs sizeCaptureArgs = new SizeCaptureArgs(capabilities, point);
					if (SelectedGlyphs.Count > 0)
					{
						constraintService.SizeMoveBehaviour.OnMouseSizeCapture(SelectedGlyphs[0], sizeCaptureArgs);
					}
					foreach (Glyph selectedGlyph in SelectedGlyphs)
					{
						if (selectedGlyph != null)
						{
							DefaultControlBehavior defaultControlBehavior = selectedGlyph.Behavior as DefaultControlBehavior;
							if (defaultControlBehavior != null)
							{
								defaultControlBehavior.OnMouseSizeCapture(selectedGlyph, sizeCaptureArgs);
							}
						}
					}
				}

				/// <summary>
				/// Per-glyph moves are bracketed between BeginResizeCapture and EndResizeCapture.
				/// Glyphs whose component is no longer sited are skipped, but the bracket still
				/// runs whenever any glyph is selected.
				/// </summary>
				private void ResizeSelectedGlyphs(MouseEventArgs e)
				{
					if (SelectedGlyphs.Count > 0)
					{
						constraintService.BeginResizeCapture(e.Button, new Point(e.X, e.Y));
					}
					foreach (Glyph selectedGlyph in SelectedGlyphs)
					{
						if (selectedGlyph != null)
						{
							DefaultControlBehavior defaultControlBehavior = selectedGlyph.Behavior as DefaultControlBehavior;
							if (defaultControlBehavior != null && selectedGlyph.Component != null && selectedGlyph.Component.Site != null)
							{
								defaultControlBehavior.OnMouseMove(selectedGlyph, e.Button, new Point(e.X, e.Y));
							}
						}
					}
					if (SelectedGlyphs.Count > 0)
					{
						constraintService.EndResizeCapture(e.Button, new Point(e.X, e.Y));
					}
				}

				/// <summary>
				/// Starts an in-window move. Before any drag-over, the drop target is the parent
				/// designer of the first selected glyph, so the items start inside their current
				/// container. targetEffects stays None if that parent or its control glyph behavior
				/// is missing.
				/// </summary>
				private void BeginDragSelectedGlyphs()
				{
					targetEffects = DragDropEffects.None;
					if (SelectedGlyphs.Count == 0)
					{
						return;
					}
					ReportComponentDesigner reportComponentDesigner = SelectedGlyphs[0].ComponentDesigner as ReportComponentDesigner;
					if (reportComponentDesigner == null)
					{
						return;
					}
					reportComponentDesigner = reportComponentDesigner.Parent;
					if (reportComponentDesigner == null || reportComponentDesigner.ControlGlyph == null || reportComponentDesigner.ControlGlyph.Behavior == null)
					{
						return;
					}
					foreach (Glyph selectedGlyph in SelectedGlyphs)
					{
						selectedGlyph.Behavior.OnBeginDrag(selectedGlyph, EventArgs.Empty);
					}
					// From here containerGlyph is the drag target rather than the pressed glyph;
					// DragOverSelectedGlyphs compares against it to decide when to send leave and
					// enter.
					containerGlyph = reportComponentDesigner.ControlGlyph;
					DragEventArgs dragEventArgs = GetDragEventArgs(point);
					// The constraint service receives drag enter before the container's own
					// behavior, and the effect either of them sets is kept in targetEffects.
					constraintService.SizeMoveBehaviour.OnDragEnter(containerGlyph, dragEventArgs);
					reportComponentDesigner.ControlGlyph.Behavior.OnDragEnter(containerGlyph, dragEventArgs);
					targetEffects = dragEventArgs.Effect;
				}

				/// <summary>
				/// Called for every captured move while moving. The target is re-hit-tested each
				/// time while skipping the dragged glyphs, and a change of behavior (not just of
				/// glyph) triggers leave on the old target and enter on the new one. With no valid
				/// target, the cursor becomes Cursors.No and the old target only gets a leave.
				/// </summary>
				private void DragOverSelectedGlyphs(Point point)
				{
					Behavior behavior = ((containerGlyph == null) ? null : containerGlyph.Behavior);
					Glyph glyph = containerGlyph;
					// The previous target is kept in glyph and behavior because the hit test
					// overwrites containerGlyph, and the leave notification still has to reach the
					// old target.
					containerGlyph = null;
					Cursor cursor = adornerWindow.HitTestAdorners(point, SkipGlyphs, out containerGlyph);
					containerGlyph = DesignerHelper.GetDragTargetGlyph(containerGlyph);
					if (cursor == null || containerGlyph == null || containerGlyph.Behavior == null)
					{
						if (behavior != null)
						{
							behavior.OnDragLeave(glyph, EventArgs.Empty);
						}
						adornerWindow.Cursor = Cursors.No;
						return;
					}
					if (behavior != containerGlyph.Behavior)
					{
						if (behavior != null)
						{
							behavior.OnDragLeave(glyph, EventArgs.Empty);
						}
						// Drag enter is built from the original press point stored in the struct,
						// while the drag-over below uses the current pointer position.
						containerGlyph.Behavior.OnDragEnter(containerGlyph, GetDragEventArgs(this.point));
					}
					DragEventArgs dragEventArgs = GetDragEventArgs(point);
					// Constraint-service drag-over and the target's drag-over run inside a
					// move-capture bracket, so both see the same capture state for this point.
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, point);
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(containerGlyph, dragEventArgs);
					containerGlyph.Behavior.OnDragOver(containerGlyph, dragEventArgs);
					targetEffects = dragEventArgs.Effect;
					// Unless the target allows copy or move, the cursor becomes Cursors.No;
					// otherwise the target behavior chooses the cursor in OnGiveFeedback.
					if ((targetEffects & (DragDropEffects.Copy | DragDropEffects.Move)) == DragDropEffects.None)
					{
						adornerWindow.Cursor = Cursors.No;
					}
					else
					{
						containerGlyph.Behavior.OnGiveFeedback(containerGlyph, new GiveFeedbackEventArgs(targetEffects, false));
					}
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, point);
				}

				/// <summary>
				/// Every dragged glyph gets mouse up first. With null event data (a cancel), the
				/// current target only receives drag leave. Otherwise the drop happens only if the
				/// glyph now under the pointer is the same instance as the last drag-over target; a
				/// mismatch sends leave instead.
				/// </summary>
				private void EndDragSelectedGlyphs(MouseEventArgs e)
				{
					if (SelectedGlyphs != null)
					{
						foreach (Glyph selectedGlyph in SelectedGlyphs)
						{
							selectedGlyph.Behavior.OnMouseUp(selectedGlyph, (e != null) ? e.Button : MouseButtons.None);
						}
					}
					if (e == null)
					{
						if (containerGlyph != null && containerGlyph.Behavior != null)
						{
							containerGlyph.Behavior.OnDragLeave(containerGlyph, EventArgs.Empty);
						}
						return;
					}
					Glyph glyph = containerGlyph;
					Behavior behavior = ((containerGlyph == null) ? null : containerGlyph.Behavior);
					containerGlyph = null;
					Cursor cursor = adornerWindow.HitTestAdorners(new Point(e.X, e.Y), SkipGlyphs, out containerGlyph);
					containerGlyph = DesignerHelper.GetDragTargetGlyph(containerGlyph);
					if (cursor == null || containerGlyph == null || containerGlyph.Behavior == null || containerGlyph != glyph)
					{
						if (behavior != null)
						{
							behavior.OnDragLeave(glyph, EventArgs.Empty);
						}
						return;
					}
					DragEventArgs dragEntryArgs = GetDragEventArgs(new Point(e.X, e.Y));
					containerGlyph.Behavior.OnDragDrop(containerGlyph, dragEntryArgs);
				}

				/// <summary>
				/// Wraps the selected glyph collection in a DataObject with Copy|Move allowed and
				/// an initial effect of None. Behaviors set Effect in their handlers, and the
				/// callers read it back into targetEffects.
				/// </summary>
				private DragEventArgs GetDragEventArgs(Point point)
				{
					return new DragEventArgs(new DataObject(SelectedGlyphs), Behavior.GetKeyState(), point.X, point.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
				}

				/// <summary>
				/// For a non-body glyph such as a handle, only that glyph is remembered. For a
				/// control-body glyph, every selected body glyph in the adorner with the same
				/// parent designer is collected, so a selection spread over several containers
				/// moves only the pressed item's siblings, and the pressed glyph itself only if
				/// selected.
				/// </summary>
				private void RememberSelectedGlyphs(Glyph glyph, Adorner adorner)
				{
					if (adorner == null)
					{
						return;
					}
					if (glyph == null)
					{
						return;
					}
					ControlBodyGlyph controlBodyGlyph = glyph as ControlBodyGlyph;
					if (controlBodyGlyph == null)
					{
						selectedGlyphs.Add(glyph);
						return;
					}
					foreach (Glyph glyph2 in adorner.Glyphs)
					{
						ControlBodyGlyph controlBodyGlyph2 = glyph2 as ControlBodyGlyph;
						if (controlBodyGlyph2 != null)
						{
							ReportComponentDesigner reportComponentDesigner = controlBodyGlyph2.ComponentDesigner as ReportComponentDesigner;
							ReportComponentDesigner reportComponentDesigner2 = reportComponentDesigner;
							if (reportComponentDesigner != null && reportComponentDesigner2.IsComponentSelected && controlBodyGlyph.ComponentDesigner != null && controlBodyGlyph.ComponentDesigner.Parent == controlBodyGlyph2.ComponentDesigner.Parent)
							{
								selectedGlyphs.Add(controlBodyGlyph2);
							}
						}
					}
				}

				/// <summary>
				/// The skip set holds the remembered glyphs plus, for a body glyph, at most one
				/// FixedSizeGlyph of the same component; the search returns at the first match.
				/// </summary>
				private void RememberSkipGlyphs(Glyph glyph)
				{
					skipGlyphs = new GlyphCollection();
					skipGlyphs.AddRange(SelectedGlyphs);
					if (glyph == null)
					{
						return;
					}
					ControlBodyGlyph controlBodyGlyph = glyph as ControlBodyGlyph;
					if (controlBodyGlyph == null)
					{
						return;
					}
					foreach (Adorner adorner in adornerWindow.BehaviorService.Adorners)
					{
						foreach (Glyph glyph2 in adorner.Glyphs)
						{
							if (glyph2 is FixedSizeGlyph && glyph2.Component == controlBodyGlyph.Component)
							{
								skipGlyphs.Add(glyph2);
								return;
							}
						}
					}
				}
			}

			private sealed partial class AdornerDragDropTracker
			{
				/// <summary>
				/// Converts the screen coordinates of the drag to client coordinates and hit-tests
				/// without a skip list. If a glyph with a behavior is hit, the constraint service
				/// and then the behavior get drag enter, and the resulting effect is copied back to
				/// the caller's event.
				/// </summary>
				public AdornerDragDropTracker(AdornerWindow adornerWindow, DragEventArgs e)
				{
					this.adornerWindow = adornerWindow;
					point = adornerWindow.ScreenToWindow(new Point(e.X, e.Y));
					if (adornerWindow.HitTestAdorners(point, null, out currentGlyph) != null)
					{
						if (currentGlyph != null && currentGlyph.Behavior != null)
						{
							DragEventArgs dragEntryArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);
							adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(currentGlyph, dragEntryArgs);
							currentGlyph.Behavior.OnDragEnter(currentGlyph, dragEntryArgs);
							e.Effect = dragEntryArgs.Effect;
						}
					}
				}

				/// <summary>
				/// The drop goes to the glyph kept by the last DragOver; there is no new hit test.
				/// After the constraint service and the behavior handle it, toolbox data marks the
				/// selected toolbox item as used.
				/// </summary>
				public void Drop(DragEventArgs e)
				{
					if (currentGlyph == null || currentGlyph.Behavior == null)
					{
						return;
					}
					point = adornerWindow.ScreenToWindow(new Point(e.X, e.Y));
					DragEventArgs dragEntryArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragDrop(currentGlyph, dragEntryArgs);
					currentGlyph.Behavior.OnDragDrop(currentGlyph, dragEntryArgs);
					if (adornerWindow.BehaviorService != null && adornerWindow.BehaviorService.DataObjectService != null && adornerWindow.BehaviorService.DataObjectService.IsToolboxData(e.Data))
					{
						adornerWindow.BehaviorService.SelectedToolboxItemUsed();
					}
				}

				/// <summary>
				/// Returns false when the pointer has not moved in client coordinates or when no
				/// target lies under it; in that second case the old target gets a leave and is
				/// forgotten. A change of target is detected by behavior instance. On success the
				/// effect set by the target is copied to e and the glyph becomes the current
				/// target.
				/// </summary>
				public bool DragOver(DragEventArgs e)
				{
					Point newPoint = adornerWindow.ScreenToWindow(new Point(e.X, e.Y));
					if (point == newPoint)
					{
						return false;
					}
					point = newPoint;
					Glyph newGlyph;
					Cursor cursor = adornerWindow.HitTestAdorners(point, null, out newGlyph);
					newGlyph = DesignerHelper.GetDragTargetGlyph(newGlyph, e);
					if (cursor == null || newGlyph == null || newGlyph.Behavior == null)
					{
						if (currentGlyph != null && currentGlyph.Behavior != null)
						{
							currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
						}
						currentGlyph = null;
						return false;
					}
					DragEventArgs dragEntryArgs = new DragEventArgs(e.Data, e.KeyState, point.X, point.Y, e.AllowedEffect, e.Effect);
					if (currentGlyph == null || currentGlyph.Behavior != newGlyph.Behavior)
					{
						if (currentGlyph != null && currentGlyph.Behavior != null)
						{
							currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
						}
						newGlyph.Behavior.OnDragEnter(newGlyph, dragEntryArgs);
					}
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(MouseButtons.None, point);
					if (currentGlyph == null || currentGlyph.Behavior != newGlyph.Behavior)
					{
						// The constraint service is told about a newly entered target only when it
						// is a layout panel or fixed page glyph, and this happens inside the
						// move-capture bracket.
						if (newGlyph is SectionDesigner.LayoutPanel.LayoutPanelGlyph || newGlyph is FixedPageDesigner.FixedPageGlyph)
						{
							adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragEnter(newGlyph, dragEntryArgs);
						}
					}
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragOver(newGlyph, dragEntryArgs);
					newGlyph.Behavior.OnDragOver(newGlyph, dragEntryArgs);
					e.Effect = dragEntryArgs.Effect;
					// Feedback is requested only for copy or move; other effects leave the cursor
					// to the standard drag machinery.
					if ((e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) != DragDropEffects.None)
					{
						newGlyph.Behavior.OnGiveFeedback(newGlyph, new GiveFeedbackEventArgs(e.Effect, false));
					}
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(MouseButtons.None, point);
					currentGlyph = newGlyph;
					return true;
				}

				/// <summary>
				/// Leave reaches the behavior before the constraint service, the reverse of the
				/// order used on enter.
				/// </summary>
				public void DragLeave()
				{
					if (currentGlyph == null || currentGlyph.Behavior == null)
					{
						return;
					}
					currentGlyph.Behavior.OnDragLeave(currentGlyph, EventArgs.Empty);
					adornerWindow.BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnDragLeave(currentGlyph, EventArgs.Empty);
				}
			}

			/// <summary>
			/// owner is required because its bounds and scroll state drive this window. The
			/// SizeChanged subscription is removed again in Dispose.
			/// </summary>
			public AdornerWindow(BehaviorService behaviorService, ReportDefinitionDesigner owner)
			{
				if (owner == null)
				{
					throw new ArgumentNullException("owner");
				}
				BehaviorService = behaviorService;
				this._owner = owner;
				AllowDrop = true;
				SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
				this._owner.SizeChanged += this.OnOwnerBoundsChanged;
				UpdateStyles();
				Text = "reportsAdornerWindow";
				Parent = owner;
				DoubleBuffered = true;
			}

			/// <summary>
			/// True when the host provides an IPackageService; coordinate helpers then sum control
			/// offsets instead of mapping through window handles. It reads the cached _designerHost
			/// field, so it stays false until DesignerHost has been read once.
			/// </summary>
			private bool VsHosted => _designerHost?.GetService(typeof(IPackageService)) != null;

			protected override CreateParams CreateParams
			{
				get
				{
					// The window is created at the owner's left, top, width and height so that the
					// two overlap from the start; AdjustBounds keeps them aligned later.
					CreateParams cp = base.CreateParams;
					cp.Style |= 0x00010000;
					cp.Style &= ~0x06000000;
					cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT
					cp.X = this._owner.Left;
					cp.Y = this._owner.Top;
					cp.Width = this._owner.Width;
					cp.Height = this._owner.Height;
					return cp;
				}
			}

			/// <summary>
			/// Repeated calls return early. The SizeChanged handler is detached before the owner
			/// reference is dropped, and base.Dispose runs in finally even if cleanup throws.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (this.isDisposed)
				{
					return;
				}
				try
				{
					if (disposing)
					{
						this._owner.SizeChanged -= this.OnOwnerBoundsChanged;
						BehaviorService = null;
						this._owner = null;
						this.AllowDrop = false;
					}
					this.isDisposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}

			public Point ToScreen()
			{
				return PointToScreen(Bounds.Location);
			}

			/// <summary>
			/// Returns the control's rectangle in this window's client coordinates. A control
			/// without a parent gives an empty rectangle, and if the parent has no handle yet the
			/// location stays (0,0).
			/// </summary>
			public Rectangle ControlRect(Control control)
			{
				if (control == null || control.Parent == null)
				{
					return new Rectangle();
				}
				if (VsHosted)
				{
					return new Rectangle(FindLocation(control), control.Size);
				}
				Point location = Point.Empty;
				if (control.Parent.IsHandleCreated)
				{
					location = MapWindowPoint(control.Parent.Handle, control.Location);
				}
				return new Rectangle(location, control.Size);
			}


			/// <summary>
			/// Adds up Left and Top from the control up to, but not including, the topmost
			/// ancestor. A control at (10,5) in a panel at (20,30) whose parent is the root gives
			/// (30,35).
			/// </summary>
			private static Point FindLocation(Control c)
			{
				Point point = new Point();
				for (var current = c; current.Parent != null; current = current.Parent)
				{
					point.Offset(current.Left, current.Top);
				}
				return point;
			}

			/// <summary>
			/// Outside the hosted case, the location goes from parent-client to screen and then
			/// back into this window's client coordinates.
			/// </summary>
			public Point ControlLocation(Control control)
			{
				if (VsHosted)
				{
					return FindLocation(control);
				}

				var location = control.Parent != null ? control.Parent.PointToScreen(control.Location) : control.Location;
				return PointToClient(location);
			}

			/// <summary>
			/// Falls back to the unmapped point when the native call returns null or anything other
			/// than exactly one point.
			/// </summary>
			public Point MapWindowPoint(nint handle, Point point)
			{
				var points = NativeMethods.MapWindowPoints(handle, Handle, new[] { point });
				if (points == null || points.Length != 1)
				{
					return point;
				}
				return points[0];
			}

			public Point ScreenToWindow(Point point)
			{
				return PointToClient(point);
			}

			protected override void OnPaint(PaintEventArgs pe)
			{
				// Nothing is painted until a report is loaded or when the clip rectangle has no
				// area.
				if (this._owner.PageReport == null || this._owner.PageReport.Report == null)
				{
					return;
				}
				var r = pe.ClipRectangle;
				if (r.Width == 0 || r.Height == 0)
				{
					return;
				}
				// Paint returns the selected control-body glyphs it met, and each then draws its
				// parent-selection marks after all adorners are done.
				GlyphCollection selectedControlGlyphs = Paint(pe.Graphics, r);
				DrawSelectedControlGlyphs(selectedControlGlyphs, pe.Graphics);
			}

			private void DrawSelectedControlGlyphs(GlyphCollection glyphs, Graphics graphics)
			{
				foreach (var glyph in glyphs.OfType<ControlBodyGlyph>())
				{
					glyph.DoParentSelection(graphics);
				}
			}

			/// <summary>
			/// While repainting is disabled, the clip area is only filled with the control colour.
			/// Root adorners are drawn first without the panel clip; the rest are drawn from the
			/// last index down with the clip set to the sections panel client area.
			/// </summary>
			private GlyphCollection Paint(Graphics g, Rectangle r)
			{
				var selectedControlGlyphs = new GlyphCollection();
				if (BehaviorService.RepaintingDisabled)
				{
					g.FillRectangle(SystemBrushes.Control, r);
					return selectedControlGlyphs;
				}

				if (BehaviorService.Adorners.Count == 0)
				{
					return selectedControlGlyphs;
				}

				foreach (var adorner in BehaviorService.Adorners.Cast<Adorner>().Where(a => this._owner.IsRootAdorner(a)))
				{
					selectedControlGlyphs.AddRange(this.DrawGlyphs(g, adorner));
				}
				var ownerClient = this.GetOwnerClient();
				g.SetClip(ownerClient, System.Drawing.Drawing2D.CombineMode.Replace);
				// The loop re-reads Count each time because null or empty adorners are removed
				// from the collection during painting.
				for (int i = BehaviorService.Adorners.Count - 1; i >= 0 && BehaviorService.Adorners.Count > 0; --i)
				{
					if (g.ClipBounds.Width <= 0 || g.ClipBounds.Height <= 0)
					{
						continue;
					}
					var adorner = BehaviorService.Adorners[i];
					if (this._owner.IsRootAdorner(adorner))
					{
						continue;
					}
					if (null == adorner || adorner.Glyphs.Count == 0)
					{
						if (BehaviorService.Adorners.Count > i)
						{
							BehaviorService.Adorners.RemoveAt(i);
						}
						continue;
					}
					selectedControlGlyphs.AddRange(this.DrawGlyphs(g, adorner));
				}
				return selectedControlGlyphs;
			}

			/// <summary>
			/// Disabled adorners contribute nothing, not even selected glyphs.
			/// </summary>
			private GlyphCollection DrawGlyphs(Graphics g, Adorner adorner)
			{
				var selectedControlGlyphs = new GlyphCollection();
				if (adorner.Enabled)
				{
					this.DrawGlyphs(g, adorner, null, ref selectedControlGlyphs);
				}
				return selectedControlGlyphs;
			}

			/// <summary>
			/// Repaints only glyphs at lower indexes than subject, which lie above it in hit-test
			/// order. A subject missing from the adorner gives a start index of -2, so nothing is
			/// drawn.
			/// </summary>
			internal void DrawGlyphs(Graphics g, Adorner adorner, Glyph subject)
			{
				var selectedControlGlyphs = new GlyphCollection();
				this.DrawGlyphs(g, adorner, subject, ref selectedControlGlyphs);
			}

			/// <summary>
			/// The first pass prunes null glyphs and glyphs whose component has lost its Site, and
			/// collects selected control-body glyphs. The second pass paints from the highest index
			/// down, so index 0 ends up on top, matching hit testing from index 0 upward.
			/// </summary>
			private void DrawGlyphs(Graphics g, Adorner adorner, Glyph subject, ref GlyphCollection selectedControlGlyphs)
			{
				Rectangle clipBounds = new Rectangle((int)g.ClipBounds.Left, (int)g.ClipBounds.Top, (int)g.ClipBounds.Width, (int)g.ClipBounds.Height);
				var isEmpty = clipBounds.IsEmpty;
				if (!isEmpty)
				{
					if (subject != null && !clipBounds.IntersectsWith(subject.ClipBounds))
					{
						return;
					}
				}

				if (adorner == null)
				{
					return;
				}

				var subjectBounds = subject?.Bounds ?? new Rectangle();

				for (int index = (subject == null ? adorner.Glyphs.Count - 1 : adorner.Glyphs.IndexOf(subject) - 1); index >= 0; --index)
				{
					var glyph = adorner.Glyphs[index];
					if (!isEmpty)
					{
						if (!clipBounds.IntersectsWith(glyph.Bounds))
						{
							continue;
						}
					}

					if (subject != null)
					{
						var clip = glyph.ClipBounds;
						if (!clip.IntersectsWith(subjectBounds))
						{
							continue;
						}
					}

					// Removal while iterating backward keeps lower indexes valid; the loop stops
					// once the adorner is empty.
					if (glyph == null || glyph.Component != null && glyph.Component.Site == null)
					{
						if (adorner.Glyphs.Count > index)
						{
							adorner.Glyphs.RemoveAt(index);
						}
						if (adorner.Glyphs.Count == 0)
						{
							break;
						}
						continue;
					}
					if (selectedControlGlyphs == null)
					{
						selectedControlGlyphs = new GlyphCollection();
					}
					var controlBodyGlyph = glyph as ControlBodyGlyph;
					ReportComponentDesigner reportComponentDesigner = null;
					if (controlBodyGlyph != null)
					{
						ReportComponentDesigner componentDesigner = controlBodyGlyph.ComponentDesigner as ReportComponentDesigner;
						reportComponentDesigner = componentDesigner;
						if (componentDesigner != null && reportComponentDesigner.IsComponentSelected)
						{
							selectedControlGlyphs.Add(controlBodyGlyph);
						}
					}
				}

				// Per-call cache of the parent clip for each clip designer, so sibling items in
				// the same container compute the clip once. The value is either a boxed Rectangle
				// or a GraphicsPath and is unboxed with as on reuse.
				var cache = new Dictionary<ReportComponentDesigner, object>();

				for (int j = (subject == null ? adorner.Glyphs.Count - 1 : adorner.Glyphs.IndexOf(subject) - 1); j >= 0; --j)
				{
					var glyph = adorner.Glyphs[j];
					var glyphBounds = glyph.ClipBounds;
					var actualGlyphBounds = this.GetActualGlyphBounds(glyph);
					if (!g.ClipBounds.IsEmpty)
					{
						if (!g.ClipBounds.IntersectsWith(actualGlyphBounds))
						{
							continue;
						}
					}

					var state = g.Save();
					try
					{
						// Only a designer's own control glyph is clipped to its container; a bound
						// item clips to the designer IsBound returns instead of the parent.
						if (glyph is ControlBodyGlyph controlBodyGlyph && (controlBodyGlyph.ComponentDesigner as ReportComponentDesigner)?.ControlGlyph == glyph)
						{
							ReportComponentDesigner reportComponentDesigner = DesignerHelper.GetParentDesigner(glyph);
							ReportComponentDesigner clipDesigner = reportComponentDesigner;

							if (DesignerHelper.IsBound(glyph, out var itemDesigner))
							{
								clipDesigner = itemDesigner;
							}

							System.Drawing.Drawing2D.GraphicsPath clipPath;
							Rectangle? clipRect;
							if (clipDesigner != null && cache.ContainsKey(clipDesigner))
							{
								var result = cache[clipDesigner];
								clipPath = result as System.Drawing.Drawing2D.GraphicsPath;
								clipRect = result as Rectangle?;
							}
							else
							{
								DesignerHelper.GetParentClipPath(reportComponentDesigner, itemDesigner, glyph, g, out clipPath, out clipRect);
								if (clipDesigner != null)
								{
									cache.Add(clipDesigner, clipRect.HasValue ? (object)clipRect : clipPath);
								}
							}

							if (clipRect.HasValue)
							{
								g.SetClip(clipRect.Value, System.Drawing.Drawing2D.CombineMode.Replace);
							}
							else if (clipPath != null)
							{
								g.SetClip(clipPath, System.Drawing.Drawing2D.CombineMode.Replace);
							}
						}

						// When repainting above a subject, each glyph is clipped to its own clip
						// bounds, replacing any container clip set above.
						if (subject != null)
						{
							g.SetClip(glyphBounds, System.Drawing.Drawing2D.CombineMode.Replace);
						}
						// Protected master-page items other than the body and page header or
						// footer are rendered into a bitmap and drawn greyed. The continue skips
						// normal painting, but finally still restores the graphics state.
						if (!(glyph.Component is Body) &&
							!(glyph.Component is PageHeaderFooter) &&
							DesignerHelper.IsGlyphProtected(this.BehaviorService.MasterContentService, glyph))
						{
							//disable drawing for protected masterpage items
							using (var bmp = new Bitmap(glyphBounds.Width, glyphBounds.Height))
							{
								using (var bmpg = Graphics.FromImage(bmp))
								{
									bmpg.TranslateTransform(-glyphBounds.Left, -glyphBounds.Top);
									glyph.Paint(new PaintEventArgs(bmpg, glyphBounds));
									ControlPaint.DrawImageDisabled(g, bmp, glyphBounds.Left, glyphBounds.Top, DesignerHelper.DefaultDisabledBackgroundColor);
								}
							}
							continue;
						}

						var reportItem = glyph.Component as ReportItem;
						Report report = reportItem == null ? null : DesignerHelper.GetReportFromServiceProvider(reportItem.Site);
						// The item's layer is matched by name ignoring case; items without a layer
						// are never drawn transparent.
						Layer layer = report?.Layers.FirstOrDefault(a => string.Equals(a.Name, reportItem.LayerName, StringComparison.InvariantCultureIgnoreCase));
						if (DesignerHelper.GetDesignerVisible(glyph))
						{
							// Transparency applies only to unselected glyphs that allow it,
							// outside fixed pages, on a layer with a non-zero
							// DesignerTransparency. A transparency of 0.3 gives alpha 0.7, and any
							// value of 1 or more gives 0.
							if (glyph.CanBeTransparent && !selectedControlGlyphs.Contains(glyph) && reportItem is not FixedPage && layer is not null && layer.DesignerTransparency != 0)
							{
								float alphaValue = Math.Max(0, 1 - layer.DesignerTransparency); // [0,1]
								// Identity colour matrix except the alpha row, which scales every
								// pixel's alpha by alphaValue.
								float[][] array = new float[5][];
								array[0] = new float[5] { 1f, 0f, 0f, 0f, 0f };
								array[1] = new float[5] { 0f, 1f, 0f, 0f, 0f };
								array[2] = new float[5] { 0f, 0f, 1f, 0f, 0f };
								array[3] = new float[5] { 0f, 0f, 0f, alphaValue, 0f };
								array[4] = new float[5] { 0f, 0f, 0f, 0f, 1f };
								float[][] newColorMatrix = array;
								var matrix = new ColorMatrix(newColorMatrix);
								// Image glyphs apply the matrix themselves. Other glyphs are
								// painted into a bitmap cleared to a near-white key colour, which
								// is then made transparent, so glyph pixels of exactly that colour
								// also vanish before the alpha matrix is applied.
								if (glyph is DdrDesigner.Designers.IImageGlyph imageGlyph)
								{
									imageGlyph.Paint(new PaintEventArgs(g, glyphBounds), matrix);
								}
								else
								{
									using (Bitmap bmp = new Bitmap(actualGlyphBounds.Width, actualGlyphBounds.Height))
									{
										using (Graphics bmpg = Graphics.FromImage(bmp))
										{
											var alphaValueBackColor = Color.FromArgb(255, 254, 255, 255);
											bmpg.Clear(alphaValueBackColor);
											bmpg.TranslateTransform(-actualGlyphBounds.Left, -actualGlyphBounds.Top);
											glyph.Paint(new PaintEventArgs(bmpg, glyphBounds));
											bmp.MakeTransparent(alphaValueBackColor);

											var userCanvasImageAttributes = new ImageAttributes();
											userCanvasImageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
											g.DrawImage(
												bmp,
												actualGlyphBounds,
												0,
												0,
												bmp.Width,
												bmp.Height,
												GraphicsUnit.Pixel,
												userCanvasImageAttributes);
											continue;
										}
									}
								}
							}
							else
							{
								glyph.Paint(new PaintEventArgs(g, glyphBounds));
							}
						}
					}
					catch (Exception ex)
					{
						DumpStack(g, glyph.Bounds, ex);
						return;
					}
					finally
					{
						g.Restore(state);
					}
				}

				// Selected glyphs are painted a second time with an empty rectangle so their
				// selection marks appear above everything else; the first exception ends this
				// loop.
				foreach (Glyph glyph in selectedControlGlyphs)
				{
					try
					{
						glyph.Paint(new PaintEventArgs(g, new Rectangle()));
					}
					catch (Exception ex)
					{
						DumpStack(g, glyph.Bounds, ex);
						break;
					}
				}
			}

			/// <summary>
			/// Lines get bounds widened for their display width. Fixed-size bounds, when present,
			/// replace the clip bounds and grow by one pixel each way before borders are applied.
			/// </summary>
			private Rectangle GetActualGlyphBounds(Glyph glyph)
			{
				//We use actual bounds for displaying glyph selection marks here
				var actualBounds = glyph.ClipBounds;
				var rcd = glyph.ComponentDesigner as ReportComponentDesigner;
				if (rcd == null)
				{
					return actualBounds;
				}
				var rsubj = glyph.ComponentDesigner as LineDesigner;
				if (rsubj != null)
				{
					return MakeLineClientRect(actualBounds, rsubj.ConversionService.ToDisplayWidth(rsubj.GetLineWidth()));
				}

				if (DesignerHelper.GetFixedSizeBounds(glyph.Component, glyph.ControlBounds, rcd.ConversionService) is var dsd && !dsd.IsEmpty)
				{
					dsd.Width += 1;
					dsd.Height += 1;
					actualBounds = dsd;
				}

				return DesignerHelper.MakeClientRect(actualBounds, rcd.BorderStyles);
			}

			internal static Rectangle MakeLineClientRect(Rectangle bounds, int lineWidth)
			{
				// A width of 1 is treated as vertical to avoid dividing by zero. For bounds
				// (10,20,101,1) and line width 3: a = atan(0/100) = 0, sin 0, cos 1, so x = 10, y
				// = 20 − ceil(1.5) = 18, width 101, height 1 + 3 = 4.
				double a = bounds.Width == 1 ? Math.PI / 2 : Math.Atan((bounds.Height - 1f) / (bounds.Width - 1f));
				var x = bounds.X - Math.Ceiling(lineWidth * Math.Sin(a) / 2);
				var y = bounds.Y - Math.Ceiling(lineWidth * Math.Cos(a) / 2);
				var width = bounds.Width + Math.Ceiling(lineWidth * Math.Sin(a));
				var height = bounds.Height + Math.Ceiling(lineWidth * Math.Cos(a));
				return new Rectangle((int)x, (int)y, (int)width, (int)height);
			}

			/// <summary>
			/// Fills the glyph area with white, draws a black border and writes the exception
			/// message and stack trace inset by 2 pixels.
			/// </summary>
			private static void DumpStack(Graphics g, Rectangle r, Exception ex)
			{
				using (var font = new Font(FontFamily.GenericSansSerif.Name, 8f))
				{
					g.FillRectangle(Brushes.White, r);
					ControlPaint.DrawBorder(g, r, Color.Black, ButtonBorderStyle.Solid);
					var clip = r;
					clip.Inflate(-2, -2);
					var text = ex.Message + "\r\n" + ex.StackTrace;
					g.DrawString(text, font, Brushes.Black, clip);
				}
			}

			private static bool GlyphShouldBeClipped(Glyph glyph)
			{
				// True for a content placeholder's glyph or whenever IsBound reports no binding.
				return (glyph != null && glyph.ComponentDesigner is ContentPlaceHolderDesigner) || !DesignerHelper.IsBound(glyph, out var _);
			}

			/// <summary>
			/// Without an owner, messages go straight to the base window. Exceptions from the
			/// custom handling and from base processing are both swallowed, so a failure here never
			/// escapes the message loop.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				if (this._owner == null)
				{
					base.WndProc(ref m);
					return;
				}
				try
				{
					// The hit-test override applies only while no capture or tracking is active,
					// and only for a glyph with no size or move capability at the point. When its
					// focused editor contains the point, HTTRANSPARENT lets the message pass to
					// the window beneath.
					if (m.Msg == NativeMethods.WM_NCHITTEST
						&& !base.Capture
						&& !this.trackingInfo.TrackingSize
						&& !this.trackingInfo.TrackingMove)
					{
						// WM_NCHITTEST packs screen coordinates into the low and high words of
						// LParam.
						Point mousePosition = ScreenToWindow(new Point((int)NativeMethods.LoWord(m.LParam), (int)NativeMethods.HiWord(m.LParam)));
						Glyph glyph;
						var cursor = this.HitTestAdorners(mousePosition, null, out glyph);
						if (glyph != null && glyph.Behavior != null && cursor != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, mousePosition, cursor) == SizeMoveCapabilities.None)
						{
							if (glyph.ContainsFocusedEditor(mousePosition))
							{
								m.Result = NativeMethods.HTTRANSPARENT;
								return;
							}
						}
					}

					if (this._owner.PreProcessNCMessages(ref m))
					{
						return;
					}

					// A left-button down arriving while capture is still held ends the old capture
					// as a cancel, with null event data.
					if (m.Msg == NativeMethods.WM_LBUTTONDOWN && base.Capture)
					{
						EndCapture(null);
					}
				}
				catch (Exception)
				{
				}
				try
				{
					base.WndProc(ref m);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// The sections panel's client area in this window's coordinates, used by Paint as the
			/// clip for non-root adorners.
			/// </summary>
			internal Rectangle GetOwnerClient()
			{
				return new Rectangle(ControlLocation(this._owner.SectionsPanel), this._owner.SectionsPanel.ClientSize);
			}

			private static bool IsReportOrSection(object obj)
			{
				return obj is Report || obj is Body || obj is PageHeaderFooter || obj is PageDescriptor;
			}

			private static bool IsLayer(object obj)
			{
				return obj is ReportDesigner.LayerDesigner;
			}

			private static bool IsReportOrSectionOrLayer(object obj)
			{
				return IsReportOrSection(obj) || IsLayer(obj);
			}

			/// <summary>
			/// Combining with the current selection is allowed only when neither the clicked object
			/// nor the primary selection is the report, a section or a layer.
			/// </summary>
			private bool CanCombine(object obj)
			{
				return !IsReportOrSectionOrLayer(obj) && !IsReportOrSectionOrLayer(BehaviorService.SelectionService.PrimarySelection);
			}

			private IDesignerHost DesignerHost
			{
				get
				{
					// A null lookup result is not cached, so the service provider is asked again
					// on the next access.
					return _designerHost ?? (_designerHost = BehaviorService.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
				}
			}

			/// <summary>
			/// Search order is selected components first, then top-level adorners, then read-only
			/// adorners. A selected glyph under the point with move or size capability wins
			/// outright on its handles; elsewhere a glyph above it in the same adorner takes
			/// precedence. With no hit, both the cursor and hitGlyph are null.
			/// </summary>
			private Cursor HitTestAdorners(Point p, GlyphCollection skipGlyphs, out Glyph hitGlyph, bool hitTestSelection)
			{
				hitGlyph = null;
				if (BehaviorService.Adorners == null || BehaviorService.Adorners.Count == 0)
				{
					return null;
				}

				foreach (var obj in BehaviorService.SelectionService.GetSelectedComponents())
				{
					var c = obj as IComponent;
					if (c != null)
					{
						Glyph glyph = FindComponentGlyph(c, BehaviorService, DesignerHost);
						if (glyph != null)
						{
							Cursor cursor = this.HitTestGlyph(glyph, p, skipGlyphs, hitTestSelection);
							if (cursor != null && glyph.Behavior.GetSizeMoveCapabilities(glyph, p, cursor) != SizeMoveCapabilities.None)
							{
								hitGlyph = glyph;
								if (hitGlyph.HitTestMoveOrSizeHandle(p))
								{
									return cursor;
								}
								return this.HitTestGlyphsOnTop(glyph, p, skipGlyphs, ref hitGlyph, hitTestSelection) ?? cursor;
							}
						}
					}
				}

				foreach (var adorner in BehaviorService.Adorners.TopLevel)
				{
					var cursor = this.HitTestSingleAdorner(adorner, p, skipGlyphs, out hitGlyph, hitTestSelection);
					if (cursor != null)
					{
						return cursor;
					}
				}

				foreach (var adorner in BehaviorService.ReadOnlyAdorners)
				{
					var cursor = this.HitTestSingleAdorner(adorner, p, skipGlyphs, out hitGlyph, hitTestSelection);
					if (cursor != null)
					{
						return cursor;
					}
				}

				return null;
			}

			/// <summary>
			/// The first glyph in index order that returns a cursor wins, so index 0 is the topmost
			/// glyph.
			/// </summary>
			private Cursor HitTestSingleAdorner(Adorner adorner, Point p, GlyphCollection skipGlyphs, out Glyph hitGlyph, bool hitTestSelection)
			{
				hitGlyph = null;
				if (adorner.Glyphs != null)
				{
					if (adorner.Glyphs.Count > 0)
					{
						for (int index = 0; index < adorner.Glyphs.Count; ++index)
						{
							var glyph = adorner.Glyphs[index];
							Cursor cursor;
							if ((cursor = this.HitTestGlyph(glyph, p, skipGlyphs, hitTestSelection)) != null)
							{
								hitGlyph = glyph;
								return cursor;
							}
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Returns the first cell whose designer's control glyph contains the point, or null.
			/// </summary>
			private static GridCell GetCellFromPoint(Point p, ItemListBase cells)
			{
				foreach (GridCell cell in cells)
				{
					if (cell.Designer != null)
					{
						if (cell.Designer.ControlGlyph != null)
						{
							if (cell.Designer.ControlGlyph.Bounds.Contains(p))
							{
								return cell;
							}
						}
					}
				}
				return null;
			}

			/// <summary>
			/// For a grid nested in a grid, it returns true when the cell under the point is not
			/// selected or when Shift alone is held. For an item whose parent is a grid, it returns
			/// true only when one of the parent's selected cells holds the item's designer and the
			/// modifiers are not exactly Shift. Any other item returns true.
			/// </summary>
			private static bool TestCompositeItem(Glyph glyph, Point p)
			{
				var parent = glyph.ComponentDesigner.Parent;

				if (parent is IGridAdapter)
				{
					if (glyph.ComponentDesigner is IGridAdapter designer)
					{
						var cell = GetCellFromPoint(p, designer.Cells);
						// get back to outer table if no cell is selected or shift is pressed
						return !designer.GetSelection().IsCellSelected(cell) || Control.ModifierKeys == Keys.Shift;
					}

					//get cells of parent table
					var cells = ((IGridAdapter)parent).GetSelection().Cells;
					//проверяем есть ли выбранные объекты в ячейках
					bool containsDesigner = false;
					foreach (var cell in cells)
					{
						if (cell.Designer == glyph.ComponentDesigner)
						{
							containsDesigner = true;
							break;
						}
					}

					return containsDesigner && Control.ModifierKeys != Keys.Shift;
				}

				return true;
			}

			/// <summary>
			/// Checks only glyphs at lower indexes than glyph in its own adorner. It returns null
			/// when glyph is first, missing or has no adorner, and otherwise updates hitGlyph to
			/// the glyph found.
			/// </summary>
			private Cursor HitTestGlyphsOnTop(Glyph glyph, Point p, GlyphCollection skipGlyphs, ref Glyph hitGlyph, bool hitTestSelection)
			{
				Adorner adorner = this.BehaviorService.GetGlyphAdorner(glyph);

				int glyphIndex;
				if (adorner == null || (glyphIndex = adorner.Glyphs.IndexOf(glyph)) <= 0)
				{
					return null;
				}

				for (int i = 0; i < glyphIndex; ++i)
				{
					var currentGlyph = adorner.Glyphs[i];
					Cursor cursor;
					if ((cursor = HitTestGlyph(currentGlyph, p, skipGlyphs, hitTestSelection)) != null)
					{
						hitGlyph = currentGlyph;
						return cursor;
					}
				}

				return null;
			}

			private Cursor HitTestAdorners(Point p, GlyphCollection skipGlyphs, out Glyph hitGlyph)
			{
				return this.HitTestAdorners(p, skipGlyphs, out hitGlyph, false);
			}

			/// <summary>
			/// Skipped glyphs, and glyphs hidden under a skipped glyph from another container,
			/// never count as hits.
			/// </summary>
			private Cursor HitTestGlyph(Glyph glyph, Point p, GlyphCollection skipGlyphs, bool hitTestSelection)
			{
				if (skipGlyphs != null)
				{
					if (skipGlyphs.Contains(glyph) || IsGlyphCovered(glyph, skipGlyphs, p))
					{
						return null;
					}
				}
				return this.HitTestGlyph(glyph, p, hitTestSelection);
			}

			private Cursor HitTestGlyph(Glyph glyph, Point p, bool hitTestSelection)
			{
				if (glyph == null)
				{
					return null;
				}

				// Inactive items never hit. Mouse down passes hitTestSelection to use the
				// selection hit test; other callers use the normal one.
				var cursor = !DesignerHelper.IsActiveItem(glyph) ? null :
					(!hitTestSelection) ? glyph.GetHitTest(p) : glyph.GetHitSelectionTest(p);

				// For a designer's own control glyph that is unselected, or hit outside its move
				// or size area, a bound glyph is dropped unless the point falls inside its
				// overlapper's client rectangle.
				if (cursor != null && IsDefaultGlyph(glyph) && glyph.ComponentDesigner != null)
				{
					if (!this.BehaviorService.SelectionService.GetComponentSelected(glyph.Component) ||
						!IsInMoveSizeArea(glyph, p, cursor))
					{
						bool glyphShouldBeClipped = DesignerHelper.IsBound(glyph, out var overlapper) && !(overlapper != null && DesignerHelper.GetClientRectangle(overlapper).Contains(p));
						if (glyphShouldBeClipped)
						{
							return null;
						}
					}
				}
				return cursor;
			}

			private static bool IsInMoveSizeArea(Glyph glyph, Point point, Cursor cursor)
			{
				if (glyph == null || glyph.Behavior == null)
				{
					return false;
				}
				var moveSizeCapabilities = glyph.Behavior.GetSizeMoveCapabilities(glyph, point, cursor);
				return (moveSizeCapabilities & SizeMoveCapabilities.CanMove) != SizeMoveCapabilities.None
					|| (moveSizeCapabilities & SizeMoveCapabilities.CanSize) != SizeMoveCapabilities.None;
			}

			private static bool IsDefaultGlyph(Glyph glyph)
			{
				ReportComponentDesigner designer;
				return glyph != null &&
					(designer = glyph.ComponentDesigner as ReportComponentDesigner) != null &&
					designer.ControlGlyph == glyph;
			}

			/// <summary>
			/// Covered means both the subject and a skipped glyph lie under the point, and the
			/// skipped glyph's parent designer is not the subject's designer. While dragging,
			/// everything beneath the dragged items is hidden except their own container.
			/// </summary>
			private static bool IsGlyphCovered(Glyph subject, GlyphCollection skipGlyphs, Point p)
			{
				if (subject == null || !subject.Bounds.Contains(p) || skipGlyphs == null || skipGlyphs.Count == 0)
				{
					return false;
				}
				ReportComponentDesigner designer;
				foreach (Glyph glyph in skipGlyphs)
				{
					if (glyph.Bounds.Contains(p))
					{
						if ((designer = glyph.ComponentDesigner as ReportComponentDesigner) != null)
						{
							ReportComponentDesigner componentDesigner = designer.Parent;
							designer = componentDesigner;
							if (componentDesigner != null && subject.ComponentDesigner != designer)
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the first glyph in any adorner whose component is c. Charts may have
			/// several; a ControlBodyGlyph among them is preferred, otherwise the first found.
			/// Failing that, a child object maps to its parent item's control glyph, and host is
			/// only used in that case.
			/// </summary>
			internal static Glyph FindComponentGlyph(IComponent c, BehaviorService behaviorService, IDesignerHost host)
			{
				if (c == null)
				{
					return null;
				}

				bool isChart = c is PageReportModel.Chart || c is Core.ReportItems.Chart.Definition.Chart;
				var filteredGlyphs = new List<Glyph>();

				foreach (Adorner adorner in behaviorService.Adorners)
				{
					foreach (Glyph glyph in adorner.Glyphs)
					{
						if (glyph.Component == c)
						{
							if (!isChart)
							{
								return glyph;
							}
							else
							{
								filteredGlyphs.Add(glyph);
							}
						}
					}
				}

				if (filteredGlyphs.Count > 0)
				{
					var glyphToFind = filteredGlyphs[0];
					if (filteredGlyphs.Count > 1)
					{
						foreach (Glyph glyph in filteredGlyphs)
						{
							if (glyph is ControlBodyGlyph)
							{
								glyphToFind = glyph;
								break;
							}
						}
					}
					return glyphToFind;
				}

				var reportItemChild = c as IReportItemChild;
				if (reportItemChild != null)
				{
					var parent = host.GetDesigner((IComponent)reportItemChild.Parent) as ReportItemDesigner;
					if (parent != null)
					{
						return parent.ControlGlyph;
					}
				}
				return null;
			}

			/// <summary>
			/// Clearing _lastClickedGlyph after a move or resize keeps OnMouseUp from treating the
			/// release as a toolbox-item click. Refresh is skipped for the default struct, whose
			/// null window would make Initialize fail.
			/// </summary>
			private void EndCapture(MouseEventArgs e)
			{
				if (this.trackingInfo.TrackingMove || this.trackingInfo.TrackingSize)
				{
					this._lastClickedGlyph = null;
				}
				this.trackingInfo.StopTrackingSelectedGlyphs(e);
				if (!this.trackingInfo.Equals(default(TrackingInfo)))
				{
					this.trackingInfo.Refresh();
				}
				SetCapture(false);
			}

			/// <summary>
			/// Writes Capture only on a real change, so redundant calls raise no capture-changed
			/// events.
			/// </summary>
			private void SetCapture(bool value)
			{
				if (base.Capture != value)
				{
					base.Capture = value;
				}
			}

			/// <summary>
			/// Capture is taken only when tracking has something to drive; otherwise moves keep
			/// going through normal hit testing.
			/// </summary>
			private void StartCapture()
			{
				if (this.trackingInfo.StartTrackingSelectedGlyphs())
				{
					SetCapture(true);
				}
			}

			private IARDesignerService EudService
			{
				get
				{
					return _eudService ?? (_eudService = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService);
				}
			}

			/// <summary>
			/// Left button in Pan mode, or middle button in any other mode, starts a pan. Pan mode
			/// then only focuses the owner, but a middle-button pan outside Pan mode still
			/// continues into the glyph handling below.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs e)
			{
				if (EudService != null)
				{
					EudService.OnCallMouseDown(this, e);
				}

				if ((e.Button == MouseButtons.Left && BehaviorService.MouseMode == Design.MouseMode.Pan) ||
					(e.Button == MouseButtons.Middle && BehaviorService.MouseMode != Design.MouseMode.Pan))
				{
					_lastMousePosition = new Point(e.X, e.Y);
					this._lastMouseOffsetSignX = 0;
					this._lastMouseOffsetSignY = 0;
					Cursor = ClickCursor;
					_isActivePanMode = true;
				}

				if (BehaviorService.MouseMode == Design.MouseMode.Pan)
				{
					this._owner.Focus();
					base.OnMouseDown(e);
					return;
				}
				_lastClickedGlyph = null;
				try
				{
					// Any leftover capture is released before the new press is hit-tested.
					SetCapture(false);

					Glyph glyph;
					Point p = new Point(e.X, e.Y);
					Cursor cursor = HitTestAdorners(p, null, out glyph, true);
					if (cursor == null)
					{
						return;
					}

					if (glyph == null)
					{
						return;
					}

					// Both the glyph and the object at the point, which may be a sub-object of the
					// glyph, must be active or the press is ignored.
					object obj = glyph.GetObjectAtPoint(e.Location);
					var eligible = obj is ReportItem || DesignerHelper.IsActiveItem(glyph);
					if (!eligible || !DesignerHelper.IsActiveItem(obj as ReportItem))
					{
						return;
					}

					_lastClickedGlyph = glyph;

					var glyphProtected = DesignerHelper.IsGlyphProtected(BehaviorService.MasterContentService, glyph);
					// Objects marked TxIgnoreSelection keep the current selection. A modifier
					// click on a report or section, or on a move area (SizeAll), defers selection
					// to mouse move or up. A press on a resize cursor leaves the selection alone
					// unless the object is a grid row or column.
					if (BehaviorService.SelectionService != null && !(obj is Designers.Tablix.TxIgnoreSelection))
					{
						SelectionTypes selectionType = this.ProcessSelection(glyph, e.Button, ref obj);
						var ctrl = e.Button == MouseButtons.Left && (BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed);
						var report = IsReportOrSection(obj);
						var hitMove = cursor == Cursors.SizeAll;
						var multiSelecting = ctrl & report;
						var multiMoving = ctrl & hitMove;

						if (!(multiSelecting || multiMoving))
						{
							var resizing = cursor == Cursors.SizeNS ||
								cursor == Cursors.SizeWE ||
								cursor == Cursors.SizeNESW ||
								cursor == Cursors.SizeNWSE;
							var gridRowColumn = obj is GridRowColumn;
							if (!resizing || gridRowColumn)
							{
								BehaviorService.SelectionService.SetSelectedComponents(new[] { obj }, selectionType);
							}
						}

						// The context menu is shown on press when CommandBarMenuService is true;
						// OnMouseUp shows it on release when that flag is false.
						if (BehaviorService.CoreUIService != null && BehaviorService.CoreUIService.CommandBarMenuService)
						{
							BehaviorService.CoreUIService.ShowContextMenu(glyph.Component, glyph.UIContext, PointToScreen(new Point(e.X, e.Y)));
						}
					}

					// Protected glyphs only affect selection: no behavior calls run and no
					// tracking record is built, so they cannot be moved or resized.
					if (!glyphProtected)
					{
						glyph.Behavior.OnMouseDown(glyph, e.Button, new Point(e.X, e.Y));
						if (glyph.Behavior.DisableAllCommands)
						{
							return;
						}

						if (e.Clicks == 2)
						{
							glyph.Behavior.OnMouseDoubleClick(glyph, e.Button, new Point(e.X, e.Y));
						}

						// The constraint service does not see the press while a text item's rich
						// text editor is active.
						if (!(glyph.ComponentDesigner is TextItemDesigner designer && designer.Controls.Count != 0 && designer.Controls[0] is RichTextItemEditor &&
							glyph.ComponentDesigner is ITextEditorDesigner d && d.TextEditor.Active))
						{
							BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseDown(glyph, e.Button, new Point(e.X, e.Y));
						}

						if (BehaviorService.SelectionService != null)
						{
							if (BehaviorService.ToolboxService != null)
							{
								var toolboxItem = BehaviorService.ToolboxService.GetSelectedToolboxItem();
								// if nothing got selected, select the components of the selected toolbox item
								if (BehaviorService.SelectionService.SelectionCount == 0 && toolboxItem != null)
								{
									BehaviorService.SelectionService.SetSelectedComponents(toolboxItem.CreateComponents());
								}
							}
							// The tracking record is built only when a selection service exists;
							// its cursor is later read to tell move-area clicks apart.
							trackingInfo = new TrackingInfo(this, glyph, cursor, new Point(e.X, e.Y));
						}
					}
				}
				finally
				{
					base.OnMouseDown(e);
				}
			}

			/// <summary>
			/// Right-clicking an already selected object gives Click, which keeps a multi-selection
			/// intact for the context menu. Otherwise the result is Replace when combining is not
			/// allowed or the object is already the sole primary selection. A protected glyph
			/// redirects obj to the report and returns Click.
			/// </summary>
			private SelectionTypes ProcessSelection(Glyph glyph, MouseButtons button, ref object obj)
			{
				if (!DesignerHelper.IsGlyphProtected(BehaviorService.MasterContentService, glyph))
				{
					if ((button != MouseButtons.Right || !BehaviorService.SelectionService.GetComponentSelected(obj)) &&
						(!CanCombine(obj) ||
						 (BehaviorService.SelectionService.SelectionCount == 1 &&
						   obj == BehaviorService.SelectionService.PrimarySelection))
						)
					{
						return SelectionTypes.Replace;
					}
				}
				else
				{
					obj = _owner.PageReport != null ? _owner.PageReport.Report : null;
				}

				return SelectionTypes.Click;
			}

			protected override void OnMouseCaptureChanged(EventArgs e)
			{
				base.OnMouseCaptureChanged(e);
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				if (EudService != null)
				{
					EudService.OnCallMouseUp(this, e);
				}

				// Ending a pan skips every glyph and selection step for this release.
				if (_isActivePanMode)
				{
					Cursor = DefaultCursor;
					_isActivePanMode = false;
					base.OnMouseUp(e);
					return;
				}

				try
				{
					// A captured move or resize is committed before the release is hit-tested, so
					// the glyph found below reflects the final layout.
					if (base.Capture)
					{
						EndCapture(e);
					}

					Glyph glyph;
					Cursor cursor = this.HitTestAdorners(new Point(e.X, e.Y), null, out glyph);
					if (cursor == null)
					{
						return;
					}

					if (glyph != null)
					{
						var ctrl = e.Button == MouseButtons.Left && (BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed);
						bool moveAreaClicked = trackingInfo.Cursor == Cursors.SizeAll;
						// A modifier click on the move area was deferred at press time. It is
						// applied here only when the release lands on the pressed glyph, and never
						// selects the report or a section.
						if (ctrl && BehaviorService.SelectionService != null && glyph == _lastClickedGlyph && moveAreaClicked)
						{
							//if multiselect over move area, we have to process selection here
							object obj = _lastClickedGlyph.Component;
							SelectionTypes selectionType = this.ProcessSelection(_lastClickedGlyph, e.Button, ref obj);
							if (!IsReportOrSection(obj))
							{
								this.BehaviorService.SelectionService.SetSelectedComponents(new[] { obj }, selectionType);
							}

						}
						BehaviorService.DesignSurfaceConstraintsService.SizeMoveBehaviour.OnMouseUp(glyph, e.Button);
						glyph.Behavior.OnMouseUp(glyph, e.Button);
					}

					if (e.Button == MouseButtons.Right)
					{
						if (BehaviorService.CoreUIService != null && !BehaviorService.CoreUIService.CommandBarMenuService)
						{
							BehaviorService.CoreUIService.ShowContextMenu(glyph.Component, glyph.UIContext, PointToScreen(new Point(e.X, e.Y)));
						}
						return;
					}

					// Only a plain single click that starts and ends on the same glyph creates a
					// toolbox item at the release point with a zero size.
					if (glyph == _lastClickedGlyph && e.Clicks == 1)
					{
						BehaviorService.CreateToolboxItem(glyph, new Point(e.X, e.Y), new Size());
					}
				}
				finally
				{
					_lastClickedGlyph = null;
					base.OnMouseUp(e);
				}
			}

			/// <summary>
			/// Each pan cursor is built from a resource stream on first use and then reused.
			/// </summary>
			private Cursor DefaultCursor => _hand1Cursor ?? (_hand1Cursor = new Cursor(new System.IO.MemoryStream(CommonResources.Hand1)));
			private Cursor ClickCursor => _hand2Cursor ?? (_hand2Cursor = new Cursor(new System.IO.MemoryStream(CommonResources.Hand2)));

			protected override void OnMouseMove(MouseEventArgs e)
			{
				if (EudService != null)
				{
					EudService.OnCallMouseMove(this, e);
				}

				// While panning, every move scrolls the owner and shows the grab cursor; in Pan
				// mode without an active pan the open-hand cursor is shown.
				if (this._isActivePanMode)
				{
					UpdateScrollPosition(e.X, e.Y);
				}

				if (BehaviorService.MouseMode == Design.MouseMode.Pan || this._isActivePanMode)
				{
					Cursor = (this._isActivePanMode)
						? ClickCursor
						: DefaultCursor;
					base.OnMouseMove(e);
					return;
				}
				try
				{
					// Under capture, the tracking record gets the move and nothing else runs.
					if (base.Capture)
					{
						this.trackingInfo.OnMouseMoveSelectedGlyphs(e);
						return;
					}

					// Leaving the drag box with the left button held starts capture. A deferred
					// modifier click on the move area first adds the pressed item to the
					// selection, and Refresh makes the record include it before tracking starts.
					if (((e.Button & MouseButtons.Left) == MouseButtons.Left) &&
						this.trackingInfo.Track(new Point(e.X, e.Y)))
					{
						var ctrl = BehaviorService.IsShiftPressed || BehaviorService.IsControlPressed;
						bool moveAreaClicked = this.trackingInfo.Cursor == Cursors.SizeAll;

						if (ctrl && _lastClickedGlyph != null && BehaviorService.SelectionService != null && moveAreaClicked)
						{
							//if multiselect over move area, we have to process selection here
							object obj = _lastClickedGlyph.Component;
							SelectionTypes selectionType = this.ProcessSelection(_lastClickedGlyph, e.Button, ref obj);
							var notReportOrSection = !IsReportOrSection(obj);
							var isComponentSelected = this.BehaviorService.SelectionService.GetComponentSelected(_lastClickedGlyph.Component);
							if (notReportOrSection && !isComponentSelected)
							{
								this.BehaviorService.SelectionService.SetSelectedComponents(new[] { obj }, selectionType);
								this.trackingInfo.Refresh();
							}
						}
						StartCapture();
					}

					Glyph glyph = null;
					Cursor cursor = HitTestAdorners(new Point(e.X, e.Y), null, out glyph);
					// Enter and leave are synthesized by comparing with the last entered glyph; no
					// leave is sent when the pointer moves over empty space.
					if (glyph != null)
					{
						if (_lastEnteredGlyph == null)
						{
							_lastEnteredGlyph = glyph;
							glyph.Behavior.OnMouseEnter(glyph);
						}
						else if (_lastEnteredGlyph != glyph)
						{
							_lastEnteredGlyph.Behavior.OnMouseLeave(_lastEnteredGlyph);
							glyph.Behavior.OnMouseEnter(glyph);
							_lastEnteredGlyph = glyph;
						}
					}

					var point = new Point(e.X, e.Y);
					// Hover moves reach the glyph behavior only when no move or resize is tracked,
					// bracketed by a move capture on the constraint service.
					if (cursor != null && !trackingInfo.TrackingMove && !trackingInfo.TrackingSize && glyph != null && glyph.Behavior != null)
					{
						this.BehaviorService.DesignSurfaceConstraintsService.BeginMoveCapture(e.Button, point);
						glyph.Behavior.OnMouseMove(glyph, e.Button, point);
						this.BehaviorService.DesignSurfaceConstraintsService.EndMoveCapture(e.Button, point);
					}
					// Over a composite item that accepts the current toolbox item's type, the
					// cursor becomes the toolbox service's cursor when SetCursor returns true, or
					// a cross otherwise.
					if (cursor == Cursors.Default && glyph != null && BehaviorService.CurrentToolboxItem != null && glyph.Behavior != null)
					{
						if (glyph.Behavior.GetType() != typeof(TransparentBehavior))
						{
							if (glyph.ComponentDesigner is IReportItemCompositeDesigner compositeDesigner)
							{
								var toolboxItem = BehaviorService.CurrentToolboxItem;
								// The type is resolved from its assembly-qualified name; if
								// Type.GetType cannot find it, null is passed to CanAccept.
								Type toolboxItemType = Type.GetType(string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName));
								if ((bool)compositeDesigner.CanAccept(point, toolboxItemType))
									cursor = BehaviorService.ToolboxService.SetCursor() ? Cursor.Current : Cursors.Cross;
							}
						}
					}
					Cursor = cursor ?? Cursors.Default;
				}
				finally
				{
					base.OnMouseMove(e);
				}
			}

			/// <summary>
			/// Moves the scroll position opposite to the pointer so the content follows it. From
			/// (100,100) to (110,95) the delta is (10,−5), so a scroll of (200,300) becomes
			/// (190,305).
			/// </summary>
			private void UpdateScrollPosition(int x, int y)
			{
				var signX = x - this._lastMousePosition.X;
				var signY = y - this._lastMousePosition.Y;
				_lastMousePosition.X = x;
				_lastMousePosition.Y = y;
				var currentScrollPosition = this._owner.ScrollPosition;
				this._owner.ScrollPosition = new Point(currentScrollPosition.X - signX, currentScrollPosition.Y - signY);
			}

			/// <summary>
			/// Zooms only while Ctrl is held and no capture is active. The step count uses integer
			/// division, so a delta smaller than MouseWheelDelta changes nothing yet the wheel
			/// event still counts as handled.
			/// </summary>
			internal bool PreProcessMouseWheel(MouseEventArgs e)
			{
				if (base.Capture || (Control.ModifierKeys & Keys.Control) != Keys.Control)
				{
					return false;
				}
				this.BehaviorService._conversionService.IncrementScale(e.Delta / MouseWheelDelta);
				return true;
			}

			/// <summary>
			/// Each of these handlers runs the base event first and then forwards it to EudService
			/// when that service is available.
			/// </summary>
			protected override void OnMouseEnter(EventArgs e)
			{
				base.OnMouseEnter(e);
				if (EudService != null)
				{
					EudService.OnCallMouseEnter(this, e);
				}
			}

			protected override void OnMouseHover(EventArgs e)
			{
				base.OnMouseHover(e);
				if (EudService != null)
				{
					EudService.OnCallMouseHover(this, e);
				}
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				if (EudService != null)
				{
					EudService.OnCallMouseLeave(this, e);
				}
			}

			protected override void OnMouseDoubleClick(MouseEventArgs e)
			{
				base.OnMouseDoubleClick(e);
				if (EudService != null)
				{
					EudService.OnCallMouseDoubleClick(this, e);
				}
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				if (EudService != null)
				{
					EudService.OnCallClick(this, e);
				}
			}

			protected override void OnMouseClick(MouseEventArgs e)
			{
				base.OnMouseClick(e);
				if (EudService != null)
				{
					EudService.OnCallMouseClick(this, e);
				}
			}

			protected override void OnDoubleClick(EventArgs e)
			{
				base.OnDoubleClick(e);
				if (EudService != null)
				{
					EudService.OnCallDoubleClick(this, e);
				}
			}

			/// <summary>
			/// The key code is the low 16 bits of wParam. Each modifier whose key state is negative
			/// (held down) is OR'ed in, so Ctrl+C arrives as Keys.C | Keys.Control.
			/// </summary>
			private static KeyEventArgs CreateKeyEventArgs(int wParam)
			{
				int key = wParam & 0xFFFF;
				// Add combination key
				int modifier = 0;
				if (NativeMethods.GetKeyState(16) < 0)
				{
					modifier |= (int)Keys.Shift;
				}
				if (NativeMethods.GetKeyState(17) < 0)
				{
					modifier |= (int)Keys.Control;
				}
				if (NativeMethods.GetKeyState((int)Keys.Menu) < 0)
				{
					modifier |= (int)Keys.Alt;
				}

				return new KeyEventArgs((Keys)(key | modifier));
			}

			/// <summary>
			/// Routes a key down through the selected glyph chain and reports whether any behavior
			/// marked it handled.
			/// </summary>
			internal bool ProcessKeyDown(Message m)
			{
				KeyEventArgs e = CreateKeyEventArgs((int)m.WParam);
				KeyDownHandler(e);
				return e.Handled;
			}

			/// <summary>
			/// Only key down, key up and character messages are inspected; returning false lets all
			/// others take normal processing.
			/// </summary>
			public override bool PreProcessMessage(ref Message msg)
			{
				switch ((WindowMessage)(uint)msg.Msg)
				{
					case WindowMessage.KEYFIRST:
						return HandleKeyDownMessage(msg);
					case WindowMessage.KEYUP:
						return HandleKeyUpMessage(msg);
					case WindowMessage.CHAR:
						return HandleKeyPressMessage(msg);
					default:
						return false;
				}
			}

			/// <summary>
			/// Character input is only forwarded; it is never consumed here.
			/// </summary>
			private bool HandleKeyPressMessage(Message m)
			{
				KeyPressEventArgs e = new KeyPressEventArgs((char)(int)m.WParam);
				if (EudService != null)
				{
					EudService.OnCallKeyPress(this, e);
				}
				return false;
			}

			/// <summary>
			/// During capture, releasing Ctrl refreshes the drag effect and consumes the key.
			/// </summary>
			private bool HandleKeyUpMessage(Message m)
			{
				KeyEventArgs e = CreateKeyEventArgs((int)m.WParam);
				if (EudService != null)
				{
					EudService.OnCallKeyUp(this, e);
				}
				if (base.Capture)
				{
					if ((int)m.WParam == (int)Keys.ControlKey)
					{
						this.trackingInfo.GetFeedback();
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// During capture, Ctrl refreshes the drag effect and Escape cancels through
			/// EndCapture(null), which sends drag leave rather than drop. Without capture, Escape
			/// moves the selection to the parent item.
			/// </summary>
			private bool HandleKeyDownMessage(Message m)
			{
				KeyEventArgs e = CreateKeyEventArgs((int)m.WParam);
				if (EudService != null)
				{
					EudService.OnCallKeyDown(this, e);
				}
				if (base.Capture)
				{
					if ((int)m.WParam == (int)Keys.ControlKey)
					{
						this.trackingInfo.GetFeedback();
						return true;
					}
					if ((int)m.WParam == (int)Keys.Escape)
					{
						EndCapture(null);
						return true;
					}
				}
				else if ((int)m.WParam == (int)Keys.Escape)
				{
					return ParentSelection();
				}
				return false;
			}

			/// <summary>
			/// Does nothing without the selection tracking service or when the primary selection is
			/// a body, header, footer or page descriptor. Otherwise it replaces the selection with
			/// the nearest enclosing item and reports the key as handled.
			/// </summary>
			private bool ParentSelection()
			{
				var selectionService = DesignerHost.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
				if (selectionService == null)
				{
					return false;
				}

				object obj = selectionService.PrimarySelection;
				if (obj == null || obj is Body or PageHeaderFooter or PageDescriptor)
				{
					return false;
				}

				var component = GetParentItem(obj, DesignerHelper.GetFplDesigner(this._owner.PageReport.Report, DesignerHost));
				if (component == null || component == obj)
				{
					return false;
				}

				selectionService.SetSelectedComponents(new[] { component }, SelectionTypes.Replace);

				return true;
			}

			/// <summary>
			/// Climbs parent links until it reaches a report item, body, page header or footer,
			/// page descriptor or null. A Page reached along the way is swapped for the fixed page
			/// designer's matching descriptor, which ends the climb.
			/// </summary>
			private static IComponent GetParentItem(object obj, FixedPageDesigner fixedPageDesigner)
			{
				do
				{
					if (obj is IReportItemChild)
					{
						obj = ((IReportItemChild)obj).Parent;
					}
					else if (obj is IReportComponent)
					{
						obj = ((IReportComponent)obj).Parent;
					}
					else
					{
						obj = null;
					}
					if (fixedPageDesigner is not null && obj is Page page)
					{
						obj = fixedPageDesigner.PageDescriptors.FirstOrDefault(d => d.Page == page);
					}
				} while (obj != null && !(obj is ReportItem) && !(obj is Body) && !(obj is PageHeaderFooter) && !(obj is PageDescriptor));
				return obj as IComponent;
			}

			/// <summary>
			/// Keys are left alone while an in-place editor or an active text editor has focus.
			/// Otherwise the selected glyph's behavior gets the key, then its parent designer's
			/// control glyph, and so on up the chain until one sets Handled.
			/// </summary>
			private void KeyDownHandler(KeyEventArgs e)
			{
				if (DesignerHost == null || BehaviorService.SelectionService == null || BehaviorService.CoreUIService == null)
				{
					return;
				}

				var primarySelection = BehaviorService.SelectionService.PrimarySelection as IComponent;
				if (primarySelection != null)
				{
					var designer = DesignerHost.GetDesigner(primarySelection) as ReportComponentDesigner;
					var inPlaceEditor = BehaviorService.CoreUIService.GetInPlaceEditor(designer);
					if ((inPlaceEditor != null && inPlaceEditor.Focused) || (DesignerHost.GetDesigner(primarySelection) is ITextEditorDesigner textEditorDesigner && textEditorDesigner.TextEditor.Active && textEditorDesigner.TextEditor.Focused))
						return;
				}

				if (primarySelection != null)
				{
					Glyph glyph = FindComponentGlyph(primarySelection, BehaviorService, DesignerHost);
					while (glyph != null)
					{
						glyph.Behavior.OnKeyDown(glyph, e);
						if (e.Handled)
						{
							return;
						}
						ReportComponentDesigner designer = glyph.ComponentDesigner as ReportComponentDesigner;
						if (designer != null && (designer = designer.Parent) != null)
						{
							glyph = designer.ControlGlyph;
						}
						else
						{
							glyph = null;
						}
					}
				}
			}

			protected override void OnDragEnter(DragEventArgs e)
			{
				// A new tracker is created for each drag entering the window; its constructor may
				// already set e.Effect before the base event runs.
				this.dragDropTracker = new AdornerDragDropTracker(this, e);
				base.OnDragEnter(e);
				if (EudService != null)
				{
					EudService.OnCallDragEnter(this, e);
				}
			}

			protected override void OnDragLeave(EventArgs e)
			{
				if (this.dragDropTracker != null)
				{
					this.dragDropTracker.DragLeave();
					this.dragDropTracker = null;
				}
				// The logical selection is synchronized after a drag leaves, even when no tracker
				// existed.
				this.BehaviorService.SelectionService.SynchronizeLogicalSelection();
				base.OnDragLeave(e);
				if (EudService != null)
				{
					EudService.OnCallDragLeave(this, e);
				}
			}

			protected override void OnDragOver(DragEventArgs e)
			{
				// The base event runs only when no tracker exists or the tracker did not handle
				// the move, as when the point is unchanged or no target lies under it.
				if (this.dragDropTracker == null || !this.dragDropTracker.DragOver(e))
				{
					base.OnDragOver(e);
				}
				if (EudService != null)
				{
					EudService.OnCallDragOver(this, e);
				}
			}

			protected override void OnDragDrop(DragEventArgs e)
			{
				// With no tracker the drop is ignored, and EudService is not notified either.
				if (this.dragDropTracker == null)
				{
					return;
				}
				this.dragDropTracker.Drop(e);
				// After the drop, the selection frame is shown again and the logical selection is
				// cleared.
				var selectionService = BehaviorService.GetTrackSelectionService();
				if (selectionService != null)
				{
					selectionService.ShowFrame();
				}
				BehaviorService.SelectionService.LogicalSelection = null;
				if (EudService != null)
				{
					EudService.OnCallDragDrop(this, e);
				}
			}

			private void OnOwnerBoundsChanged(object sender, EventArgs args)
			{
				AdjustBounds();
			}

			/// <summary>
			/// Matches the owner's bounds, minus the sections panel's visible scroll bars, so the
			/// overlay never covers them. Scroll bars are only subtracted when the sections panel
			/// is a Panel.
			/// </summary>
			internal void AdjustBounds()
			{
				if (this._owner == null)
				{
					return;
				}
				Rectangle bounds = this._owner.Bounds;
				var sectionsPanelAsPanel = this._owner.SectionsPanel as Panel;
				if (sectionsPanelAsPanel != null)
				{
					if (sectionsPanelAsPanel.HorizontalScroll.Visible)
					{
						bounds.Height -= SystemInformation.HorizontalScrollBarHeight;
					}
					if (sectionsPanelAsPanel.VerticalScroll.Visible)
					{
						bounds.Width -= SystemInformation.VerticalScrollBarWidth;
					}
				}
				Bounds = bounds;
			}
			protected override void OnSizeChanged(EventArgs e)
			{
				base.OnSizeChanged(e);
				if (EudService != null)
				{
					EudService.OnCallSizeChanged(this, e);
				}
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				base.OnMouseWheel(e);
				if (EudService != null)
				{
					EudService.OnCallMouseWheel(this, e);
				}
			}

			protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
			{
				base.OnGiveFeedback(e);
				if (EudService != null)
				{
					EudService.OnCallGiveFeedback(this, e);
				}
			}
		}

		#endregion
	}
}
