/*
 * Handles mouse and keyboard input on a report design surface. Dragging across empty surface draws
 * a rubber band, or an outline of the toolbox item being placed; on release the toolbox item is
 * created or the intersecting items are selected. Arrow keys move or resize the selected items,
 * optionally snapping to the grid or to snap lines. OnMouseDown stores the MouseTrackingInfo that
 * OnMouseMove and OnMouseUp later read and update. On the keyboard path, OnKeyDown picks a step
 * and DoSnapToLines may shorten it. DoMove or DoResize then compute the new values, and
 * SetLocation or SetSize clamp them and write them as shadow properties inside one designer
 * transaction.
 */
using MarginValidator = GrapeCity.ActiveReports.Design.Win.Internal.LengthExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using SnapLines = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Behavior attached to container glyphs that adds rubber-band selection, toolbox placement and
	/// keyboard nudging on top of the default control behavior.
	/// </summary>
	internal class SnapDragControlBehavior : DefaultControlBehavior
	{
		/// <summary>
		/// Delay passed to DecorationManager.ClearWithTimeout so that painted snap-line guides
		/// disappear after it.
		/// </summary>
		private const int SnapLinesDelay = 1000;
		public override bool OnMouseDown(Glyph a, MouseButtons b, Point c)
		{
			base.OnMouseDown(a, b, c);
			// Starts a new tracking record at the press point; the move and up handlers compare
			// LastLocation against this Point.
			TrackingInfo = new MouseTrackingInfo(c);
			return true;
		}

		public override bool OnMouseMove(Glyph a, MouseButtons b, Point c)
		{
			if (IsTrackingSurfaceDrag)
			{
				// Without a behavior service, or once the adorner window no longer holds mouse
				// capture, the default handling takes over.
				if (!(GetBehaviorService(a) is BehaviorService service) || !service.AdornerWindowControl.Capture)
				{
					return base.OnMouseMove(a, b, c);
				}

				// While a toolbox item is dragged, the report item type is found by matching both
				// its full type name and its assembly name, so that a Line can be previewed as a
				// line rather than a rectangle.
				bool toolboxItem = service.CurrentToolboxItem != null;

				ReportItemToolboxProvider2 toolboxService = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
				Type type = null;
				if (toolboxItem)
				{
					ClearShadows(a.Component, true);
					type = toolboxService.GetReportItem(item => item.Type.FullName == service.CurrentToolboxItem.TypeName && item.Type.Assembly.FullName == service.CurrentToolboxItem.AssemblyName.FullName);
				}

				// Removes the previous frame's rubber band before the new one is added.
				ClearDecorationLayer(a.Component);

				// The current pointer is clamped into the glyph bounds, so the band never extends
				// outside the container.
				TrackingInfo.LastLocation = GetNewLocation(a, c);
				DrawRubberBand(a, type);

				if (toolboxItem)
				{
					Rectangle bounds = ReportDesignHelpers.Normalize(GetRubberRect());
					Glyph.DrawShadow(a.Component, bounds);
				}
				return true;
			}
			return base.OnMouseMove(a, b, c);
		}

		public override bool OnMouseUp(Glyph a, MouseButtons b)
		{
			// Acts only when the pointer actually moved since the press; a plain click goes
			// straight to the base handler.
			if (IsTrackingSurfaceDrag && TrackingInfo.Point != TrackingInfo.LastLocation)
			{
				BehaviorService service = GetBehaviorService(a);

				if (service != null && service.CurrentToolboxItem != null)
				{
					ClearShadows(a.Component, true);
				}
				ClearDecorationLayer(a.Component);
				UpdateSelection(a);
			}

			return base.OnMouseUp(a, b);
		}

		public override void OnDragOver(Glyph a, DragEventArgs b)
		{
			// The override only intervenes while a move is tracked and the target designer is a
			// container; otherwise the base decides the drop effect.
			var designComponent = a?.ComponentDesigner as IReportItemContainerDesigner;
			if (!TrackingInfo.TrackMove || a == null || b?.Data == null || designComponent == null)
			{
				base.OnDragOver(a, b);
				return;
			}

			// DragDropInfo exposes either the glyphs of dragged designer items or a navigator for
			// a dragged data object.
			var itemGlyphs = new DragDropInfo(this, a, b, false);
			if ((itemGlyphs.Glyphs != null && itemGlyphs.Glyphs.Count > 0) ||
				(itemGlyphs.DataObjectNavigator != null && itemGlyphs.DataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem))
			{
				if (itemGlyphs.Glyphs != null)
				{
					// A single dragged component that the container cannot accept rejects the
					// whole drop.
					foreach (Glyph glyph in itemGlyphs.Glyphs)
					{
						if (glyph.Component == null || designComponent.Designers == null || !designComponent.Designers.CanAccept(glyph.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem))
						{
							b.Effect = DragDropEffects.None;
							return;
						}
					}
				}
				else if (designComponent.Designers == null || !designComponent.Designers.CanAccept(itemGlyphs.DataObjectNavigator.ObjectType))
				{
					b.Effect = DragDropEffects.None;
					return;
				}
			}

			base.OnDragOver(a, b);
		}

		/// <summary>
		/// Step used when snapping is off: 0.01in, 0.01cm or 1pt. For System units, an inch default
		/// gives 0.01in and any other default gives 0.01cm.
		/// </summary>
		private static Length GetNoSnapDelta(ReportComponentDesigner a)
		{
			switch (GridSettings2.DesignUnits)
			{
				case MeasurementUnits.Inches:
					return new Length("0.01in");
				case MeasurementUnits.Metric:
					return new Length("0.01cm");
				case MeasurementUnits.Point:
					return new Length("1pt");
				case MeasurementUnits.System:
					return a.ConversionService.DefaultLengthUnit == Length.Unit.Inches ? new Length("0.01in") : new Length("0.01cm");
				default:
					return Length.Empty;
			}
		}

		/// <summary>
		/// Nudges the selection with arrow keys. Plain arrows move, Shift+arrow resizes and Ctrl
		/// suppresses snapping. It needs a sited glyph whose designer is both a
		/// ReportComponentDesigner and an IReportItemCompositeDesigner, plus a designer host;
		/// otherwise the base handles the key.
		/// </summary>
		public override void OnKeyDown(Glyph a, KeyEventArgs b)
		{
			if (a == null || a.Component == null || a.Component.Site == null ||
				!(a.ComponentDesigner is ReportComponentDesigner reportComponentDesigner) ||
				!(a.Component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost service) ||
				!(a.ComponentDesigner is IReportItemCompositeDesigner reportItemCompositeDesigner))
			{
				base.OnKeyDown(a, b);
				return;
			}

			Keys keyCode = b.KeyCode;
			if (reportComponentDesigner.SelectionService.SelectionCount == 0 || (keyCode != Keys.Left && keyCode != Keys.Right && keyCode != Keys.Up && keyCode != Keys.Down))
			{
				base.OnKeyDown(a, b);
				return;
			}

			// When true, Shift is held and the items are resized instead of moved.
			bool moving = (b.Modifiers & Keys.Shift) == Keys.Shift;
			bool snapToLines = ReportDesignHelpers.GetSnapToLines(a.Component) && (b.Modifiers & Keys.Control) != Keys.Control;
			// Snap lines also imply grid stepping, so the grid spacing is the base step whenever
			// either snap option is on and Ctrl is not held.
			bool snapToGrid = (ReportDesignHelpers.GetSnapToGrid(a.Component) || ReportDesignHelpers.GetSnapToLines(a.Component)) && (b.Modifiers & Keys.Control) != Keys.Control;
			// Example: with the grid on and spacing 0.125in the step is 0.125in; with snapping off
			// in inch units it is 0.01in.
			Length snapDelta = snapToGrid ? reportComponentDesigner.ReportDesigner.GridSpacing : GetNoSnapDelta(reportComponentDesigner);

			// All item changes form one transaction, and the finally block ends it even if a
			// change throws.
			reportComponentDesigner.StartTransaction();
			try
			{
				// Limits the selection to items whose designers belong to this composite designer,
				// so items in other containers are not moved.
				var funcFilter = new Func<GrapeCity.ActiveReports.PageReportModel.ReportItem, bool>(by => reportItemCompositeDesigner.Contains(service.GetDesigner(by) as ReportItemDesigner));
				IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> componentIterator = reportComponentDesigner.SelectionService.GetSelectedComponents().OfType<GrapeCity.ActiveReports.PageReportModel.ReportItem>().Where(funcFilter);
				if (componentIterator.Any())
				{
					// DoSnapToLines resets this to whether the grid step survived; while it is
					// true, DoMove and DoResize align to grid lines instead of adding the step.
					bool snapToLast = snapToGrid;
					if (snapToLines)
					{
						DecorationManager decorator = (a.Component.Site.GetService(typeof(DecorationManager)) as DecorationManager);
						snapDelta = DoSnapToLines(a, componentIterator, snapDelta, keyCode, moving, service, decorator, reportComponentDesigner.ConversionService, ReportDesignHelpers.GetSnapToGrid(a.Component), ref snapToLast);
					}

					// A zero step changes nothing, but the key is still marked handled below.
					if (snapDelta.ToTwips() > 0.0f)
					{
						foreach (GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem in componentIterator)
						{
							// Items locked in the designer are skipped.
							if (!Behavior.GetDesignerLock(reportItem))
							{
								ReportItemDesigner designer = service.GetDesigner(reportItem) as ReportItemDesigner;
								// With snap lines on, a line's end point is also recomputed when
								// it is moved, through DoResize and SetSize.
								bool lineResize = snapToLines && designer is LineDesigner;
								if (!moving)
								{
									DesignPoint point = DoMove(keyCode, snapDelta, reportItem, reportComponentDesigner.ConversionService, snapToLast);
									point = ReportDesignHelpers.RestrictAtMaxLocation(point, designer.MaximalLocation);
									SetLocation(reportItem, designer, point, a);
								}
								if ((moving | lineResize))
								{
									DesignSize size = DoResize(keyCode, snapDelta, reportItem, reportComponentDesigner.ConversionService, snapToLast);
									size = ReportDesignHelpers.RestrictAtMaxSize(designer, size, designer.MaximalSize);
									SetSize(reportItem, designer, size, a);
								}
							}
						}
					}
					b.Handled = true;
				}
			}
			finally
			{
				reportComponentDesigner.EndTransaction();
			}
		}

		/// <summary>
		/// Lets a SnapController try a one-unit step of the selected glyphs in the key direction
		/// and returns the distance snapping produced, or c when grid stepping should win. j
		/// reports which case applies. If no item remains eligible, c is returned untouched.
		/// </summary>
		private static Length DoSnapToLines(Glyph a, IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> b, Length c, Keys d, bool e, IDesignerHost f, DecorationManager g, ConversionService h, bool i, ref bool j)
		{
			// In resize mode, items that cannot shrink further are dropped before snapping is
			// tried.
			if (e)
				b = ExcludeNegativeResize(b, d, SizeF.Empty);
			if (!b.Any())
				return c;

			if (g != null)
				g.Clear();

			SizeF deltaFloat = SizeF.Empty;
			switch (d & Keys.KeyCode)
			{
				case Keys.Right:
					deltaFloat = new SizeF(1, 0);
					break;
				case Keys.Left:
					deltaFloat = new SizeF(-1, 0);
					break;
				case Keys.Down:
					deltaFloat = new SizeF(0, 1);
					break;
				case Keys.Up:
					deltaFloat = new SizeF(0, -1);
					break;
			}

			// A resize drags the right or bottom edge; a move drags the whole control.
			GrapeCity.ActiveReports.Design.HitTestPoints point = GrapeCity.ActiveReports.Design.HitTestPoints.HitMove;
			if (e)
			{
				switch (d & Keys.KeyCode)
				{
					case Keys.Left:
					case Keys.Right:
						point = GrapeCity.ActiveReports.Design.HitTestPoints.HitRight;
						break;
					case Keys.Up:
					case Keys.Down:
						point = GrapeCity.ActiveReports.Design.HitTestPoints.HitBottom;
						break;
				}
			}

			// Adds a container-bound snap line when an item already touches the edge it is being
			// pushed toward.
			SnapLines.SnapLineType snapLines = GetRestrictions(a, b, d, e);
			SnapSurface glyphMove = new SnapController(a);
			glyphMove.BeginMove(ReportDesignHelpers.GetItemGlyphs(f, b).Cast<ControlView>().ToList(), point);
			SizeF actualDelta = glyphMove.MoveByStep(deltaFloat, MoveControlsOptions.None, snapLines);
			int finalSnapCount = b.Count();
			// After the snapped delta is known, the resize filter is reapplied; if it removes
			// items, the move is restarted with the rest so that the painted guides cover only
			// them.
			if (e)
			{
				int snapCount = finalSnapCount;
				b = ExcludeNegativeResize(b, d, actualDelta);
				finalSnapCount = b.Count();
				if (snapCount != finalSnapCount && finalSnapCount > 0)
				{
					glyphMove.EndMove();
					glyphMove.BeginMove(ReportDesignHelpers.GetItemGlyphs(f, b).Cast<ControlView>().ToList(), point);
				}
			}

			Length deltaReturn;
			switch (d & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					// The snapped distance is made positive and kept in the unit of the base step.
					deltaReturn = Length.FromTwips(Math.Abs(actualDelta.Width), c.OriginalUnit);
					break;
				case Keys.Up:
				case Keys.Down:
					deltaReturn = Length.FromTwips(Math.Abs(actualDelta.Height), c.OriginalUnit);
					break;
				default:
					deltaReturn = new Length();
					break;
			}

			deltaReturn = deltaReturn.ToTwips() > 0 && deltaReturn < c || !i ? deltaReturn : c;
			// Equality with the grid step tells the caller to align to grid points; in that case
			// no guides are painted.
			j = deltaReturn == c;
			if (j)
				return deltaReturn;

			// Guides are painted only when at least one item remains and snapping produced a
			// non-zero delta.
			if (finalSnapCount > 0 && g != null && !actualDelta.IsEmpty)
			{
				glyphMove.PaintDecoration(actualDelta, MoveControlsOptions.None);
				g.ClearWithTimeout(SnapLinesDelay);
			}
			glyphMove.EndMove();

			return deltaReturn;
		}

		/// <summary>
		/// For Left or Up, which shrink an item, keeps only items whose width or height plus the
		/// delta exceeds the epsilon, or whose size is undefined. Example: width 100 twips and
		/// delta -100 gives 0, so the item is dropped. Right and Down leave the sequence unchanged.
		/// </summary>
		private static IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> ExcludeNegativeResize(IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> a, Keys b, SizeF c, float d = 0.001f)
		{
			SizeF deltaFloat = c;
			float epsilon = d;
			switch (b & Keys.KeyCode)
			{
				case Keys.Left:
					a = a.Where(by => by.Width.IsUndefined || by.Width.ToTwips() + deltaFloat.Width > epsilon);
					break;
				case Keys.Up:
					a = a.Where(cc => cc.Height.IsUndefined || cc.Height.ToTwips() + deltaFloat.Height > epsilon);
					break;
			}

			return a;
		}

		/// <summary>
		/// Returns the container bound in the key direction when any item already touches it, and
		/// None otherwise. Left and Top bounds are checked only when moving, while Right and Bottom
		/// are checked in both modes. An undefined size counts as touching.
		/// </summary>
		private static SnapLines.SnapLineType GetRestrictions(Glyph a, IEnumerable<GrapeCity.ActiveReports.PageReportModel.ReportItem> b, Keys c, bool d, float e = 0.001f)
		{
			float epsilon = e;
			Func<GrapeCity.ActiveReports.PageReportModel.ReportItem, bool> func = null;
			SnapLines.SnapLineType none = SnapLines.SnapLineType.None;
			switch (c & Keys.KeyCode)
			{
				case Keys.Left:
					if (!d)
					{
						func = item => item.Left.ToTwips() < epsilon;
						none = SnapLines.SnapLineType.BoundLeft;
					}
					break;
				case Keys.Up:
					if (!d)
					{
						func = item => item.Top.ToTwips() < epsilon;
						none = SnapLines.SnapLineType.BoundTop;
					}
					break;
				case Keys.Right:
					{
						// Container extent in twips, compared against each item's far edge within
						// the epsilon.
						float containerWidth = a.GetComponentBoundsAsTwips().Width;
						func = item => item.Width.IsUndefined || Math.Abs(containerWidth - (item.Left.ToTwips() + item.Width.ToTwips())) < epsilon;
						none = SnapLines.SnapLineType.BoundRight;
						break;
					}

				case Keys.Down:
					{
						float containerHeight = a.GetComponentBoundsAsTwips().Height;
						func = item => item.Height.IsUndefined || Math.Abs(containerHeight - (item.Top.ToTwips() + item.Height.ToTwips())) < epsilon;
						none = SnapLines.SnapLineType.BoundBottom;
						break;
					}
			}

			if (func == null || !b.Any(func))
			{
				return SnapLines.SnapLineType.None;
			}

			return none;
		}

		/// <summary>
		/// Steps a point to the next grid line in the key direction, with c as the grid spacing.
		/// Example: spacing 100 twips and left 250 moves to 200 with Left and to 300 with Right.
		/// Left 200 lies on the grid, so it moves a full step, to 100 or 300. Any key other than
		/// Left, Right or Up acts as Down.
		/// </summary>
		private static DesignPoint ToNearestGridPoint(DesignPoint a, Keys b, Length c)
		{
			Length top = a.Top;
			Length left = a.Left;
			// The 0.001 added before truncation makes a quotient such as 2.9999 count as 3 grid
			// steps.
			int leftCoordCount = (int)(a.Left.ToTwips() / c.ToTwips() + 0.001f);
			int topCoordCount = (int)(a.Top.ToTwips() / c.ToTwips() + 0.001f);
			bool flag = a.Left.ToTwips() / c.ToTwips() - leftCoordCount < 0.001f;
			bool leftOnTop = a.Top.ToTwips() / c.ToTwips() - topCoordCount < 0.001f;
			switch (b)
			{
				case Keys.Left:
					left = flag ? Length.Subtract(a.Left, c) : Length.Multiply(c, leftCoordCount);
					break;
				case Keys.Right:
					// The spacing is converted to the coordinate's unit before it is added.
					c = MarginValidator.ConvertToUnit(c, a.Left.OriginalUnit);
					left = flag ? (a.Left + c) : Length.Multiply(c, leftCoordCount + 1);
					break;
				case Keys.Up:
					top = leftOnTop ? Length.Subtract(a.Top, c) : Length.Multiply(c, topCoordCount);
					break;
				default:
					c = MarginValidator.ConvertToUnit(c, a.Top.OriginalUnit);
					top = leftOnTop ? (a.Top + c) : Length.Multiply(c, topCoordCount + 1);
					break;
			}
			return new DesignPoint(left, top);
		}

		/// <summary>
		/// Computes a moved location: grid-aligned through ToNearestGridPoint when e is set,
		/// otherwise the current position plus or minus the step.
		/// </summary>
		private static DesignPoint DoMove(Keys a, Length b, GrapeCity.ActiveReports.PageReportModel.ReportItem c, ConversionService d, bool e)
		{
			DesignPoint pt;
			if (e)
				pt = ToNearestGridPoint(new DesignPoint(c.Left, c.Top), a, b);
			else
				switch (a)
				{
					case Keys.Left:
						pt = new DesignPoint(Length.Subtract(c.Left, b), c.Top);
						break;
					case Keys.Right:
						b = MarginValidator.ConvertToUnit(b, c.Left.OriginalUnit);
						pt = new DesignPoint(c.Left + b, c.Top);
						break;
					case Keys.Up:
						pt = new DesignPoint(c.Left, Length.Subtract(c.Top, b));
						break;
					default:
						b = MarginValidator.ConvertToUnit(b, c.Top.OriginalUnit);

						pt = new DesignPoint(c.Left, c.Top + b);
						break;
				}

			return pt;
		}

		/// <summary>
		/// Validates the location through the designer. Unless the designer accommodates its
		/// children, the item's right and bottom edges are kept inside the glyph size. Example:
		/// container 5in wide, item 2in wide and requested left 4in gives left 3in.
		/// </summary>
		private static void SetLocation(GrapeCity.ActiveReports.PageReportModel.ReportItem a, ReportItemDesigner b, DesignPoint c, Glyph d)
		{
			c = b.ValidateComponentLocation(c);
			if (!ReportDesignHelpers.ShouldAccommodateChildren(b))
			{
				DesignSize size = b.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(d.Bounds.Size, c.Left.OriginalUnit);
				c = new DesignPoint(Length.FromTwips(Math.Min(size.Width.ToTwips() - a.Width.ToTwips(), c.Left.ToTwips()), c.Left.OriginalUnit), Length.FromTwips(Math.Min(size.Height.ToTwips() - a.Height.ToTwips(), c.Top.ToTwips()), c.Top.OriginalUnit));
			}

			b.SetShadowProperty("ComponentLocation", c);
		}

		/// <summary>
		/// Computes a resized size. In grid mode the bottom-right corner is snapped with
		/// ToNearestGridPoint and the top-left is subtracted from it. Example: left 0, width 250
		/// twips, spacing 100 and Right gives width 300.
		/// </summary>
		private static DesignSize DoResize(Keys a, Length b, GrapeCity.ActiveReports.PageReportModel.ReportItem c, ConversionService d, bool e)
		{
			DesignSize size;
			if (e)
			{
				DesignPoint newPt = ToNearestGridPoint(new DesignPoint(c.Left + c.Width, c.Top + c.Height), a, b);
				size = new DesignSize(newPt.Left - c.Left, newPt.Top - c.Top);
			}
			else
				switch (a)
				{
					case Keys.Left:
						size = new DesignSize(Length.Subtract(c.Width, b), c.Height);
						break;
					case Keys.Right:
						b = MarginValidator.ConvertToUnit(b, c.Width.OriginalUnit);
						size = new DesignSize(c.Width + b, c.Height);
						break;
					case Keys.Up:
						size = new DesignSize(c.Width, Length.Subtract(c.Height, b));
						break;
					default:
						b = MarginValidator.ConvertToUnit(b, c.Height.OriginalUnit);

						size = new DesignSize(c.Width, c.Height + b);
						break;
				}

			return size;
		}

		/// <summary>
		/// For a line, the size is an offset from its start, and the end point is set with negative
		/// coordinates replaced by Length.Empty. Other items are clamped to non-negative sizes and,
		/// unless they accommodate children, kept inside the glyph bounds measured from their
		/// top-left.
		/// </summary>
		private static void SetSize(GrapeCity.ActiveReports.PageReportModel.ReportItem a, ReportItemDesigner b, DesignSize c, Glyph d)
		{
			if (b is LineDesigner)
			{
				Length endX = b.ReportItem.Left + c.Width;
				Length endY = b.ReportItem.Top + c.Height;

				if (endX.ToTwips() < 0)
					endX = Length.Empty;
				if (endY.ToTwips() < 0)
					endY = Length.Empty;

				DesignEndPoint endPoint = new DesignEndPoint(endX, endY);
				b.SetShadowProperty("EndPoint", endPoint);
			}
			else
			{
				c = new DesignSize(Length.FromTwips(Math.Max(0f, c.Width.ToTwips()), c.Width.OriginalUnit), Length.FromTwips(Math.Max(0f, c.Height.ToTwips()), c.Height.OriginalUnit));
				if (!ReportDesignHelpers.ShouldAccommodateChildren(b))
				{
					DesignSize contentSize = b.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(d.Bounds.Size, c.Width.OriginalUnit);
					c = new DesignSize(Length.FromTwips(Math.Min(contentSize.Width.ToTwips() - a.Left.ToTwips(), c.Width.ToTwips()), c.Width.OriginalUnit), Length.FromTwips(Math.Min(contentSize.Height.ToTwips() - a.Top.ToTwips(), c.Height.ToTwips()), c.Height.OriginalUnit));
				}

				b.SetShadowProperty("ComponentSize", c);
			}
		}

		/// <summary>
		/// Returns null when the glyph, its component or the site is missing.
		/// </summary>
		protected BehaviorService GetBehaviorService(Glyph a)
		{
			if (a == null || a.Component == null || a.Component.Site == null)
			{
				return null;
			}

			return a.Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
		}

		/// <summary>
		/// True only while a move, not a resize, is tracked and no drag-and-drop operation is
		/// running.
		/// </summary>
		protected virtual bool IsTrackingSurfaceDrag
		{
			get
			{
				if (TrackingInfo.TrackMove && !TrackingInfo.TrackSize)
				{
					return !DragDrop.Dragging;
				}

				return false;
			}
		}

		/// <summary>
		/// Clamps a point into the glyph bounds. Example: bounds (0,0)-(100,50) and point (120,-5)
		/// give (100,0). A null glyph returns the point unchanged.
		/// </summary>
		private static Point GetNewLocation(Glyph a, Point b)
		{
			if (a == null)
			{
				return b;
			}

			int left = Math.Max(a.Bounds.Left, b.X);
			int top = Math.Max(a.Bounds.Top, b.Y);
			left = Math.Min(a.Bounds.Right, left);
			top = Math.Min(a.Bounds.Bottom, top);
			return new Point(left, top);
		}

		/// <summary>
		/// A Line toolbox item is previewed as a line from the press point to the current point;
		/// anything else gets a rectangle shadow. Without a decoration layer nothing is drawn.
		/// </summary>
		private void DrawRubberBand(Glyph a, Type b)
		{
			DecorationManager decorationLayer = GetDecorationLayer(a);
			if (decorationLayer == null)
			{
				return;
			}

			if (b != null && b.Equals(typeof(GrapeCity.ActiveReports.PageReportModel.Line)))
			{
				decorationLayer.Add(new RubberBandLine(TrackingInfo.Point, TrackingInfo.LastLocation));
				return;
			}

			Rectangle bounds = GetRubberRect();
			decorationLayer.Add(new DragShadow(bounds, true));
		}

		internal void DrawRubberBand_FOR_TEST_ONLY(Glyph a, Type b)
		{
			DrawRubberBand(a, b);
		}

		private Rectangle GetRubberRect()
		{
			return ReportDesignHelpers.Normalize(new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y)));
		}

		/// <summary>
		/// First lets the behavior service create the dragged toolbox item over the band and stops
		/// if it does. Otherwise it selects each active child whose glyph intersects the band. Ctrl
		/// or Shift gives a Primary selection instead of Replace.
		/// </summary>
		private void UpdateSelection(Glyph a)
		{
			BehaviorService behaviorService = GetBehaviorService(a);
			if (behaviorService != null && behaviorService.CreateToolboxItem(a, TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y)))
			{
				return;
			}

			if (!(a?.ComponentDesigner is IReportItemCompositeDesigner { } reportItemCompositeDesigner))
			{
				return;
			}

			Rectangle rubberRect = new Rectangle(TrackingInfo.Point, new Size(TrackingInfo.LastLocation.X - TrackingInfo.Point.X, TrackingInfo.LastLocation.Y - TrackingInfo.Point.Y));
			if (rubberRect.IsEmpty)
			{
				return;
			}

			rubberRect = ReportDesignHelpers.Normalize(rubberRect);
			List<IComponent> list = new List<IComponent>();
			ICollection collection = null;
			// Children come from the container's designer collection, or else from the controls of
			// a composite designer that is itself a Control.
			if (reportItemCompositeDesigner is IReportItemContainerDesigner reportItemContainerDesigner)
			{
				collection = reportItemContainerDesigner.Designers;
			}
			else if (reportItemCompositeDesigner is Control control)
			{
				collection = control.Controls;
			}

			if (collection == null)
			{
				return;
			}

			foreach (Control item in collection)
			{
				ReportItemDesigner reportItemDesigner = item as ReportItemDesigner;
				if (reportItemDesigner != null && reportItemDesigner.ControlGlyph != null && reportItemDesigner.ControlGlyph.Bounds.IntersectsWith(rubberRect) && ReportDesignHelpers.IsActiveItem(reportItemDesigner.ControlGlyph))
				{
					list.Add(reportItemDesigner.Component);
				}
			}

			ReportComponentDesigner reportComponentDesigner = reportItemCompositeDesigner as ReportComponentDesigner;
			if (reportComponentDesigner == null)
			{
				return;
			}

			// When no child intersects the band, the current selection is left as it was.
			if (list.Count > 0 && reportComponentDesigner.SelectionService != null)
			{
				reportComponentDesigner.SelectionService.SetSelectedComponents(list, (BehaviorService.IsControlPressed || BehaviorService.IsShiftPressed) ? SelectionTypes.Primary : SelectionTypes.Replace);
			}
		}
	}
}
