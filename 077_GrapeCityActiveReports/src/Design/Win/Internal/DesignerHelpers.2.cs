/*
 * Draws one side of a report item's border in the designer and finds designer ancestry, clip
 * areas, focus state, colours, fonts and bold weights for designer controls. RenderBorder computes
 * a side's end points, a clip polygon for thick sides and a pair of point calculators for that
 * side. It then strokes the side with DrawBorderSide up to three times: a main stroke, an optional
 * shaded half-width stroke, and a one-pixel inner line for WindowInset. GetParentDesigner,
 * GetParentClip, GetParentClipPath and IsBound walk the designer hierarchy to decide how a child
 * item is clipped. The WinAPI helpers replay a key event through SendInput, choosing the structure
 * layout by process bitness.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Behavior = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerHelpers
{
		#region Border Rendering
		/// <summary>
		/// Returns the display-unit radii at the two ends of one side: Width for the start corner
		/// and Height for the end corner (for example Top uses TopLeft then TopRight). The
		/// designer's default rounding is evaluated to twips and passed to GetCornerRounding as the
		/// fallback. Left/Right convert both radii with ToDisplayWidth and Top/Bottom with
		/// ToDisplayHeight. Designers that are not IRoundingRadiusHolder get Size.Empty, which
		/// means square corners.
		/// </summary>
		private static Size GetRadiusesForBorder(ReportComponentDesigner.Border border, ReportComponentDesigner designer)
		{
			var dControl = designer as IRoundingRadiusHolder;
			if (dControl == null)
				return Size.Empty;
			var fromR = designer.Evaluator.EvaluateAsLength(dControl.RoundingRadius.Default).ToTwips();
			PageReportModel.Length fromRadius = null;
			PageReportModel.Length toRadius = null;
			switch (border)
			{
				case ReportComponentDesigner.Border.Left:
					fromRadius = GetCornerRounding(Corner.BottomLeft, fromR, designer);
					toRadius = GetCornerRounding(Corner.TopLeft, fromR, designer);
					break;
				case ReportComponentDesigner.Border.Top:
					fromRadius = GetCornerRounding(Corner.TopLeft, fromR, designer);
					toRadius = GetCornerRounding(Corner.TopRight, fromR, designer);
					break;
				case ReportComponentDesigner.Border.Right:
					fromRadius = GetCornerRounding(Corner.TopRight, fromR, designer);
					toRadius = GetCornerRounding(Corner.BottomRight, fromR, designer);
					break;
				case ReportComponentDesigner.Border.Bottom:
					fromRadius = GetCornerRounding(Corner.BottomRight, fromR, designer);
					toRadius = GetCornerRounding(Corner.BottomLeft, fromR, designer);
					break;
			}
			var fromW = border == ReportComponentDesigner.Border.Left || border == ReportComponentDesigner.Border.Right
				? designer.ConversionService.ToDisplayWidth(fromRadius)
				: designer.ConversionService.ToDisplayHeight(fromRadius);
			var toH = border == ReportComponentDesigner.Border.Left || border == ReportComponentDesigner.Border.Right
				? designer.ConversionService.ToDisplayWidth(toRadius)
				: designer.ConversionService.ToDisplayHeight(toRadius);

			return new Size(fromW, toH);
		}

		/// <summary>
		/// Strokes one side of the designer's border. ta caps the alpha of every colour used, e.g.
		/// ta = 128 with an opaque colour gives alpha 128. Sides thicker than one pixel run along
		/// clientRect and are clipped to a trapezoid. One-pixel sides run along the glyph's
		/// ControlBounds.
		/// </summary>
		private static void RenderBorder(Graphics g, ReportComponentDesigner designer, Rectangle clientRect,
			Rectangle boundsRect, ReportComponentDesigner.Border border, int ta)
		{
			var d = new BorderGeometry();
			// A zero-width side draws nothing, so a hidden border costs no pen or clip work.
			var w = designer.BorderStyles.GetWidth(border);
			if (w == 0)
				return;
			var bounds = designer.ControlGlyph.ControlBounds;
			d.from = new Point();
			var to = new Point();
			Point[] poly = null;
			// Width is the start-corner radius and Height the end-corner radius, matching the
			// order DrawBorderSide expects.
			var radiuses = GetRoundingsFromDesigner(designer, border);
			d.fromRadius = radiuses.Width;
			d.toRadius = radiuses.Height;

			int angle = 0;
			BorderPointCalculator upq = null;
			BorderPointCalculator upr = null;
			// Even widths push the Bottom and Right lines one pixel outward (w = 4 gives oddness
			// 1, w = 3 gives 0), because an even pen centred on the edge otherwise sits half a
			// pixel inside.
			var oddness = w % 2 == 0 ? 1 : 0;
			switch (border)
			{
				// The polygon spans the full outer client edge and narrows by half of each corner
				// radius toward boundsRect, so each side's clip meets its neighbours along the
				// corner diagonals.
				case ReportComponentDesigner.Border.Top:
					if (w > 1)
					{
						d.from = new Point(clientRect.Left, bounds.Top);
						to = new Point(clientRect.Right, bounds.Top);
						poly = new[]
						{
							new Point(clientRect.Left, clientRect.Top),
							new Point(clientRect.Right, clientRect.Top),
							new Point(Math.Min(clientRect.Right - d.toRadius / 2, boundsRect.Right), Math.Max(clientRect.Top + d.toRadius / 2, boundsRect.Top)),
							new Point(Math.Max(clientRect.Left + d.fromRadius / 2, boundsRect.Left), Math.Max(clientRect.Top + d.fromRadius / 2, boundsRect.Top))
						};
					}
					else
					{
						d.from = new Point(bounds.Left, bounds.Top);
						to = new Point(bounds.Right, bounds.Top);
					}
					// These calculators turn from/to into arc origins (upq) and straight-segment
					// end points (upr) for this side; DrawBorderSide needs both.
					upq = new BorderPointCalculator(d.upq);
					upr = new BorderPointCalculator(d.upr);
					// GDI+ angles run clockwise from the x-axis, so Top's arcs sweep 225–270 and
					// 270–315 degrees, half of each corner's quarter-circle. Left uses 135, Bottom
					// 45 and Right 315 in the same way.
					angle = 45 * 5;
					break;
				case ReportComponentDesigner.Border.Left:
					if (w > 1)
					{
						d.from = new Point(bounds.Left, clientRect.Top);
						to = new Point(bounds.Left, clientRect.Bottom);
						poly = new[]
						{
							new Point(clientRect.Left, clientRect.Top),
							new Point(Math.Max(clientRect.Left + d.toRadius / 2, boundsRect.Left), Math.Max(clientRect.Top + d.toRadius / 2, boundsRect.Top)),
							new Point(Math.Max(clientRect.Left + d.fromRadius / 2, boundsRect.Left), Math.Min(clientRect.Bottom - d.fromRadius / 2, boundsRect.Bottom)),
							new Point(clientRect.Left, clientRect.Bottom)
						};
					}
					else
					{
						d.from = new Point(bounds.Left, bounds.Top);
						to = new Point(bounds.Left, bounds.Bottom);
					}
					upq = new BorderPointCalculator(d.ups);
					upr = new BorderPointCalculator(d.upt);
					angle = 45 * 3;
					break;
				case ReportComponentDesigner.Border.Bottom:
					// Bottom and Right place the line at bounds.Bottom/Right plus oddness; Top and
					// Left use the bounds edge directly.
					var yy = bounds.Bottom + oddness;
					if (w > 1)
					{
						d.from = new Point(clientRect.Left, yy);
						to = new Point(clientRect.Right, yy);
						poly = new[]
						{
							new Point(clientRect.Left, clientRect.Bottom),
							new Point(Math.Max(clientRect.Left + d.toRadius / 2, boundsRect.Left), Math.Min(clientRect.Bottom - d.toRadius / 2, boundsRect.Bottom)),
							new Point(Math.Min(clientRect.Right - d.fromRadius / 2, boundsRect.Right), Math.Min(clientRect.Bottom - d.fromRadius / 2, boundsRect.Bottom)),
							new Point(clientRect.Right, clientRect.Bottom)
						};
					}
					else
					{
						d.from = new Point(bounds.Left, yy);
						to = new Point(bounds.Right, yy);
					}
					upq = new BorderPointCalculator(d.upu);
					upr = new BorderPointCalculator(d.upv);
					angle = 45;
					break;
				case ReportComponentDesigner.Border.Right:
					var xx = bounds.Right + oddness;
					if (w > 1)
					{
						d.from = new Point(xx, clientRect.Top);
						to = new Point(xx, clientRect.Bottom);
						poly = new[]
						{
							new Point(clientRect.Right, clientRect.Bottom),
							new Point(Math.Min(clientRect.Right - d.toRadius / 2, boundsRect.Right), Math.Min(clientRect.Bottom - d.toRadius / 2, boundsRect.Bottom)),
							new Point(Math.Min(clientRect.Right - d.fromRadius / 2, boundsRect.Right), Math.Max(clientRect.Top + d.fromRadius / 2, boundsRect.Top)),
							new Point(clientRect.Right, clientRect.Top)
						};
					}
					else
					{
						d.from = new Point(xx, bounds.Top);
						to = new Point(xx, bounds.Bottom);
					}
					upq = new BorderPointCalculator(d.upw);
					upr = new BorderPointCalculator(d.upx);
					angle = 45 * 7;
					break;
			}

			var style = designer.BorderStyles.GetStyle(border);
			var color0 = designer.BorderStyles.GetColor(border);
			// The pen is created once for all passes and disposed at the end; each pass changes
			// only its colour and width.
			using (var p = CreateBorderPen(style, color0, w))
			{
				Color color, softColor;
				// color is the main stroke colour, and softColor is Color.Empty unless the style
				// needs a second, shaded band.
				CalculatePenColors(style, border, color0, out color, out softColor);
				Region old = null;
				System.Drawing.Drawing2D.GraphicsPath path = null;
				// Clipping is applied only when the side is wider than 2 pixels and a polygon
				// exists. The previous clip is kept so the caller's Graphics state can be restored
				// afterwards.
				if (w > 2 && poly != null)
				{
					old = g.Clip;
					path = new System.Drawing.Drawing2D.GraphicsPath();
					path.AddPolygon(poly);
					g.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
				}
				p.Color = Color.FromArgb(Math.Min(ta, color.A), color);
				DrawBorderSide(g, p, d.from, to, d.fromRadius, d.toRadius, angle, upq, upr);

				// The second band is half the width and centred a quarter width beyond
				// boundsRect's edge, so it covers roughly the outer half of the border. Example: w
				// = 6 gives half 3 and quarter 1, and Right draws at boundsRect.Right + 1 with
				// width 3.
				if (w > 1 && softColor != Color.Empty)
				{
					var half = w / 2;
					var quarter = half / 2;
					switch (border)
					{
						case ReportComponentDesigner.Border.Right:
							d.from.X = to.X = boundsRect.Right + quarter;
							break;
						case ReportComponentDesigner.Border.Left:
							// For Left and Top, widths where (w + 2) % 4 is 0 or 1 shift one more
							// pixel outward. w = 6 gives quarter 2, w = 7 gives 2, and w = 5 stays
							// 1.
							if ((w + 2) % 4 <= 1) ++quarter;
							d.from.X = to.X = boundsRect.Left - quarter;
							break;
						case ReportComponentDesigner.Border.Bottom:
							d.from.Y = to.Y = boundsRect.Bottom + quarter;
							break;
						case ReportComponentDesigner.Border.Top:
							if ((w + 2) % 4 <= 1) ++quarter;
							d.from.Y = to.Y = boundsRect.Top - quarter;
							break;
					}
					p.Color = Color.FromArgb(Math.Min(ta, softColor.A), softColor);
					p.Width = half;
					DrawBorderSide(g, p, d.from, to, d.fromRadius, d.toRadius, angle, upq, upr);
				}

				// The clip is restored only after both bands, so the shaded band is clipped as
				// well, but the WindowInset line below is not.
				if (old != null)
					g.Clip = old;
				if (path != null)
					path.Dispose();

				// WindowInset adds a one-pixel line along the inside edge of clientRect, drawn in
				// ControlPaint.Dark of the original colour. It ends one pixel short on the right
				// and bottom so it stays inside the rectangle.
				if (style == BorderStyle.WindowInset)
				{
					switch (border)
					{
						case ReportComponentDesigner.Border.Left:
							d.from.X = to.X = clientRect.Left;
							to.Y = clientRect.Bottom - 1;
							break;
						case ReportComponentDesigner.Border.Top:
							to.X = clientRect.Right - 1;
							d.from.Y = to.Y = clientRect.Top;
							break;
						case ReportComponentDesigner.Border.Bottom:
							to.X = clientRect.Right - 1;
							d.from.Y = to.Y = clientRect.Bottom - 1;
							break;
						case ReportComponentDesigner.Border.Right:
							d.from.X = to.X = clientRect.Right - 1;
							to.Y = clientRect.Bottom - 1;
							break;
					}
					var cc = ControlPaint.Dark(color0, 0f);
					p.Color = Color.FromArgb(Math.Min(ta, cc.A), cc);
					p.Width = 1;
					DrawBorderSide(g, p, d.from, to, d.fromRadius, d.toRadius, angle, upq, upr);
				}
			}
		}

		/// <summary>
		/// Draws the straight segment between upr's points, then a 45-degree arc at each end whose
		/// radius is positive. The start arc sweeps from angle and the end arc from angle + 45. A
		/// null upq means RenderBorder matched no side, so nothing is drawn.
		/// </summary>
		private static void DrawBorderSide(Graphics g, Pen p, Point from, Point to, int fromRadius, int toRadius, int angle,
			BorderPointCalculator upq, BorderPointCalculator upr)
		{
			if (upq == null)
				return;

			Point startArcPt, endArcPt;
			upq(from, to, out startArcPt, out endArcPt);
			Point startRightArcPt, endRightArcPt;
			upr(from, to, out startRightArcPt, out endRightArcPt);

			g.DrawLine(p, startRightArcPt, endRightArcPt);
			if (fromRadius > 0)
			{
				using (var path = new System.Drawing.Drawing2D.GraphicsPath())
				{
					// The arc's bounding square starts at the point computed by upq, with the
					// radius as both width and height.
					path.AddArc(startArcPt.X, startArcPt.Y, fromRadius, fromRadius, angle, 45);
					g.DrawPath(p, path);
				}
			}
			if (toRadius > 0)
			{
				using (var path = new System.Drawing.Drawing2D.GraphicsPath())
				{
					path.AddArc(endArcPt.X, endArcPt.Y, toRadius, toRadius, angle + 45, 45);
					g.DrawPath(p, path);
				}
			}
		}

		/// <summary>
		/// Maps border styles to pen settings. Double uses a compound array that splits the width
		/// into two bands of a third each, with a third-wide gap between them. Styles not listed,
		/// such as Solid, Groove and Ridge, keep the solid pen. The caller owns and must dispose
		/// the returned pen.
		/// </summary>
		private static Pen CreateBorderPen(BorderStyle style, Color color, int width)
		{
			var pen = new Pen(color, width);
			if (style == BorderStyle.Dotted)
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
			}
			else if (style == BorderStyle.Dashed)
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			else if (style == BorderStyle.Double)
				pen.CompoundArray = new[] { 0.0f, 0.33f, 0.67f, 1.0f };

			else if (style == BorderStyle.DashDot)
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
			else if (style == BorderStyle.DashDotDot)
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
			return pen;
		}

		/// <summary>
		/// Chooses the main colour (color1) and an optional second-band colour (color2, Color.Empty
		/// when none) for 3-D styles. Groove darkens the main band on Top/Left and Ridge on
		/// Bottom/Right, swapping bands so the two effects mirror each other. Inset and WindowInset
		/// darken Top/Left, and Outset darkens Bottom/Right.
		/// </summary>
		private static void CalculatePenColors(BorderStyle style, ReportComponentDesigner.Border border, Color color, out Color color1, out Color color2)
		{
			color1 = color; color2 = Color.Empty;

			// None yields a transparent main colour, so RenderBorder's strokes draw nothing
			// visible.
			if (style == BorderStyle.None)
				color = color1 = Color.Transparent;
			else if (style == BorderStyle.Groove)
			{
				color2 = ControlPaint.Dark(color, 0.2f);
				if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
				{
					color1 = color2;
					color2 = ControlPaint.Dark(color, -0.1f);
				}
			}
			else if (style == BorderStyle.Ridge)
			{
				color2 = ControlPaint.Dark(color, 0.2f);
				if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
				{
					color1 = color2;
					color2 = ControlPaint.Dark(color, -0.1f);
				}
			}
			else if (style == BorderStyle.Inset || style == BorderStyle.WindowInset)
			{
				if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
					color1 = ControlPaint.Dark(color, 0.2f);
			}
			else if (style == BorderStyle.Outset)
			{
				if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
					color1 = ControlPaint.Dark(color, 0.2f);
			}
		}
		#endregion

		#region component tree visual utility
		/// <summary>Seeks parent designer</summary>
		/// <param name="glyph">Designer</param>
		
		public static ReportComponentDesigner GetParentDesigner(Behavior.Glyph glyph)
		{
			// Prefers the designer's own Parent and falls back to asking the IDesignerHost for the
			// designer of the component's parent item. It returns null for missing glyphs,
			// non-ReportItem components, or a parent without a ControlGlyph.
			ReportComponentDesigner parentDesigner = null;

			if (glyph == null || glyph.ComponentDesigner == null)
				return null;
			if (!(glyph.Component is PageReportModel.ReportItem reportComponent))
				return null;

			// try to get parent from the component designer then
			if ((parentDesigner = glyph.ComponentDesigner.Parent as ReportComponentDesigner) == null)
			{
				if (reportComponent.Site != null && reportComponent.Parent != null)
				{
					if (reportComponent.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host)
						parentDesigner = host.GetDesigner(reportComponent.Parent) as ReportComponentDesigner;
				}
			}

			return parentDesigner == null || parentDesigner.ControlGlyph == null ? null : parentDesigner;
		}
		/// <summary>Takes into account report component container</summary>
		/// <param name="glyph">glyph</param>
		/// <param name="parentDesigner">parent designer</param>
		
		public static Rectangle GetParentClip(Behavior.Glyph glyph, ReportComponentDesigner parentDesigner, ReportItemDesigner container)
		{
			// Starts from the parent's client area. Inside a bound container, the area is narrowed
			// to the container's outer client rectangle, except when the container is this glyph's
			// own designer and that item is protected.
			var rect = GetClientRectangle(parentDesigner);

			// if this component is inside a bound container, the clip is limited by the container's outer client area
			if (IsBound(glyph, out container))
			{
				// check if we are at least not the parent designer
				if (container != null)
					if (container != glyph.ComponentDesigner || !IsItemProtected(glyph.ComponentDesigner as ReportComponentDesigner))
						rect.Intersect(GetOuterClientRectangle(container));
			}
			return rect;
		}

		/// <summary>
		/// Produces either a clip path or a plain rectangle, never both. If the direct parent gives
		/// no path, ancestors are tried in turn using their glyph ClipBounds until one yields a
		/// path. When no path is found, the last rectangle is returned, or neither output if that
		/// rectangle is empty.
		/// </summary>
		public static void GetParentClipPath(ReportComponentDesigner parentDesigner, ReportItemDesigner container,
			Behavior.Glyph glyph, Graphics g, out System.Drawing.Drawing2D.GraphicsPath clipPath, out Rectangle? outerRect)
		{
			var clipRect = parentDesigner != null ? GetParentClip(glyph, parentDesigner, container) : new Rectangle();
			var gp = GetClipPathForDesigner(parentDesigner as ReportItemDesigner, g, clipRect);

			if (parentDesigner != null)
			{
				parentDesigner = parentDesigner.Parent;
				while (gp == null && parentDesigner != null)
				{
					var glyph2 = parentDesigner.ControlGlyph;
					if (glyph2 != null)
					{
						clipRect = glyph2.ClipBounds;
						gp = GetClipPathForDesigner(parentDesigner as ReportItemDesigner, g, clipRect);
					}

					parentDesigner = parentDesigner.Parent;
				}
			}

			if (gp == null && !clipRect.IsEmpty)
			{
				clipPath = null;
				outerRect = clipRect;
			}
			else
			{
				clipPath = gp;
				outerRect = null;
			}
		}
		/// <summary>
		/// Reports if component is/are inside some data
		/// </summary>
		/// <param name="glyph"></param>
		/// <param name="container"></param>
		/// <returns></returns>
		
		public static bool IsBound(Behavior.Glyph glyph, out ReportItemDesigner container)
		{
			container = null;

			if (glyph == null || glyph.Behavior == null)
				return false;
			// A glyph that cannot be moved marks its own ReportItemDesigner as the binding
			// container.
			if (!glyph.Behavior.CanMoveGlyph(glyph))
			{
				container = glyph.ComponentDesigner as ReportItemDesigner;
				return container != null;
			}

			// Otherwise the check climbs through ReportItemDesigner parents. It ends with false at
			// the first parent that is not a ReportItemDesigner or at the top of the tree.
			var parentDesigner = (glyph.ComponentDesigner == null) ? null : glyph.ComponentDesigner.Parent as ReportItemDesigner;
			return (parentDesigner != null) && IsBound(parentDesigner.ControlGlyph, out container);
		}
		#endregion

		#region Report Controls related helpers
		/// <summary>Some colors are converted form known colors to html codes, so we need some helper</summary>
		/// <see cref="System.Drawing.ColorTranslator.ToHtml"/>
		
		public static Color CheckKnownColors(Color color)
		{
			// Known colours are returned unchanged; any other colour is rebuilt by passing its
			// Name, prefixed with "#", to ColorTranslator.FromHtml.
			if (!color.IsKnownColor)
				color = ColorTranslator.FromHtml("#" + color.Name);
			return color;
		}
		#endregion

		#region DDR Controlls
		#region Align helper property

		/// <summary>Color of designer background when transparent</summary>
		/// <returns></returns>
		public static Color DefaultTransparentColor => Color.FromArgb(0, 254, 0);

		/// <summary>Color of designer background when DesignTransparent</summary>
		/// <returns></returns>
		public static Color DefaultDisabledBackgroundColor => Color.FromKnownColor(KnownColor.ControlLight);
		#endregion

		#region WinForms focus

		/// <summary>
		/// Checks whether the control contains focused editor (we can have multiple controls and only one editor can be focused)
		/// </summary>
		/// <param name="control"></param>
		/// <param name="location"></param>
		/// <returns></returns>
		
		public static bool ContainsFocusedEditor(Control control, Point location)
		{
			// True only when some descendant designer has exactly one child, that child is a
			// focused InPlaceEditor or TextEditor, and location lies within the designer's glyph
			// bounds.
			if (control == null || control.Controls.Count == 0)
				return false;
			if (!(control is ReportComponentDesigner designer) || designer.ControlGlyph == null)
				return false;
			// Container designers stop the search and return false without looking into their
			// children.
			if (control is IReportItemContainerDesigner)
				return false;
			if (control.Controls.Count == 1)
			{
				if (((control.Controls[0] is InPlaceEditor) || (control.Controls[0] is TextEditor)))
					if (control.Controls[0].Focused)
						if (designer.ControlGlyph.Bounds.Contains(location))
							return true;
			}
			// Children are searched recursively, so an editor nested in a child designer is still
			// found.
			foreach (Control c in control.Controls)
				if (ContainsFocusedEditor(c, location))
					return true;
			return false;
		}

		/// <summary>
		/// Checks whether the control or one of its direct children has focus
		/// </summary>
		/// <returns></returns>
		
		public static bool ContainsFocus(Control c)
		{
			// Checks only the control and its direct children, unlike HasFocusedControl, which
			// searches all depths.
			if (c == null)
				return false;
			if (c.Focused)
				return true;
			foreach (Control c2 in c.Controls)
				if (c2.Focused)
					return true;
			return false;
		}

		
		/// <summary>
		/// Depth-first search that returns the first focused control found. control is null
		/// whenever the result is false.
		/// </summary>
		public static bool HasFocusedControl(Control c, out Control control)
		{
			control = default;
			if (c == null) { return false; }
			if (c.Focused) { control = c; return true; }
			foreach (Control c2 in c.Controls)
				if (HasFocusedControl(c2, out control))
					return true;
			return false;
		}
		#endregion
		/// <summary>
		/// Each access parses a fresh empty string-typed expression, so callers never share one
		/// instance.
		/// </summary>
		private static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo EmptyExpressionString =>
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(string.Empty, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String);
		#endregion
		
		/// <summary>
		/// Null, empty, "Inherit" and any text that ColorTranslator.FromHtml rejects all become
		/// Color.Transparent, so callers never see a parse exception.
		/// </summary>
		public static Color ColorFromString(string color)
		{
			if (string.IsNullOrEmpty(color) || color == "Inherit")
				return Color.Transparent;
			try
			{
				return ColorTranslator.FromHtml(color);
			}
			catch (Exception)
			{
				return Color.Transparent;
			}
		}

		/// <summary>Checks whether the expression is empty</summary>
		
		public static bool IsEmptyExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression) =>
			expression == null || expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty) || expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("\"\"");
 
		/// <summary>
		/// Creates font from the orignal serializable report item
		/// </summary>
		/// <param name="designer"></param>
		/// <returns></returns>
		
		public static GrapeCity.ActiveReports.Drawing.FontInfo CreateFontFrodalteVikStyles(ReportComponentDesigner designer)
		{
			// Builds a FontInfo from the item's computed style by evaluating each font expression
			// through the designer's Evaluator.
			if (designer == null) { throw new ArgumentNullException("designer"); }
			var styleDesigner = designer.StyleDesigner;
			var font = styleDesigner.ComputedStyle.Font;
			var weight = designer.Evaluator.EvaluateAsString(font.FontWeight);
			var style = designer.Evaluator.EvaluateAsString(font.FontStyle);
			// TextDecoration is read from the shadow properties when present; otherwise an empty
			// expression is evaluated. decorationValue is lower-cased either way.
			var decor = designer.ShadowProperties["TextDecoration"] is var td && td != null
				? GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StylePropertyDescriptorExtensions
						.GetComputedValue(td, designer.Component) as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo
				: EmptyExpressionString;
			var decorationValue = designer.Evaluator.EvaluateAsString(decor).ToLowerInvariant();
			string family = "";
			// An empty or missing family expression falls back to DefaultFontFamily.
			if (font.FontFamily != null && font.FontFamily.Expression.Length > 0)
				family = designer.Evaluator.EvaluateAsString(font.FontFamily);

			// default values if not specified
			if (string.IsNullOrEmpty(family))
				family = DefaultFontFamily;
			// Size is parsed as a Length and converted to points. Invalid or empty lengths leave
			// 0, which the next check replaces.
			float size = 0f;
			if (font.FontSize != null && font.FontSize.Expression.Length > 0)
			{
				var l = new PageReportModel.Length(designer.Evaluator.EvaluateAsString(font.FontSize));
				if (l.IsValid && !PageReportModel.Length.Empty.Equals(l))
					size = l.ToPoints();
			}
			// Any size below 1pt, e.g. "0.5pt" or an unset size, becomes DefaultFontHeight.
			if (size < 1f) // 1pt @see http://msdn.microsoft.com/en-us/library/cc253121.aspx (. 2.2.2.11) 
				size = DefaultFontHeight;
			// The point size is scaled by the ConversionService before FontInfo is built; style,
			// weight and decoration are passed as strings.
			return new GrapeCity.ActiveReports.Drawing.FontInfo(family, designer.ConversionService.ScaleFontSize(size), style, weight, decorationValue);
		}
		#region media queries
		/// <summary>
		/// https://www.w3.org/TR/css-fonts-3/#font-weight-prop
		/// </summary>
		/// <param name="weight"></param>
		/// <returns></returns>
		public static bool IsBold(string weight)
		{
			// Null or empty weights count as not bold.
			if (string.IsNullOrEmpty(weight)) { return false; }
			var w = weight.ToLower(CultureInfo.InvariantCulture);
			// Matching ignores case. Numeric weights 600–900 and the listed keywords are bold, and
			// anything else, including "500", "normal" or unknown text, is not.
			switch (w)
			{
				case "900":
				case "800":
				case "700":
				case "600":
				case "bold":
				case "heavy":
				case "bolder":
				case "extrabold":
				case "semibold":
					return true;
				default:
					return false;
			}
		}
		#endregion
		#region WinAPI
		/// <summary>
		/// SendInput needs the INPUT layout that matches the process bitness, so the 64-bit variant
		/// is chosen for 64-bit processes.
		/// </summary>
		public static void ReSendInput(KeyEventArgs e)
		{
			if (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.Is64BitProcess())
			{
				ReSendInput64(e);
				return;
			}
			ReSendInput32(e);
		}
		/// <summary>
		/// Sends keyboard input to the process (32-bit structure layout)
		/// </summary>
		/// <param name="e"></param>
		private static void ReSendInput32(KeyEventArgs e)
		{
			// http://www.pinvoke.net/default.aspx/user32.sendinput
			var key = new NativeMethods.INPUT
			{
				type = 1,
				ki = {
					wScan = 0,
					time = 0,
					dwFlags = 0,
					dwExtraInfo = 0,
					wVk = (ushort)e.KeyCode
				}
			};
			// Type 1 marks a keyboard input, and with no flags set only a key-down is sent.
			// KeyCode omits modifier bits, so Shift or Ctrl state is not replayed, and the
			// structure size is passed as SendInput requires.
			NativeMethods.SendInput((uint)1, ref key, Marshal.SizeOf(key));
		}

		/// <summary>
		/// Sends keyboard input to the process (64-bit structure layout)
		/// </summary>
		/// <param name="e"></param>
		private static void ReSendInput64(KeyEventArgs e)
		{
			// http://www.pinvoke.net/default.aspx/user32.sendinput
			var key = new NativeMethods.INPUT64
			{
				type = 1,
				ki = {
					wScan = 0,
					time = 0,
					dwFlags = 0,
					dwExtraInfo = 0,
					wVk = (ushort)e.KeyCode
				}
			};
			// Same as the 32-bit path, but uses the INPUT64 layout so the size passed to SendInput
			// matches a 64-bit process.
			NativeMethods.SendInput((uint)1, ref key, Marshal.SizeOf(key));
		}


		/// <summary>
		/// Sends input to the control where the mouse hovers
		/// </summary>
		/// <param name="button"></param>
		/// <param name="point"></param>
		public static void ReSendInput(MouseButtons button, Point point)
		{
			// Picks the 32-bit or 64-bit overload by process bitness and passes only the button.
			if (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.Is64BitProcess())
			{
				ReSendInput64(button);
				return;
			}
			ReSendInput32(button);
		}
		#endregion
	}
}
