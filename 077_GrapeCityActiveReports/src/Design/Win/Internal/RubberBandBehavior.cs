/*
 * Handles mouse, drag and keyboard input on a report container surface in the designer. A mouse
 * press stores the start point in TrackingInfo. While the adorner window holds capture, each move
 * redraws a rubber band on the decoration layer; if a toolbox item is chosen, it also draws a
 * shadow or a line preview. On release, the toolbox gets a chance to create its item over the
 * dragged area; otherwise the child items whose glyphs intersect the area are selected. Arrow keys
 * move selected items, or resize them with Shift, inside one designer transaction, writing results
 * through designer shadow properties.
 */
using UnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.LengthExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using SnapLines = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class RubberBandBehavior : Design.DdrDesigner.Behavior.DefaultControlBehavior
	{
		/// <summary>
		/// Timeout passed to DecorationManager.ClearWithTimeout so that snap lines painted after an
		/// arrow-key step are removed again.
		/// </summary>
		private const int SnapLinesDelay = 1000;

		public override bool OnMouseDown(Glyph g, MouseButtons button, Point location)
		{
			base.OnMouseDown(g, button, location);

			// The new tracking info fixes TrackingInfo.Point for the whole gesture; later moves
			// only update LastLocation, and returning true marks the press as handled.
			TrackingInfo = new MouseTrackingInfo(location);
			return true;
		}

		public override bool OnMouseMove(Glyph g, MouseButtons button, Point location)
		{
			// Runs only for a move-style drag with no resize and no drag-drop in progress; other
			// cases go to the base behavior.
			if (IsTrackingSurfaceDrag)
			{
				var behaviorService = GetBehaviorService(g);
				// Capture is held by the adorner window only while the press that began here is
				// still active, so stray moves do not draw a band.
				if (behaviorService != null && behaviorService.AdornerWindowControl.Capture)
				{
					bool isToolboxItemSelected = behaviorService.CurrentToolboxItem != null;

					var toolboxItemProvider = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
					System.Type reportType = null;
					if (isToolboxItemSelected)
					{
						// Old shadows are removed before the new one is drawn, so only one shadow
						// follows the pointer.
						ClearShadows(g.Component, true);
						// Matches the toolbox item to a registered report item by type full name
						// and assembly full name; when the result is Line, DrawRubberBand draws a
						// line instead of a rectangle.
						reportType = toolboxItemProvider.GetReportItem(d => d.Type.FullName == behaviorService.CurrentToolboxItem.TypeName && d.Type.Assembly.FullName == behaviorService.CurrentToolboxItem.AssemblyName.FullName);
					}

					// Clearing first keeps one band on screen, and the stored end point is clamped
					// to the glyph bounds by GetNewLocation.
					ClearDecorationLayer(g.Component);
					TrackingInfo.LastLocation = GetNewLocation(g, location);
					DrawRubberBand(g, reportType);

					if (isToolboxItemSelected)
					{
						// The shadow marks the area that the new toolbox item will take once the
						// mouse is released.
						Rectangle boundsRect = DesignerUtilities.Normalize(GetRubberRect());
						Glyph.DrawShadow(g.Component, boundsRect);
					}
					return true;
				}
			}
			return base.OnMouseMove(g, button, location);
		}

		public override bool OnMouseUp(Glyph g, MouseButtons button)
		{
			if (IsTrackingSurfaceDrag)
			{
				// The band is cleared and the selection or new item applied only when the tracked
				// end differs from the start point.
				if (TrackingInfo.Point != TrackingInfo.LastLocation)
				{
					BehaviorService behaviorService = GetBehaviorService(g);
					if (behaviorService != null && behaviorService.CurrentToolboxItem != null)
					{
						ClearShadows(g.Component, true);
					}
					ClearDecorationLayer(g.Component);
					UpdateSelection(g);
				}
			}
			return base.OnMouseUp(g, button);
		}

		public override void OnDragOver(Glyph g, DragEventArgs e)
		{
			IReportItemContainerDesigner designer;
			// Drops are filtered only while a move is tracked over a container designer; every
			// other case keeps the base behavior.
			if (!TrackingInfo.TrackMove || g == null || e == null || e.Data == null || (designer = g.ComponentDesigner as IReportItemContainerDesigner) == null)
			{
				base.OnDragOver(g, e);
				return;
			}

			DragDropInfo info = new DragDropInfo(this, g, e, false);
			// Checks apply when the drag carries glyphs, or a data navigator whose category is
			// ReportItem; other payloads fall through to the base.
			if (info.Glyphs != null && info.Glyphs.Count > 0 || info.DataObjectNavigator != null &&
				info.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
			{
				if (info.Glyphs != null)
				{
					foreach (Glyph glyph in info.Glyphs)
					{
						// A single glyph that the container's designers cannot accept rejects the
						// whole drop.
						if (glyph.Component == null || designer.Designers == null || !designer.Designers.CanAccept(glyph.Component as ReportItem))
						{
							e.Effect = DragDropEffects.None;
							return;
						}
					}
				}
				else
				{
					// A report item dragged from the data navigator is checked by its object type
					// instead of by a component.
					if (designer.Designers == null || !designer.Designers.CanAccept(info.DataObjectNavigator.ObjectType))
					{
						e.Effect = DragDropEffects.None;
						return;
					}
				}
			}
			base.OnDragOver(g, e);
		}

		/// <summary>
		/// Gives the arrow-key step used without grid snapping: 0.01 in, 0.01 cm or 1 pt for the
		/// matching design unit. System units follow the conversion service's default unit, and any
		/// other unit gives Length.Empty.
		/// </summary>
		private static Length GetNoSnapDelta(Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			switch (DesignSettings.DesignUnits)
			{
				case MeasurementUnits.Inches:
					return new Length("0.01in");
				case MeasurementUnits.Metric:
					return new Length("0.01cm");
				case MeasurementUnits.Point:
					return new Length("1pt");
				case MeasurementUnits.System:
					return designer.ConversionService.DefaultLengthUnit == Length.Unit.Inches ? new Length("0.01in") : new Length("0.01cm");
				default:
					return Length.Empty;
			}
		}

		public override void OnKeyDown(Glyph g, KeyEventArgs e)
		{
			// The handling below requires a sited component, a ReportComponentDesigner, a designer
			// host and a composite designer; if any is missing, the key goes to the base behavior.
			if (g != null && g.Component != null && g.Component.Site != null)
			{
				var reportItemDesigner = g.ComponentDesigner as ReportComponentDesigner;
				if (reportItemDesigner != null)
				{
					var designerHost = g.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (designerHost != null)
					{
						if (g.ComponentDesigner is IReportItemCompositeDesigner compositeDesigner)
						{
							Keys keyCode = e.KeyCode;
							// Only arrow keys with a non-empty selection are handled here.
							if (reportItemDesigner.SelectionService.SelectionCount != 0 &&
								(keyCode == Keys.Left || keyCode == Keys.Right || keyCode == Keys.Up || keyCode == Keys.Down))
							{
								bool isShiftDown = (e.Modifiers & Keys.Shift) == Keys.Shift;
								// Holding Ctrl turns off both kinds of snapping, so the step falls
								// back to GetNoSnapDelta.
								bool snapToLines = DesignerUtilities.GetSnapToLines(g.Component) && (e.Modifiers & Keys.Control) != Keys.Control;
								// Snap to lines also turns on grid stepping. With lines on and
								// grid off, the step starts at GridSpacing, and DoSnapToLines can
								// only shorten it.
								bool snapToGrid = (DesignerUtilities.GetSnapToGrid(g.Component) || DesignerUtilities.GetSnapToLines(g.Component)) && (e.Modifiers & Keys.Control) != Keys.Control;
								var delta = snapToGrid ? reportItemDesigner.ReportDesigner.GridSpacing : GetNoSnapDelta(reportItemDesigner);

								// One transaction wraps every item change made by this key press,
								// and the finally block always ends it, even if a change throws.
								reportItemDesigner.StartTransaction();
								try
								{
									// Keeps only the selected report items whose designers belong
									// to this composite designer. The query is lazy and runs again
									// on each enumeration.
									var selectedReportItems = reportItemDesigner.SelectionService.GetSelectedComponents().OfType<ReportItem>()
										.Where(ri => compositeDesigner.Contains(designerHost.GetDesigner(ri) as ReportItemDesigner));

									if (selectedReportItems.Any())
									{
										// DoSnapToLines clears this flag when the snap-line
										// distance is used instead of the grid step, so DoMove and
										// DoResize then apply a plain offset rather than rounding
										// to the grid.
										bool stepIsSnappedToGrid = snapToGrid;

										if (snapToLines)
										{
											DecorationManager decorationManager = g.Component.Site.GetService(typeof(DecorationManager)) as DecorationManager;
											delta = DoSnapToLines(g, selectedReportItems, delta, keyCode, isShiftDown, designerHost, decorationManager, reportItemDesigner.ConversionService, DesignerUtilities.GetSnapToGrid(g.Component), ref stepIsSnappedToGrid);
										}

										// Arrow keys should not resize objects to make them negative
										if (delta.ToTwips() > 0f)
										{
											foreach (var reportItem in selectedReportItems)
											{
												// Items locked in the designer are skipped but still
												// count as handled.
												if (!Behavior.GetDesignerLock(reportItem))
												{
													var reportItemContainerDesigner = designerHost.GetDesigner(reportItem) as ReportItemDesigner;

													// When snapping to lines, a line item is resized as
													// well as moved, so both its end point and its
													// location follow the snapped step.
													bool resizeToLines = snapToLines && reportItemContainerDesigner is LineDesigner;

													if (!isShiftDown)
													{
														// If we don't press Shift, we need to move controls
														DesignPoint realDelta = DoMove(keyCode, delta, reportItem, reportItemDesigner.ConversionService, stepIsSnappedToGrid);
														// Apply the restriction at the maximum location.
														realDelta = DesignerUtilities.RestrictAtMaxLocation(realDelta, reportItemContainerDesigner.MaximalLocation);
														SetLocation(reportItem, reportItemContainerDesigner, realDelta, g);
													}
													if (isShiftDown || resizeToLines)
													{
														// If we press Shift, we need to resize controls. Lines are also resized when snapping to lines
														DesignSize realDelta = DoResize(keyCode, delta, reportItem, reportItemDesigner.ConversionService, stepIsSnappedToGrid);
														// The cast needs the item designer to be a
														// ReportComponentDesigner; the restricted size is
														// then clamped again by SetSize.
														realDelta = DesignerUtilities.RestrictAtMaxSize((ReportComponentDesigner)reportItemContainerDesigner, realDelta, reportItemContainerDesigner.MaximalSize);
														SetSize(reportItem, reportItemContainerDesigner, realDelta, g);
													}
												}
											}
										}
										// The key is marked handled and the base is skipped even
										// if the step was not positive or every item was locked.
										e.Handled = true;
									}
								}
								finally
								{
									reportItemDesigner.EndTransaction();
								}
								return;
							}
						}
					}
				}
			}
			base.OnKeyDown(g, e);
		}

		/// <summary>
		/// Moves the selection one unit step through a SnapController and returns the step length
		/// to use. The result is the snap distance when it is shorter than the grid step, or the
		/// grid step otherwise. The ref flag reports which of the two was chosen.
		/// </summary>
		private static Length DoSnapToLines(Glyph glyphContainer, IEnumerable<ReportItem> reportItems, Length delta, Keys keys,
		bool shiftPressed, IDesignerHost designerHost, DecorationManager decorationManager,
		ConversionService conversionService, bool snapToGrid, ref bool snappedToGrid)
		{
			if (shiftPressed)
			{
				// With Shift, items whose width or height is already at most 0.001 twips are left
				// out for Left and Up, since shrinking them further is not possible.
				reportItems = ExcludeNegativeResize(reportItems, keys, SizeF.Empty, 0.001f);
			}
			// No reason to make snap lines if no controls
			if (!reportItems.Any())
				return delta;

			if (decorationManager != null)
			{
				decorationManager.Clear();
			}

			SizeF deltaF = SizeF.Empty;
			// A unit direction vector for the key; SnapController.MoveByStep turns it into the
			// travelled distance.
			switch (keys & Keys.KeyCode)
			{
				case Keys.Right:
					deltaF = new SizeF(1, 0);
					break;
				case Keys.Left:
					deltaF = new SizeF(-1, 0);
					break;
				case Keys.Down:
					deltaF = new SizeF(0, 1);
					break;
				case Keys.Up:
					deltaF = new SizeF(0, -1);
					break;
			}
			// Shift resizes through the right or bottom handle, so Left shrinks the width and Up
			// shrinks the height.
			var hitTestPoint = HitTestPoints.HitMove;
			if (shiftPressed)
			{
				switch (keys & Keys.KeyCode)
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
			var restrictions = GetRestrictions(glyphContainer, reportItems, keys, shiftPressed, 0.001f);
			var manipulator = new SnapController(glyphContainer);

			manipulator.BeginMove(DesignerUtilities.GetItemGlyphs(designerHost, reportItems).Cast<ControlView>().ToList(), hitTestPoint);
			// movementTotal is the distance found by the snap search, in twips, which is the unit
			// the code below adds it to.
			var movementTotal = manipulator.MoveByStep(deltaF, MoveControlsOptions.None, restrictions);

			int t = reportItems.Count();
			if (shiftPressed)
			{
				int r = t;
				// snapped to lines, we need to check for negative resize again
				reportItems = ExcludeNegativeResize(reportItems, keys, movementTotal, 0.001f);
				t = reportItems.Count();
				if (r != t && t > 0)
				{
					// Restart the move for the remaining controls
					manipulator.EndMove();
					manipulator.BeginMove(DesignerUtilities.GetItemGlyphs(designerHost, reportItems).Cast<ControlView>().ToList(), hitTestPoint);
				}
			}

			Length snappedDelta;
			switch (keys & Keys.KeyCode)
			{
				case Keys.Right:
				case Keys.Left:
					// Only the size of the snapped distance is kept; DoMove and DoResize apply the
					// direction from the key again.
					snappedDelta = Length.FromTwips(Math.Abs(movementTotal.Width), delta.OriginalUnit);
					break;
				case Keys.Up:
				case Keys.Down:
					snappedDelta = Length.FromTwips(Math.Abs(movementTotal.Height), delta.OriginalUnit);
					break;
				default:
					snappedDelta = new Length();
					break;
			}

			// Example with a grid step of 0.125 in: a snap distance of 0.05 in is kept and
			// snappedToGrid becomes false. A distance of 0, or one of at least 0.125 in, gives the
			// grid step back and sets the flag. Without grid snapping, the snap distance is kept
			// as it is.
			snappedDelta = snappedDelta.ToTwips() > 0 && snappedDelta < delta || !snapToGrid ? snappedDelta : delta;
			snappedToGrid = snappedDelta == delta;
			// When the grid step wins, no snap lines are painted.
			if (snappedToGrid)
			{
				return snappedDelta;
			}

			// Snap lines are painted only when items remain and the search actually moved; they
			// clear after SnapLinesDelay.
			if (t > 0 && decorationManager != null && !movementTotal.IsEmpty)
			{
				// Paint the snap lines
				manipulator.PaintDecoration(movementTotal, MoveControlsOptions.None);
				// Clear the snap lines after a delay
				decorationManager.ClearWithTimeout(SnapLinesDelay);
			}
			manipulator.EndMove();

			return snappedDelta;
		}

		/// <summary>
		/// Lazily filters items for Left and Up, where a resize shrinks the item. An item is kept
		/// if its size is undefined or its size plus the offset stays above epsilon. Right and Down
		/// pass every item through.
		/// </summary>
		private static IEnumerable<ReportItem> ExcludeNegativeResize(IEnumerable<ReportItem> reportItems, Keys keys,
		SizeF deltaFloat, float epsilon)
		{
			switch (keys & Keys.KeyCode)
			{
				case Keys.Left:
					reportItems = reportItems.Where(
						ri => ri.Width.IsUndefined || ri.Width.ToTwips() + deltaFloat.Width > epsilon);
					break;
				case Keys.Up:
					reportItems = reportItems.Where(
						ri => ri.Height.IsUndefined || ri.Height.ToTwips() + deltaFloat.Height > epsilon);
					break;
			}
			return reportItems;
		}

		/// <summary>
		/// Returns the container-edge snap line type only when some item already touches that edge
		/// within epsilon twips. Example: pressing Left with an item at Left 0 gives BoundLeft.
		/// When resizing, Left and Up always give None.
		/// </summary>
		private static SnapLines.SnapLineType GetRestrictions(Glyph glyphContainer, IEnumerable<ReportItem> reportItems,
		Keys keys, bool snapToSize, float epsilon)
		{
			Func<ReportItem, bool> restriction = null;
			SnapLines.SnapLineType type = SnapLines.SnapLineType.None;

			switch (keys & Keys.KeyCode)
			{
				case Keys.Left:
					if (!snapToSize)
					{
						restriction = ri => ri.Left.ToTwips() < epsilon;
						type = SnapLines.SnapLineType.BoundLeft;
					}
					break;
				case Keys.Up:
					if (!snapToSize)
					{
						restriction = ri => ri.Top.ToTwips() < epsilon;
						type = SnapLines.SnapLineType.BoundTop;
					}
					break;
				case Keys.Right:
					float containerWidth = glyphContainer.GetComponentBoundsAsTwips().Width;
					// An item with undefined width counts as touching the right edge, as does one
					// whose right edge matches the container width.
					restriction = ri => ri.Width.IsUndefined || Math.Abs(containerWidth - (ri.Left.ToTwips() + ri.Width.ToTwips())) < epsilon;
					type = SnapLines.SnapLineType.BoundRight;
					break;
				case Keys.Down:
					float containerHeight = glyphContainer.GetComponentBoundsAsTwips().Height;
					restriction =
						ri => ri.Height.IsUndefined || Math.Abs(containerHeight - (ri.Top.ToTwips() + ri.Height.ToTwips())) < epsilon;
					type = SnapLines.SnapLineType.BoundBottom;
					break;
			}
			if (restriction == null || !reportItems.Any(restriction))
			{
				return SnapLines.SnapLineType.None;
			}
			return type;
		}

		/// <summary>
		/// Rounds one coordinate to the next grid line in the key's direction. Example with delta
		/// 360 twips and Left 500: the ratio 1.389 gives left0 1 and is not on the grid, so Left
		/// moves to 360 and Right moves to 720. From 720 the ratio is exactly 2, so Left moves to
		/// 360 and Right to 1080. The 0.001 tolerance absorbs float error.
		/// </summary>
		private static DesignPoint ToNearestGridPoint(DesignPoint point, Keys keys, Length delta)
		{
			Length top = point.Top;
			Length left = point.Left;

			int left0 = (int)(point.Left.ToTwips() / delta.ToTwips() + 0.001F);
			int top0 = (int)(point.Top.ToTwips() / delta.ToTwips() + 0.001F);
			bool isSnappedLeft = point.Left.ToTwips() / delta.ToTwips() - left0 < 0.001F;
			bool isSnappedTop = point.Top.ToTwips() / delta.ToTwips() - top0 < 0.001F;

			// The default branch handles Down. Right and Down convert delta into the point's own
			// unit before adding, so the unit of the result is kept.
			switch (keys)
			{
				case Keys.Left:
					left = isSnappedLeft ? Length.Subtract(point.Left, delta) : Length.Multiply(delta, left0);
					break;
				case Keys.Right:
					delta = UnitConverter.ConvertToUnit(delta, point.Left.OriginalUnit);
					left = isSnappedLeft ? point.Left + delta : Length.Multiply(delta, left0 + 1);
					break;
				case Keys.Up:
					top = isSnappedTop ? Length.Subtract(point.Top, delta) : Length.Multiply(delta, top0);
					break;
				default:
					delta = UnitConverter.ConvertToUnit(delta, point.Top.OriginalUnit);
					top = isSnappedTop ? point.Top + delta : Length.Multiply(delta, top0 + 1);
					break;
			}

			return new DesignPoint(left, top);
		}

		/// <summary>
		/// With grid snapping the location is rounded to the grid; otherwise it is shifted by
		/// amount along the axis of the key.
		/// </summary>
		private static DesignPoint DoMove(Keys key, Length amount, ReportItem reportItem, ConversionService cs, bool snapToGrid)
		{
			DesignPoint location;
			if (snapToGrid)
			{
				location = ToNearestGridPoint(new DesignPoint(reportItem.Left, reportItem.Top), key, amount);
			}
			else
			{
				switch (key)
				{
					case Keys.Left:
						location = new DesignPoint(Length.Subtract(reportItem.Left, amount), reportItem.Top);
						break;
					case Keys.Right:
						amount = UnitConverter.ConvertToUnit(amount, reportItem.Left.OriginalUnit);
						location = new DesignPoint(reportItem.Left + amount, reportItem.Top);
						break;
					case Keys.Up:
						location = new DesignPoint(reportItem.Left, Length.Subtract(reportItem.Top, amount));
						break;
					default:
						amount = UnitConverter.ConvertToUnit(amount, reportItem.Top.OriginalUnit);
						location = new DesignPoint(reportItem.Left, reportItem.Top + amount);
						break;
				}
			}
			return location;
		}

		private static void SetLocation(ReportItem reportItem, ReportItemDesigner reportItemContainerDesigner,
			DesignPoint location, Glyph glyphContainer)
		{
			// The designer's own validation runs first; the clamp below then keeps the far edge of
			// the item inside the container.
			location = reportItemContainerDesigner.ValidateComponentLocation(location);
			// "ComponentLocation" is set to the ReportItemDesigner's shadow property table instead of directly in
			// reportItem.Top (and Left). This means that we can't use the ReportItem to validate the container's
			// component location. Instead, validate against the glyphContainer screen size.
			if (!DesignerUtilities.ShouldAccommodateChildren(reportItemContainerDesigner))
			{
				// Example: for a container 5 in wide and an item 1 in wide, Left is capped at 4
				// in.
				var containerRectSize = reportItemContainerDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(
					glyphContainer.Bounds.Size, location.Left.OriginalUnit);
				location = new DesignPoint(
					Length.FromTwips(
						Math.Min(containerRectSize.Width.ToTwips() - reportItem.Width.ToTwips(), location.Left.ToTwips()),
						location.Left.OriginalUnit),
					Length.FromTwips(
						Math.Min(containerRectSize.Height.ToTwips() - reportItem.Height.ToTwips(), location.Top.ToTwips()),
						location.Top.OriginalUnit)
					);
			}
			// Writing the shadow property, rather than reportItem.Left/Top, is what moves the item
			// through its designer.
			reportItemContainerDesigner.SetShadowProperty("ComponentLocation", location);
		}

		/// <summary>
		/// With grid snapping, the bottom-right corner is rounded to the grid and the size is
		/// derived from it. Example: Left 0.5 in, Width 1 in, grid 0.25 in, Right: the corner at
		/// 1.5 in is on the grid, so it moves to 1.75 in, giving a width of 1.25 in.
		/// </summary>
		private static DesignSize DoResize(Keys key, Length amount, ReportItem reportItem, ConversionService cs, bool snapToGrid)
		{
			DesignSize size;
			if (snapToGrid)
			{
				var snappedPoint = ToNearestGridPoint(new DesignPoint(reportItem.Left + reportItem.Width, reportItem.Top + reportItem.Height), key, amount);
				size = new DesignSize(snappedPoint.Left - reportItem.Left, snappedPoint.Top - reportItem.Top);
			}
			else
			{
				switch (key)
				{
					case Keys.Left:
						size = new DesignSize(Length.Subtract(reportItem.Width, amount), reportItem.Height);
						break;
					case Keys.Right:
						amount = UnitConverter.ConvertToUnit(amount, reportItem.Width.OriginalUnit);
						size = new DesignSize(reportItem.Width + amount, reportItem.Height);
						break;
					case Keys.Up:
						size = new DesignSize(reportItem.Width, Length.Subtract(reportItem.Height, amount));
						break;
					default:
						amount = UnitConverter.ConvertToUnit(amount, reportItem.Height.OriginalUnit);
						size = new DesignSize(reportItem.Width, reportItem.Height + amount);
						break;
				}
			}
			return size;
		}

		private static void SetSize(ReportItem reportItem, ReportItemDesigner designer, DesignSize size, Glyph glyphContainer)
		{
			// For a line, the size becomes an end point at Left + width and Top + height. A
			// negative coordinate is replaced by Length.Empty.
			if (designer is LineDesigner)
			{
				Length x = designer.ReportItem.Left + size.Width;
				Length y = designer.ReportItem.Top + size.Height;
				if (x.ToTwips() < 0)
				{
					x = Length.Empty;
				}
				if (y.ToTwips() < 0)
				{
					y = Length.Empty;
				}
				var endPoint = new DesignEndPoint(
					x,
					y
				);
				designer.SetShadowProperty("EndPoint", endPoint);
			}
			else
			{
				// Never resize to negative
				size = new DesignSize(
						Length.FromTwips(Math.Max(0, size.Width.ToTwips()), size.Width.OriginalUnit),
						Length.FromTwips(Math.Max(0, size.Height.ToTwips()), size.Height.OriginalUnit));

				// "ComponentSize" is set to the ReportItemDesigner's shadow property table instead of directly in
				// reportItem.Height (and Width). This means that we can't use the ReportItem to validate the container's
				// component width. Instead, validate against the glyphContainer screen size.
				if (!DesignerUtilities.ShouldAccommodateChildren(designer))
				{
					Size containerSize = glyphContainer.Bounds.Size;

					// The item's size is capped so that its right and bottom edges, measured from
					// its Left and Top, stay inside the container's display size.
					var containerRectSize = designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(containerSize, size.Width.OriginalUnit);
					size = new DesignSize(
						Length.FromTwips(
							Math.Min(containerRectSize.Width.ToTwips() - reportItem.Left.ToTwips(), size.Width.ToTwips()),
							size.Width.OriginalUnit),
						Length.FromTwips(
							Math.Min(containerRectSize.Height.ToTwips() - reportItem.Top.ToTwips(), size.Height.ToTwips()),
							size.Height.OriginalUnit)
						);
				}
				designer.SetShadowProperty("ComponentSize", size);
			}
		}

		protected BehaviorService GetBehaviorService(Glyph g)
		{
			// Returns null when the glyph, its component or the site is missing, and every caller
			// checks for null.
			if (g == null || g.Component == null || g.Component.Site == null)
			{
				return null;
			}
			return g.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
		}

		/// <summary>
		/// True only while a move is tracked with no resize and no drag-drop in progress; the mouse
		/// and drag handlers depend on it.
		/// </summary>
		protected virtual bool IsTrackingSurfaceDrag => TrackingInfo.TrackMove && !TrackingInfo.TrackSize && !DragDrop.Dragging;

		/// <summary>
		/// Clamps the pointer into the glyph bounds. Example: bounds from (10,10) to (200,100) and
		/// a pointer at (250,-5) give (200,10).
		/// </summary>
		private static Point GetNewLocation(Glyph g, Point location)
		{
			if (g == null)
			{
				return location;
			}
			int x = Math.Max(g.Bounds.Left, location.X);
			int y = Math.Max(g.Bounds.Top, location.Y);
			x = Math.Min(g.Bounds.Right, x);
			y = Math.Min(g.Bounds.Bottom, y);
			return new Point(x, y);
		}

		/// <summary>
		/// Nothing is drawn when there is no decoration layer. A Line type gets a straight line
		/// from start to end; anything else gets a rectangle shadow.
		/// </summary>
		private void DrawRubberBand(Glyph g, System.Type reportItemType)
		{
			DecorationManager dc = GetDecorationLayer(g);
			if (dc == null)
			{
				return;
			}
			// Draw a line if the next mode is a Line type.
			if (reportItemType != null && reportItemType.Equals(typeof(Line)))
			{
				dc.Add(new RubberBandLine(TrackingInfo.Point, TrackingInfo.LastLocation));
				return;
			}
			Rectangle rect = GetRubberRect();
			dc.Add(new DragShadow(rect, true));
		}

		internal void DrawRubberBand_FOR_TEST_ONLY(Glyph g, System.Type reportItemType)
		{
			DrawRubberBand(g, reportItemType);
		}

		/// <summary>
		/// Dragging up or left gives a negative size, for example a start of (100,80) and an end of
		/// (40,20) give size (-60,-60). Normalize turns this into a positive rectangle.
		/// </summary>
		private Rectangle GetRubberRect()
		{
			var rect = new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y));
			return DesignerUtilities.Normalize(rect);
		}

		private void UpdateSelection(Glyph g)
		{
			BehaviorService behaviorService = GetBehaviorService(g);
			if (behaviorService != null)
			{
				// The toolbox first gets a chance to create its item over the dragged area; if it
				// does, selection is left alone.
				if (behaviorService.CreateToolboxItem(g, TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y)))
				{
					return;
				}
			}
			if (g == null || !(g.ComponentDesigner is IReportItemCompositeDesigner reportItemCompositeDesigner))
			{
				return;
			}
			var rect = new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y));
			if (rect.IsEmpty)
			{
				return;
			}
			rect = DesignerUtilities.Normalize(rect);
			List<IComponent> list = new List<IComponent>();
			ICollection designers = null;
			IReportItemContainerDesigner reportItemContainerDesigner = reportItemCompositeDesigner as IReportItemContainerDesigner;
			if (reportItemContainerDesigner != null)
			{
				designers = reportItemContainerDesigner.Designers;
			}
			else if (reportItemCompositeDesigner is Control control)
			{
				// A composite designer that is a Control but not a container supplies its child
				// controls instead.
				designers = control.Controls;
			}
			if (designers == null)
			{
				return;
			}
			foreach (object next in designers)
			{
				// Each entry must be a Control, or the cast throws; entries that are not
				// ReportItemDesigners are skipped.
				ReportItemDesigner reportItemDesigner = ((Control)next) as ReportItemDesigner;
				if (reportItemDesigner != null && reportItemDesigner.ControlGlyph != null)
				{
					// An item is picked if its glyph touches the band at all, not only when it
					// lies fully inside, and it must be active.
					if (reportItemDesigner.ControlGlyph.Bounds.IntersectsWith(rect) && DesignerUtilities.IsActiveItem(reportItemDesigner.ControlGlyph))
					{
						list.Add(reportItemDesigner.Component);
					}
				}
			}
			if (!(reportItemCompositeDesigner is ReportComponentDesigner reportComponentDesigner))
			{
				return;
			}
			if (list.Count > 0 && reportComponentDesigner.SelectionService != null)
			{
				// With Ctrl or Shift held the hit items are added as Primary; otherwise they
				// replace the selection. An empty hit list leaves the selection unchanged.
				reportComponentDesigner.SelectionService.SetSelectedComponents(list, (BehaviorService.IsControlPressed || BehaviorService.IsShiftPressed) ? SelectionTypes.Primary : SelectionTypes.Replace);
			}
		}
	}
}
