/*
 * Handles mouse, drag and keyboard input for a design-time report item container. A surface drag
 * runs in three steps. Mouse down stores the start point in TrackingInfo. Mouse move clamps the
 * pointer to the glyph bounds, redraws a rubber band (and a shadow when a toolbox item is active),
 * and stores the result as LastLocation. Mouse up either creates the toolbox item or selects the
 * child items that intersect the band. Drag-over rejects drops the container cannot accept. Arrow
 * keys move or Shift-resize the selected items inside one designer transaction. The step is the
 * grid spacing or a small fixed delta, and DoSnapToLines can shorten it to the distance of the
 * nearest snap line before DoMove/DoResize compute values and SetLocation/SetSize write them as
 * shadow properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Implements the default behavior of a design-time control.
	/// </summary>
	internal class SnapControlBehavior : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior
	{
		/// <summary>
		/// Called when a glyph receives a mouse down notification.
		/// </summary>
		/// <param name="glyph">The glyph that was clicked.</param>
		/// <param name="button">The mouse button that was clicked.</param>
		/// <param name="mouseLoc">The location of the mouse pointer.</param>
		/// <returns>
		/// True if the behavior service should not route this mouse notification.
		/// </returns>
		public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
		{
			// The base handler runs first. TrackingInfo is then replaced by a record anchored at
			// the press point, which the move and up handlers use as the fixed corner of the
			// rubber band.
			base.OnMouseDown(glyph, button, mouseLoc);
			TrackingInfo = new MouseTrackingInfo(mouseLoc);
			return true;
		}

		/// <summary>
		/// Called when a glyph receives a mouse move notification.
		/// </summary>
		/// <param name="glyph">The glyph that was notified.</param>
		/// <param name="button">The button that was held during the move.</param>
		/// <param name="mouseLoc">The location of the mouse.</param>
		/// <returns>
		/// true if the behavior service should not route this mouse notification.
		/// </returns>
		public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
		{
			// Special-case handling for Move drags on the surface.
			if (IsTrackingSurfaceDrag)
			{
				// The rubber band is drawn only while the adorner window holds mouse capture;
				// otherwise the move goes to the base handler.
				var behaviorService = GetBehaviorService(glyph);
				if (behaviorService != null && behaviorService.AdornerWindowControl.Capture)
				{
					// A current toolbox item means the drag is drawing a new item, not a selection
					// rectangle.
					var isToolbox = behaviorService.CurrentToolboxItem != null;
					var reportItemProvider = GlobalServices.Instance.GetService(typeof(IBitmapResolverService)) as IBitmapResolverService;
					Type reportItemType = null;
					if (isToolbox)
					{
						// Removes the shadow drawn on the previous move so that only the newest
						// one stays visible.
						ClearShadows(glyph.Component, true);
						// Matches the toolbox item by both full type name and assembly full name;
						// DrawRubberBand uses the resulting type to choose between a line and a
						// rectangle.
						reportItemType = reportItemProvider.GetReportItem(itemInfo =>
							itemInfo.Type.FullName == behaviorService.CurrentToolboxItem.TypeName &&
							itemInfo.Type.Assembly.FullName == behaviorService.CurrentToolboxItem.AssemblyName.FullName);
					}
					// Clears the previous band before drawing the new one, so bands do not pile up
					// while the mouse moves.
					ClearDecorationLayer(glyph.Component);
					// The pointer is clamped to the glyph bounds. For example, with bounds 0..100
					// on both axes, a pointer at (120,-5) is stored as (100,0).
					TrackingInfo.LastLocation = GetNewLocation(glyph, mouseLoc);
					DrawRubberBand(glyph, reportItemType);
					if (isToolbox)
					{
						// The shadow uses the same normalized rectangle as the band, so both match
						// whichever way the user drags.
						var newRectangle = ReportHelper.Normalize(GetRubberRect());
						Glyph.DrawShadow(glyph.Component, newRectangle);
					}
					return true;
				}
			}
			return base.OnMouseMove(glyph, button, mouseLoc);
		}

		private Rectangle GetRubberRect()
		{
			// Width and height are LastLocation minus Point and become negative when dragging left
			// or up. For example, Point (50,50) and LastLocation (20,70) give size (-30,20), which
			// ReportHelper.Normalize then processes.
			return ReportHelper.Normalize(new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y)));
		}

		/// <summary>
		/// Called when a glyph receives a mouse up notification.
		/// </summary>
		/// <param name="glyph">The glyph that was notified.</param>
		/// <param name="button">The mouse button that was pressed.</param>
		/// <returns>
		/// true if the behavior service should not route this mouse notification.
		/// </returns>
		public override bool OnMouseUp(Glyph glyph, MouseButtons button)
		{
			// Only surface drags are finished here; every other case goes straight to the base
			// handler.
			if (IsTrackingSurfaceDrag)
			{
				// Equal points mean a click without movement, so no band cleanup and no selection
				// change happen.
				if (TrackingInfo.Point != TrackingInfo.LastLocation)
				{
					var behaviorService = GetBehaviorService(glyph);
					if (behaviorService != null && behaviorService.CurrentToolboxItem != null)
					{
						// Removes the last toolbox shadow before the item is created.
						ClearShadows(glyph.Component, true);
					}
					ClearDecorationLayer(glyph.Component);
					// Runs after the decorations are cleared, so creating or selecting items
					// happens on a clean surface.
					UpdateSelection(glyph);
				}
			}
			return base.OnMouseUp(glyph, button);
		}

		/// <summary>
		/// Called when a drag operation moves over the glyph.
		/// </summary>
		/// <param name="glyph">The glyph that was notified.</param>
		/// <param name="e">The current drag event.</param>
		public override void OnDragOver(Glyph glyph, DragEventArgs e)
		{
			// Acceptance can only be checked against a container designer. Any missing
			// prerequisite, or a drag that is not tracking a move, defers to the base handler.
			var container = glyph?.ComponentDesigner as IReportItemContainerDesigner;
			if (!TrackingInfo.TrackMove || glyph == null || e == null || e.Data == null || container == null)
			{
				base.OnDragOver(glyph, e);
				return;
			}

			//checking if it is dragging from the Toolbox
			var dragDrop = new DragDropInfo(this, glyph, e, false);
			// Two kinds of drag are checked: glyphs dragged from another container, and toolbox
			// data whose category is ReportItem. Any other drag reaches the base handler
			// unchecked.
			if ((dragDrop.Glyphs != null && dragDrop.Glyphs.Count > 0) // dragging from a container to a container
				|| (dragDrop.DataObjectNavigator != null && dragDrop.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)) // dragging from the Toolbox to a container
			{
				if (dragDrop.Glyphs != null) // dragging from a container to a container
				{
					// Iterate through all selected items.
					foreach (var g in dragDrop.Glyphs)
					{
						// A single component the container cannot accept rejects the whole drop.
						// The effect is set to None and the base handler is skipped.
						if (g.Component == null || container.Designers == null || !container.Designers.CanAccept(g.Component as ReportItem))
						{
							e.Effect = DragDropEffects.None;
							return;
						}
					}
				}
				else if (container.Designers == null || !container.Designers.CanAccept(dragDrop.DataObjectNavigator.ObjectType)) // dragging from the Toolbox to a container
				{
					// Rejects a toolbox item whose type the container's designers cannot accept.
					e.Effect = DragDropEffects.None;
					return;
				}
			}
			// Call the base implementation if the check was resolved true.
			base.OnDragOver(glyph, e);
		}

		/// <summary>
		/// Returns the nudge step used when grid snapping is off, chosen by the design units. For
		/// System units, inches are used only when the conversion service's default length unit is
		/// Inch; any other unit gives centimeters.
		/// </summary>
		private static Length GetNoSnapDelta(ReportComponentDesigner componentDesigner)
		{
			switch (Globals.DesignUnits)
			{
				case MeasurementUnits.Inches:
					return new Length("0.01in");
				case MeasurementUnits.Metric:
					return new Length("0.01cm");
				case MeasurementUnits.Point:
					return new Length("1pt");
				case MeasurementUnits.System:
					return componentDesigner.ConversionService.DefaultLengthUnit != Length.Unit.Inch ? new Length("0.01cm") : new Length("0.01in");
			}
			return Length.Empty;
		}

		/// <summary>
		/// Called when the glyph receives a key down notification.
		/// </summary>
		/// <param name="glyph">The glyph that was notified.</param>
		/// <param name="e">The event data.</param>
		public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
		{
			// The keyboard path needs a sited component with a ReportComponentDesigner; otherwise
			// the key goes to the base handler.
			if (glyph == null || glyph.Component == null || glyph.Component.Site == null || !(glyph.ComponentDesigner is ReportComponentDesigner componentDesigner))
			{
				base.OnKeyDown(glyph, e);
				return;
			}
			var host = glyph.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null || !(glyph.ComponentDesigner is IReportItemCompositeDesigner compositeDesigner))
			{
				base.OnKeyDown(glyph, e);
				return;
			}
			var code = e.KeyCode;
			// Only the four arrow keys with a non-empty selection are handled here.
			if (componentDesigner.SelectionService.SelectionCount == 0 ||
				(code != Keys.Left && code != Keys.Right && code != Keys.Up && code != Keys.Down))
			{
				base.OnKeyDown(glyph, e);
				return;
			}

			// Shift turns the arrow key from a move into a resize.
			var bBufferGrid = (e.Modifiers & Keys.Shift) == Keys.Shift;
			// Holding Control turns off both snap lines and grid snapping for this key press.
			var bSnapToLines = ReportHelper.GetSnapToLines(glyph.Component) && (e.Modifiers & Keys.Control) != Keys.Control;

			// The grid-sized increment applies when either snap-to-grid or snap-to-lines is on.
			var bSnapToGrid = (ReportHelper.GetSnapToGrid(glyph.Component) || ReportHelper.GetSnapToLines(glyph.Component)) && (e.Modifiers & Keys.Control) != Keys.Control;

			// For example, with snapping on and a grid spacing of 0.125in, each press moves by
			// 0.125in. With Control held in Inches units, each press moves by 0.01in.
			var increment = bSnapToGrid ? componentDesigner.ReportDesigner.GridSpacing : GetNoSnapDelta(componentDesigner);

			// Every item change happens inside one transaction, and the finally block ends it even
			// on the early return when nothing qualifies.
			componentDesigner.StartTransaction();
			try
			{
				// Only selected report items whose designers belong to this composite designer are
				// affected.
				bool predicate(ReportItem reportItem) => compositeDesigner.Contains(host.GetDesigner(reportItem) as ReportItemDesigner);
				var items = componentDesigner.SelectionService.GetSelectedComponents().OfType<ReportItem>().Where(predicate);
				// Returning here still runs the finally block, and e.Handled stays false.
				if (!items.Any())
				{
					return;
				}
				// Kept as a separate copy because DoSnapToLines clears it by ref when a snap line
				// gives a shorter step than the grid.
				var shouldApplySnapToGrid = bSnapToGrid;
				if (bSnapToLines)
				{
					var decorationLayer = glyph.Component.Site.GetService(typeof(DecorationLayer2)) as DecorationLayer2;
					// The returned increment is either the distance to the nearest snap line or
					// the unchanged grid increment.
					increment = DoSnapToLines(glyph, items, increment, code, bBufferGrid, host, decorationLayer, componentDesigner.ConversionService, ReportHelper.GetSnapToGrid(glyph.Component), ref shouldApplySnapToGrid);
				}
				// A zero increment moves nothing, but the key is still marked as handled.
				if (increment.ToTwips() > 0)
				{
					foreach (var reportItem in items)
					{
						// Locked items are skipped, while the other selected items still move.
						if (Behavior.GetDesignerLock(reportItem))
						{
							continue;
						}
						var itemDesigner = host.GetDesigner(reportItem) as ReportItemDesigner;
						// With snap lines on, a line item is both moved and resized in the same
						// key press.
						var snappingLine = bSnapToLines && itemDesigner is LineDesigner;
						// move the control.
						if (!bBufferGrid)
						{
							// The new location is clamped to the designer's MaximalLocation before
							// it is written.
							var location = DoMove(code, increment, reportItem, componentDesigner.ConversionService, shouldApplySnapToGrid);
							location = ReportHelper.RestrictAtMaxLocation(location, itemDesigner.MaximalLocation);
							SetLocation(reportItem, itemDesigner, location, glyph);
						}

						if (bBufferGrid || snappingLine)
						{
							// Shift resizes every item; with snap lines, line items are also
							// resized. The size is clamped to the designer's MaximalSize.
							var size = DoResize(code, increment, reportItem, componentDesigner.ConversionService, shouldApplySnapToGrid);
							size = ReportHelper.RestrictAtMaxSize(itemDesigner, size, itemDesigner.MaximalSize);
							SetSize(reportItem, itemDesigner, size, glyph);
						}
					}
				}
				// Marks the key as consumed so that it is not processed again elsewhere.
				e.Handled = true;
			}
			finally
			{
				componentDesigner.EndTransaction();
			}
		}

		/// <summary>
		/// Simulates a one-unit step of the selection through a ControlMover to find where snap
		/// lines would stop it. The resulting delta along the key's axis becomes a Length in the
		/// original increment's unit. That snapped delta is used when grid snapping is off, or when
		/// it is positive and smaller than the grid increment; otherwise the grid increment is
		/// kept.
		/// </summary>
		[SuppressMessage("ActiveReports.Security", "AR0159:Local variables should only be compared by non-strict operators.")]
		private static Length DoSnapToLines(Glyph glyphContainer, IEnumerable<ReportItem> items, Length originalDelta, Keys keyCode, bool resize, IDesignerHost host,
			DecorationLayer2 decorationLayer, ConversionService conversionService, bool snapToGrid, ref bool shouldApplySnapToGrid)
		{
			if (resize)
			{
				// When resizing, a first pass with a zero delta drops items whose shrinking
				// dimension is already at zero or below.
				items = ExcludeNegativeResize(items, keyCode, SizeF.Empty, 0.001f);
			}
			if (!items.Any())
			{
				return originalDelta;
			}

			// Removes snap decorations left by an earlier key press.
			if (decorationLayer != null)
			{
				decorationLayer.Clear();
			}
			// A one-unit step in the arrow direction; the mover reports the actual delta once
			// snapping is applied.
			var step = SizeF.Empty;
			switch (keyCode & Keys.KeyCode)
			{
				case Keys.Right:
					step = new SizeF(1, 0);
					break;
				case Keys.Left:
					step = new SizeF(-1, 0);
					break;
				case Keys.Down:
					step = new SizeF(0, 1);
					break;
				case Keys.Up:
					step = new SizeF(0, -1);
					break;
			}
			// A move drags the whole item. A resize drags the right edge for horizontal keys and
			// the bottom edge for vertical keys, so Left and Up shrink the item while Right and
			// Down grow it.
			var hitTestPoint = HitTestPoints.HitMove;
			if (resize)
			{
				switch (keyCode & Keys.KeyCode)
				{
					case Keys.Left:
					case Keys.Right:
						hitTestPoint = HitTestPoints.HitRight;
						break;
					case Keys.Up:
					case Keys.Down:
						hitTestPoint = HitTestPoints.HitBottom;
						break;
				}
			}

			// Tells the mover whether any item already touches the container edge in the direction
			// of the key.
			SnapLineType dragType = GetRestrictions(glyphContainer, items, keyCode, resize, 0.001f);
			IControlMover resizeSelectionServiceFromKeyboard = new ControlMover(glyphContainer);
			List<IMovingPointsProvider> boundGlyphs = ReportHelper.GetItemGlyphs(host, items).Cast<IMovingPointsProvider>().ToList();
			resizeSelectionServiceFromKeyboard.BeginMove(boundGlyphs, hitTestPoint);
			// The delta the mover would apply for this step after snapping.
			var delta = resizeSelectionServiceFromKeyboard.MoveByStep(step, MoveControlsOptions.None, dragType);
			var countItems = items.Count();
			if (resize)
			{
				var tempCount = countItems;
				// Filters the items again with the real delta. If some items drop out but others
				// remain, the move restarts with fewer glyphs so that the painted decoration
				// matches the items that will change.
				items = ExcludeNegativeResize(items, keyCode, delta, 0.001f);
				countItems = items.Count();
				if (tempCount != countItems && countItems > 0)
				{
					resizeSelectionServiceFromKeyboard.EndMove();
					resizeSelectionServiceFromKeyboard.BeginMove(ReportHelper.GetItemGlyphs(host, items).Cast<IMovingPointsProvider>().ToList(), hitTestPoint);
				}
			}
			Length resultIncrement = default;
			switch (keyCode & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					// Only the axis of the key is used, and the sign is dropped because DoMove and
					// DoResize apply the direction.
					resultIncrement = Length.FromTwips(Math.Abs(delta.Width), originalDelta.OriginalUnit);
					break;
				case Keys.Up:
				case Keys.Down:
					resultIncrement = Length.FromTwips(Math.Abs(delta.Height), originalDelta.OriginalUnit);
					break;
			}
			// For example, with a 0.125in grid and a snapped delta of 0.05in, the step becomes
			// 0.05in. A zero delta, or one of at least 0.125in, falls back to 0.125in while grid
			// snapping is on. With grid snapping off, the snapped delta is used even when it is
			// zero.
			resultIncrement = resultIncrement.ToTwips() > 0 && resultIncrement < originalDelta || !snapToGrid ? resultIncrement : originalDelta;
			// Keeping the grid increment tells OnKeyDown that DoMove and DoResize should round to
			// grid points instead of adding the step.
			shouldApplySnapToGrid = resultIncrement == originalDelta;
			if (shouldApplySnapToGrid)
			{
				return resultIncrement;
			}
			// Snap lines are painted only when something moved, and the layer clears them after
			// SnapLinesDelay.
			if (countItems > 0 && decorationLayer != null && !delta.IsEmpty)
			{
				resizeSelectionServiceFromKeyboard.PaintDecoration(delta, MoveControlsOptions.None);
				decorationLayer.ClearWithTimeout(SnapLinesDelay);
			}
			resizeSelectionServiceFromKeyboard.EndMove();
			return resultIncrement;
		}

		/// <summary>We don't allow inline resizing to become negative. We have to check
		/// deltaFloat value before resize accelerated by snap to grid
		/// (for snap to grid case this check will be done in <see cref="DoResize"/>).
		/// </summary>
		private static IEnumerable<ReportItem> ExcludeNegativeResize(IEnumerable<ReportItem> items, Keys keyCode, SizeF deltaFloat, float epsilon)
		{
			// Only Left and Up shrink an item during a resize, so Right and Down keep every item.
			// Items with an undefined dimension are always kept. For example, a width of 100 twips
			// with a delta of -100 gives 0, which is not above epsilon, so that item is dropped.
			switch (keyCode & Keys.KeyCode)
			{
				case Keys.Left:
					items = items.Where(item => item.Width.IsUndefined || item.Width.ToTwips() + deltaFloat.Width > epsilon);
					break;
				case Keys.Up:
					items = items.Where(item => item.Height.IsUndefined || item.Height.ToTwips() + deltaFloat.Height > epsilon);
					break;
			}
			return items;
		}

		/// <summary>
		/// Returns an edge restriction only when at least one item is already glued to that edge.
		/// Left and Up are checked only for moves; Right and Down are checked for both moves and
		/// resizes, comparing the item's far edge with the container's size in twips. An undefined
		/// width or height counts as glued.
		/// </summary>
		private static SnapLineType GetRestrictions(Glyph glyphContainer, IEnumerable<ReportItem> items, Keys keyCode, bool resize, float epsilon)
		{
			Func<ReportItem, bool> gluedPredicate = null;
			var restrictionType = SnapLineType.None;
			switch (keyCode & Keys.KeyCode)
			{
				case Keys.Left:
					if (!resize)
					{
						gluedPredicate = item => item.Left.ToTwips() < epsilon;
						restrictionType = SnapLineType.BoundLeft;
					}
					break;
				case Keys.Up:
					if (!resize)
					{
						gluedPredicate = item => item.Top.ToTwips() < epsilon;
						restrictionType = SnapLineType.BoundTop;
					}
					break;
				case Keys.Right:
					var containerWidth = glyphContainer.GetComponentBoundsAsTwips().Width;
					gluedPredicate = item => item.Width.IsUndefined || Math.Abs(containerWidth - (item.Left.ToTwips() + item.Width.ToTwips())) < epsilon;
					restrictionType = SnapLineType.BoundRight;
					break;
				case Keys.Down:
					var containerHeight = glyphContainer.GetComponentBoundsAsTwips().Height;
					gluedPredicate = item => item.Height.IsUndefined || Math.Abs(containerHeight - (item.Top.ToTwips() + item.Height.ToTwips())) < epsilon;
					restrictionType = SnapLineType.BoundBottom;
					break;
			}
			if (gluedPredicate == null || !items.Any(gluedPredicate))
			{
				return SnapLineType.None;
			}
			return restrictionType;
		}

		/// <summary>
		/// Moves one grid step from the point, landing on a grid line. For example, with a 360-twip
		/// grid and Left at 500 twips, the ratio is 1.39, so Right gives 720 and Left gives 360.
		/// From exactly 720, Right gives 1080 and Left gives 360. The 0.001 offset treats ratios
		/// just below a whole number as exact multiples.
		/// </summary>
		private static DesignPoint ToNearestGridPoint(DesignPoint point, Keys keyCode, Length gridSpacing)
		{
			Length top = point.Top;
			Length left = point.Left;
			var pointLeftInGridSize = (int)(point.Left.ToTwips() / gridSpacing.ToTwips() + 0.001f);
			var pointTopInGridSize = (int)(point.Top.ToTwips() / gridSpacing.ToTwips() + 0.001f);
			var isLeftMultipleOfSpacing = (point.Left.ToTwips() / gridSpacing.ToTwips() - pointLeftInGridSize) < 0.001f;
			var isTopMultipleOfSpacing = (point.Top.ToTwips() / gridSpacing.ToTwips() - pointTopInGridSize) < 0.001f;
			// The key code is not masked, and any key other than Left, Right or Up is treated as
			// Down.
			switch (keyCode)
			{
				case Keys.Left:
					left = isLeftMultipleOfSpacing ? Length.Subtract(point.Left, gridSpacing) : Length.Multiply(gridSpacing, pointLeftInGridSize);
					break;
				case Keys.Right:
					// For Right, the spacing is converted to the point's unit before adding; for
					// Left, Length.Subtract is used instead.
					gridSpacing = UnitConverter.ConvertToUnit(gridSpacing, point.Left.OriginalUnit);
					left = isLeftMultipleOfSpacing ? point.Left + gridSpacing : Length.Multiply(gridSpacing, pointLeftInGridSize + 1);
					break;
				case Keys.Up:
					top = isTopMultipleOfSpacing ? Length.Subtract(point.Top, gridSpacing) : Length.Multiply(gridSpacing, pointTopInGridSize);
					break;
				default:// Keys.Down:
					gridSpacing = UnitConverter.ConvertToUnit(gridSpacing, point.Top.OriginalUnit);
					top = isTopMultipleOfSpacing ? point.Top + gridSpacing : Length.Multiply(gridSpacing, pointTopInGridSize + 1);
					break;
			}
			return new DesignPoint(left, top);
		}

		/// <summary>
		/// Without grid snapping, the location moves by the increment along the key's axis. Right
		/// and Down convert the increment to the coordinate's unit before adding it.
		/// </summary>
		private static DesignPoint DoMove(Keys keyCode, Length increment, ReportItem reportItem, ConversionService conversionService, bool shouldApplySnapToGrid)
		{
			if (shouldApplySnapToGrid)
			{
				return ToNearestGridPoint(new DesignPoint(reportItem.Left, reportItem.Top), keyCode, increment);
			}
			switch (keyCode)
			{
				case Keys.Left:
					return new DesignPoint(Length.Subtract(reportItem.Left, increment), reportItem.Top);
				case Keys.Right:
					increment = UnitConverter.ConvertToUnit(increment, reportItem.Left.OriginalUnit);
					return new DesignPoint(reportItem.Left + increment, reportItem.Top);
				case Keys.Up:
					return new DesignPoint(reportItem.Left, Length.Subtract(reportItem.Top, increment));
				default:// Keys.Down:
					increment = UnitConverter.ConvertToUnit(increment, reportItem.Top.OriginalUnit);
					return new DesignPoint(reportItem.Left, reportItem.Top + increment);
			}
		}

		private static void SetLocation(ReportItem reportItem, ReportItemDesigner designer, DesignPoint location, Glyph glyph)
		{
			// The designer validates the location first. Items that do not accommodate children
			// are then clamped so that their right and bottom edges stay inside the container
			// glyph. For example, a 1in-wide item in a 5in-wide container placed at 4.5in ends at
			// 4in.
			location = designer.ValidateComponentLocation(location);

			if (!ReportHelper.ShouldAccommodateChildren(designer))
			{
				var designSize = designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(glyph.Bounds.Size, location.Left.OriginalUnit);
				location = new DesignPoint(
					Length.FromTwips(Math.Min(designSize.Width.ToTwips() - reportItem.Width.ToTwips(), location.Left.ToTwips()), location.Left.OriginalUnit),
					Length.FromTwips(Math.Min(designSize.Height.ToTwips() - reportItem.Height.ToTwips(), location.Top.ToTwips()), location.Top.OriginalUnit));
			}
			// Written as a shadow property so that the change is recorded inside the open
			// transaction.
			designer.SetShadowProperty("ComponentLocation", location);
		}

		private static DesignSize DoResize(Keys keyCode, Length increment, ReportItem reportItem, ConversionService conversionService, bool shouldApplySnapToGrid)
		{
			if (shouldApplySnapToGrid)
			{
				// With grid snapping, the bottom-right corner is moved to the grid, and the size
				// is that corner minus the item's origin.
				var p = ToNearestGridPoint(new DesignPoint(reportItem.Left + reportItem.Width, reportItem.Top + reportItem.Height), keyCode, increment);
				return new DesignSize(p.Left - reportItem.Left, p.Top - reportItem.Top);
			}
			switch (keyCode)
			{
				case Keys.Left:
					return new DesignSize(Length.Subtract(reportItem.Width, increment), reportItem.Height);
				case Keys.Right:
					increment = UnitConverter.ConvertToUnit(increment, reportItem.Width.OriginalUnit);
					return new DesignSize(reportItem.Width + increment, reportItem.Height);
				case Keys.Up:
					return new DesignSize(reportItem.Width, Length.Subtract(reportItem.Height, increment));
				default:
					increment = UnitConverter.ConvertToUnit(increment, reportItem.Height.OriginalUnit);
					return new DesignSize(reportItem.Width, reportItem.Height + increment);
			}
		}

		private static void SetSize(ReportItem reportItem, ReportItemDesigner designer, DesignSize size, Glyph glyph)
		{
			// For lines, the size is applied as an end point relative to the line's Left and Top.
			// A negative coordinate is replaced by Length.Empty.
			if (designer is LineDesigner)
			{
				var endLeft = designer.ReportItem.Left + size.Width;
				var endTop = designer.ReportItem.Top + size.Height;
				if (endLeft.ToTwips() < 0)
				{
					endLeft = Length.Empty;
				}
				if (endTop.ToTwips() < 0)
				{
					endTop = Length.Empty;
				}
				var designEndPoint = new DesignEndPoint(endLeft, endTop);
				designer.SetShadowProperty("EndPoint", designEndPoint);
			}
			else
			{
				// Other items have negative sizes raised to zero, then are clamped so that they do
				// not extend past the container glyph's design area.
				size = new DesignSize(
					Length.FromTwips(Math.Max(0, size.Width.ToTwips()), size.Width.OriginalUnit),
					Length.FromTwips(Math.Max(0, size.Height.ToTwips()), size.Height.OriginalUnit));

				if (!ReportHelper.ShouldAccommodateChildren(designer))
				{
					var designSize = designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(glyph.Bounds.Size, size.Width.OriginalUnit);
					size = new DesignSize(
						Length.FromTwips(Math.Min(designSize.Width.ToTwips() - reportItem.Left.ToTwips(), size.Width.ToTwips()), size.Width.OriginalUnit),
						Length.FromTwips(Math.Min(designSize.Height.ToTwips() - reportItem.Top.ToTwips(), size.Height.ToTwips()), size.Height.OriginalUnit));
				}
				designer.SetShadowProperty("ComponentSize", size);
			}
		}

		/// <summary>
		/// Retrieves the BehaviorService from the given component.
		/// </summary>
		/// <param name="glyph">The glyph to find the service for.</param>
		protected BehaviorService GetBehaviorService(Glyph glyph)
		{
			// Returns null when the glyph, its component or its site is missing.
			if (glyph == null || glyph.Component == null || glyph.Component.Site == null)
			{
				return null;
			}
			return glyph.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
		}

		/// <summary>
		/// Determines whether tracking is currently in progress for a surface drag movement operation.
		/// </summary>
		protected virtual bool IsTrackingSurfaceDrag => TrackingInfo.TrackMove && !TrackingInfo.TrackSize && !DragDrop.Dragging;

		/// <summary>
		/// Passed to ClearWithTimeout so that keyboard snap lines disappear on their own.
		/// </summary>
		private const int SnapLinesDelay = 1000;

		/// <summary>
		/// Clamps the point into the glyph's bounds on both axes; with no glyph, the point is
		/// returned unchanged.
		/// </summary>
		private static Point GetNewLocation(Glyph glyph, Point point)
		{
			if (glyph == null)
			{
				return point;
			}

			// we need to limit location to the page
			var x = Math.Max(glyph.Bounds.Left, point.X);
			var y = Math.Max(glyph.Bounds.Top, point.Y);

			x = Math.Min(glyph.Bounds.Right, x);
			y = Math.Min(glyph.Bounds.Bottom, y);
			return new Point(x, y);
		}


		/// <summary>
		/// A Line toolbox item is previewed as a line from the start point to the current point.
		/// Everything else, including a plain selection, is previewed as a normalized rectangle.
		/// </summary>
		private void DrawRubberBand(Glyph glyph, Type reportItemType)
		{
			var decorationLayer = GetDecorationLayer(glyph);
			if (decorationLayer == null)
			{
				return;
			}
			if (reportItemType != null && reportItemType.Equals(typeof(GrapeCity.ActiveReports.PageReportModel.Line)))
			{
				decorationLayer.Add(new RubberBandLine(TrackingInfo.Point, TrackingInfo.LastLocation));
			}
			else
			{
				var newRectangle = GetRubberRect();
				decorationLayer.Add(new RubberBandDecoration(newRectangle, true));
			}
		}

		/// <summary>
		/// Forwards to DrawRubberBand without any other work.
		/// </summary>
		internal void DrawRubberBand_FOR_TEST_ONLY(Glyph glyph, Type reportItemType)
		{
			DrawRubberBand(glyph, reportItemType);
		}

		/// <summary>
		/// First gives the behavior service a chance to create the active toolbox item over the
		/// band; when that succeeds, no selection happens. Otherwise, child items whose glyph
		/// bounds intersect the band and count as active become selected.
		/// </summary>
		private void UpdateSelection(Glyph glyph)
		{
			var behaviorService = GetBehaviorService(glyph);
			if (behaviorService != null)
			{
				if (behaviorService.CreateToolboxItem(glyph, TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y)))
				{
					return;
				}
			}
			var composite = glyph?.ComponentDesigner as IReportItemCompositeDesigner;
			if (composite == null)
			{
				return;
			}
			var selectionRect = new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y));
			// Rectangle.IsEmpty is true only when location and size are all zero.
			if (selectionRect.IsEmpty)
			{
				return;
			}
			selectionRect = ReportHelper.Normalize(selectionRect);

			var items = new List<IComponent>();

			// Children come from the container's designers, or from a control's child controls.
			ICollection collection = null;
			if (composite is IReportItemContainerDesigner container)
			{
				collection = container.Designers;
			}
			else if (composite is Control control)
			{
				collection = control.Controls;
			}
			if (collection == null)
			{
				return;
			}

			foreach (var item in collection)
			{
				// Only children that are report item designers with a glyph can be selected.
				if (item is ReportItemDesigner rid && rid.ControlGlyph != null) 
				{	
					if (rid.ControlGlyph.Bounds.IntersectsWith(selectionRect) && ReportHelper.IsActiveItem(rid.ControlGlyph))
					{
						items.Add(rid.Component);
					}
				}
			}

			var reportComponentDesigner = composite as ReportComponentDesigner;
			if (reportComponentDesigner == null)
			{
				return;
			}

			// When no item intersects, the current selection is left unchanged. Control or Shift
			// selects with the Primary type instead of Replace.
			if (items.Count > 0 && reportComponentDesigner.SelectionService != null)
			{
				reportComponentDesigner.SelectionService.SetSelectedComponents(items, (BehaviorService.IsControlPressed || BehaviorService.IsShiftPressed) ? SelectionTypes.Primary : SelectionTypes.Replace);
			}
		}
	}
}
