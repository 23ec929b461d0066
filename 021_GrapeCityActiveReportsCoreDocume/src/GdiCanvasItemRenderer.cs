/*
 * Draws a stream of canvas items (shape, clip, image, SVG, table, text and input-field items) onto
 * a System.Drawing Graphics, turning the items' inch coordinates into device units. Render is the
 * single entry point: it runs base.Render, then picks a branch by the item's runtime type. Items
 * that change pen style, colour or width only mark the cached Pen or Brush as dirty, and the next
 * draw rebuilds it from State. Origin is an inch offset added to every coordinate; a Table swaps
 * Origin, the current page and State so it can render each cell's page recursively, then puts them
 * back. Graphics must be assigned before anything is drawn, and Printing replaces the Graphics DPI
 * with a fixed 100 units per inch.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Extensions;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using BorderLine = GrapeCity.ActiveReports.Core.Document.Utility.BorderLine;
using Font = System.Drawing.Font;
using ReportFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using ReportFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
    /// <summary>
    /// Sealed renderer that takes unit conversion, State and page handling from CanvasItemRenderer
    /// and adds GDI drawing, lazy pen and brush caches and a clip stack.
    /// </summary>
    public sealed class GdiCanvasItemRenderer : CanvasItemRenderer
    {
        /// <summary>
        /// Device units per inch used in place of the Graphics DPI while printing, so 1.5 inches
        /// becomes 150 units whatever the real device resolution is.
        /// </summary>
        private const float printingDeviceXAndY = 100f;

        private Brush brush;
        private Pen pen;
        /// <summary>
        /// LIFO stack of Region objects: a ClipRect with CanvasType.Save pushes the current clip
        /// and any other ClipRect pops and restores it. A pop on an empty stack is skipped.
        /// </summary>
        private readonly Stack stkClipRegions = new Stack();
        /// <summary>
        /// Starts true so the first use of Brush builds it from State.BackColor.
        /// </summary>
        private bool brushDirty = true;
        /// <summary>
        /// Starts true so the first use of Pen builds it from State; PenStyle, ForeColor and
        /// PenWidth items set it again.
        /// </summary>
        private bool penDirty = true;
        /// <summary>
        /// Wraps the current Graphics for text rendering; it stays null until Graphics is assigned,
        /// and until then the Graphics getter returns null.
        /// </summary>
        private Text.GraphicsCache graphicsCache;
        /// <summary>
        /// Corner sizes at or below this many device units count as square corners in RoundRectEx
        /// paths.
        /// </summary>
        private const float Precision = 0.01f;
        /// <summary>
        /// Image cache keyed by ResourcedCanvasItem.InnerKey, shared with the caller that passed
        /// the dictionary in; this class adds entries but never disposes them.
        /// </summary>
        private readonly IDictionary<int, IDisposable> _resources;
        private bool _printing;

        /// <summary>
        /// Inch offset added to item positions before conversion; a Table sets it to the table's
        /// location while its cells and border lines are drawn.
        /// </summary>
        public PointF Origin = PointF.Empty;

        public GdiCanvasItemRenderer(Dictionary<int, IDisposable> resources)
        {
            // A null dictionary is rejected here, so the image cache is always available.
            _resources = resources ?? throw new ArgumentNullException("resources");
        }

        /// <summary>
        /// State.TextAngle is in tenths of a degree and its sign is flipped for RText, e.g. 900
        /// becomes -90 and 450 becomes -45.
        /// </summary>
        private int TextAngle
        {
            get
            {
                return -(int)(State.TextAngle / 10);
            }
        }

        public bool Printing
        {
            get { return _printing; }
            // Setting this rebuilds DeviceInfo at once when a Graphics exists; with no Graphics
            // yet, the Graphics setter applies the flag later.
            set
            {
                _printing = value;
                if (Graphics != null)
                {
                    // Both axes use 100 when printing, otherwise the Graphics DPI; PageScale is
                    // always taken from the Graphics.
                    DeviceInfo = new DeviceInfo(Printing ? printingDeviceXAndY : Graphics.DpiX, Printing ? printingDeviceXAndY : Graphics.DpiY, Graphics.PageScale);
                }
            }
        }

        public Graphics Graphics
        {
            get { return graphicsCache == null ? null : graphicsCache.Graphics; }
            set
            {
                if (value == null)
                {
                    // A null Graphics is refused, because the text cache and DeviceInfo both come
                    // from it.
                    throw new ArgumentNullException("value");
                }

                // Each assignment builds a new text cache for the new Graphics and recomputes
                // DeviceInfo, which respects the current Printing flag.
                graphicsCache = new Text.GraphicsCache(value);
                DeviceInfo = new DeviceInfo(Printing ? printingDeviceXAndY : value.DpiX, Printing ? printingDeviceXAndY : value.DpiY, value.PageScale);
            }
        }

        /// <summary>
        /// Lazily built stroke pen: rebuilt only when penDirty is set, with ForeColor, thickness
        /// scaled by ToDeviceThickness and dash style mapped from PenStyle. Callers that change its
        /// Alignment set it back afterwards because the same instance serves every shape.
        /// </summary>
        private Pen Pen
        {
            get
            {
                if (penDirty)
                {
                    pen = new Pen(State.ForeColor, ToDeviceThickness(State.PenThickness));
                    if (pen != null)
                        pen.DashStyle = GdiHelpers.ToPenDashStyle(State.PenStyle);

                    penDirty = false;
                }

                return pen;
            }
        }

        /// <summary>
        /// Lazily built solid fill brush from State.BackColor, rebuilt only after a BackColor item
        /// sets brushDirty.
        /// </summary>
        private Brush Brush
        {
            get
            {
                if (brushDirty)
                {
                    brush = new SolidBrush(State.BackColor);
                    brushDirty = false;
                }

                return brush;
            }
        }

        /// <summary>
        /// Scales a thickness by device resolution over 144. At 96 DPI a thickness of 3 gives 2
        /// device units, and when printing (100) it gives about 2.08. Reads graphicsCache.DpiY, so
        /// Graphics must already be set.
        /// </summary>
        private float ToDeviceThickness(float thickness)
        {
            return thickness * (Printing ? printingDeviceXAndY : graphicsCache.DpiY) / 144F;
        }

        public void Reset(Region clipRegion)
        {
            // Reset runs first, then Printing is assigned its own value only to recompute
            // DeviceInfo from the current Graphics DPI and PageScale.
            Reset();

            var scale = Printing;
            Printing = scale;

            if (graphicsCache != null && graphicsCache.Graphics != null)
            {
                try
                {
                    // A given region replaces the clip and null removes all clipping; an
                    // ArgumentException from GDI is swallowed, leaving the clip as it was.
                    if (clipRegion != null)
                    {
                        graphicsCache.Graphics.Clip = clipRegion;
                    }
                    else
                    {
                        graphicsCache.Graphics.ResetClip();
                    }
                }
                catch (ArgumentException)
                { }
            }
        }

        /// <summary>
        /// Draws text squeezed or stretched horizontally by State.ScaleX. The rectangle's X and
        /// width are divided by the factor before ScaleTransform(ScaleX, 1), so they map back onto
        /// the original area: with X=200, width 100 and ScaleX 2 the rect becomes X=100, width 50,
        /// still covering 200..300, while glyphs come out twice as wide. Left and right padding are
        /// divided too, truncated to int. A ScaleX of 1, 0 or below renders unscaled.
        /// </summary>
        private void RenderWithScale(RectangleF rect, RText rText)
        {
            if (State.ScaleX > 0 && State.ScaleX != 1)
            {
                // The transform is cloned so it can be put back after the scaled render; otherwise
                // the scale would carry over to later items.
                var gTransformBackup = Graphics.Transform.Clone();

                rect.X = rect.X / State.ScaleX;
                rect.Width /= State.ScaleX;
                Graphics.ScaleTransform(State.ScaleX, 1);
                rText.Padding = new PaddingEx((int)(rText.Padding.Left / State.ScaleX), rText.Padding.Top, (int)(rText.Padding.Right / State.ScaleX), rText.Padding.Bottom).ToGdiPadding();

                rText.Render(graphicsCache, rect);
                Graphics.Transform = gTransformBackup;
            }
            else
                rText.Render(graphicsCache, rect);
        }

        /// <summary>
        /// Renders hyperlink text. When the page's UserPreferences enable hyperlink settings, their
        /// fore and back colours replace State's. If the preferred underline differs from the
        /// font's underline flag, a copy of the font with Underline added to its style is used.
        /// Empty text draws nothing.
        /// </summary>
        private void RenderDrawTextLink(DrawTextLink canvasItem, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            if (string.IsNullOrEmpty(canvasItem.Text))
            {
                return;
            }

            // Use foreColor and backColor from <Preferences>
            var foreColor = State.ForeColor;
            var backColor = State.BackColor;
            var hyperlinkFont = State.Font;
            var userPreferences = canvasItem.Page.UserPreferences;

            if (userPreferences != null)
            {
                if (userPreferences.UseHyperLinkSettings)
                {
                    foreColor = userPreferences.HyperLinkForeColor;
                    backColor = userPreferences.HyperLinkBackColor;
                    if (userPreferences.HyperLinkUnderline != State.Font.Underline)
                    {
                        var fontStyle = ReportFontStyle.Underline | State.Font.Style;
                        hyperlinkFont = new ReportFont(State.Font, fontStyle);
                    }
                }
            }


            // The per-call font dictionary is keyed by the report font, so a given report font
            // creates only one GDI Font during a Render call; all of them are disposed when that
            // call ends.
            RText text = new RText(canvasItem.Text, fonts.GetOrAdd(hyperlinkFont, key => hyperlinkFont.ToGdi()), foreColor)
            {
                BackColor = backColor,
                Printing = Printing,
                TextAngle = TextAngle,
                VerticalText = State.VerticalText,
                WrapMode = State.WrapMode,
                Kinsoku = State.EnableKinsoku,
                Alignment = State.TextAlignment,
                TextJustify = State.TextJustify,
                VertAlignment = State.VerticalTextAlignment,
                RightToLeft = State.RightToLeft,
                CharacterSpacing = State.CharacterSpacing,
                LineSpacing = State.LineSpacing,
                Padding = State.Padding.ToGdiPadding()
            };

            // A SelectionOffset of -1 means nothing is selected; any other value sets the
            // selection range and selection colours.
            if (-1 != canvasItem.SelectionOffset)
            {
                text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
                GdiHelpers.ApplySelectionColors(State, canvasItem, text);
            }

            // RectangleF is a struct, so offsetting this copy by Origin leaves the item's own
            // bounds unchanged.
            var bounds = canvasItem.Bounds;
            bounds.Offset(Origin);

            RenderWithScale(bounds, text);
        }

        /// <summary>
        /// Renders plain text in a box that only grows to fit the measured text. Unlike the other
        /// text paths it sets no padding, back colour or vertical text and skips ScaleX handling.
        /// </summary>
        private void RenderDrawText(DrawText canvasItem, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            if (string.IsNullOrEmpty(canvasItem.Text))
            {
                return;
            }

            var bounds = canvasItem.Bounds;
            bounds.Offset(Origin);

            // MeasureString returns device pixels; dividing by DPI turns them into inches to
            // compare with bounds. E.g. a 192 px width at 96 DPI is 2 in, so a 1.5 in box widens
            // to 2 in, while a 3 in box stays 3 in.
            var textSize = Graphics.MeasureString(canvasItem.Text, fonts.GetOrAdd(State.Font, key => State.Font.ToGdi()));

            bounds.Width = Math.Max(bounds.Width, textSize.Width / Graphics.DpiX);
            bounds.Height = Math.Max(bounds.Height, textSize.Height / Graphics.DpiY);

            // Right-aligned text keeps its right edge and grows leftward: X=1, width 1.5 growing
            // to 2 moves X to 0.5.
            if (State.TextAlignment == TextAlignment.Right)
            {
                bounds.X = bounds.Right - bounds.Width;
            }

            var text = new RText(canvasItem.Text, fonts.GetOrAdd(State.Font, key => State.Font.ToGdi()), State.ForeColor)
            {
                Printing = Printing,
                TextAngle = TextAngle,
                WrapMode = State.WrapMode,
                Kinsoku = State.EnableKinsoku,
                Alignment = State.TextAlignment,
                TextJustify = State.TextJustify,
                VertAlignment = State.VerticalTextAlignment,
                RightToLeft = State.RightToLeft,
                CharacterSpacing = State.CharacterSpacing,
                LineSpacing = State.LineSpacing
            };

            if (-1 != canvasItem.SelectionOffset)
            {
                text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
                GdiHelpers.ApplySelectionColors(State, canvasItem, text);
            }

            text.Render(graphicsCache, bounds);
        }

        /// <summary>
        /// Draws a form input field: the background fill first, then the text or check mark, then
        /// the border, so the border lies on top. Other InputFieldItem kinds get only the
        /// background and border.
        /// </summary>
        private void RenderInputField(InputFieldItem inputFieldItem, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            var rc = inputFieldItem.Bounds;
            rc.Offset(Origin);

            // base.InchesToDevice is used because rc already includes Origin; the private overload
            // would add it a second time.
            var innerRect = base.InchesToDevice(rc);

            if (State.BackColor != Color.Transparent && State.BackColor != Color.Empty)
            {
                Graphics.FillRectangle(Brush, innerRect.X, innerRect.Y, innerRect.Width, innerRect.Height);
            }

            if (inputFieldItem is InputFieldTextItem inputTextItem)
            {
                RenderInputFieldTextItem(inputTextItem, rc, fonts);
            }
            else if (inputFieldItem is InputFieldCheckBoxItem inputFieldCheckBox)
            {
                RenderInputFieldCheckBoxItem(inputFieldCheckBox, innerRect);
            }
            RenderInputBorder(inputFieldItem, base.InchesToDevice(rc));
        }

        /// <summary>
        /// Renders an input field's text inside bounds given in inches. With a border, BorderWidth
        /// in points is divided by 72 to get inches and each side is inset by that much: 2 pt
        /// becomes about 0.028 in per side.
        /// </summary>
        private void RenderInputFieldTextItem(InputFieldTextItem canvasItem, RectangleF bounds, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            if (string.IsNullOrEmpty(canvasItem.Text))
            {
                return;
            }

            if (canvasItem.BorderStyle != InputBorderStyle.None)
            {
                bounds.Inflate(-canvasItem.BorderWidth / 72, -canvasItem.BorderWidth / 72);
            }

            RText text = new RText(canvasItem.Text, fonts.GetOrAdd(State.Font, key => State.Font.ToGdi()), State.ForeColor)
            {
                m_bFormatted = false,
                TextColor = State.ForeColor,
                WrapMode = State.WrapMode,
                Alignment = State.TextAlignment,
                VertAlignment = State.VerticalTextAlignment,
                Text = canvasItem.Text,
                MultiParagraphProcessing = false
            };

            RenderWithScale(bounds, text);
        }

        /// <summary>
        /// Draws a check mark only when the box is checked and the device-unit bounds can hold a
        /// CheckSize square both before and after being inset by BorderWidth.
        /// </summary>
        private void RenderInputFieldCheckBoxItem(InputFieldCheckBoxItem canvasItem, RectangleF bounds)
        {
            if (!canvasItem.Checked || bounds.Width < canvasItem.CheckSize || bounds.Height < canvasItem.CheckSize)
            {
                return;
            }

            if (canvasItem.BorderStyle != InputBorderStyle.None)
            {
                bounds.Inflate(-canvasItem.BorderWidth, -canvasItem.BorderWidth);
            }

            if (bounds.Width < canvasItem.CheckSize || bounds.Height < canvasItem.CheckSize)
            {
                return;
            }

            // Despite its name, center holds the top-left corner of a CheckSize square centred in
            // bounds.
            PointF center = default(PointF);
            center.X = bounds.Left + bounds.Width / 2 - canvasItem.CheckSize / 2;
            center.Y = bounds.Top + bounds.Height / 2 - canvasItem.CheckSize / 2;

            var halfCheckSize = canvasItem.CheckSize / 2;
            var thirdCheckSize = canvasItem.CheckSize / 3;
            var fifthCheckSize = canvasItem.CheckSize / 5;


            // The tick's three points sit inside that square. For CheckSize 30 (half 15, third 10,
            // fifth 6) they are offset (6,15), (10,24) and (24,6) from the corner: a short stroke
            // down and a long stroke up.
            PointF first = new PointF(center.X + fifthCheckSize, center.Y + canvasItem.CheckSize - halfCheckSize);
            PointF second = new PointF(center.X + thirdCheckSize, center.Y + canvasItem.CheckSize - fifthCheckSize);
            PointF third = new PointF(center.X + canvasItem.CheckSize - fifthCheckSize, center.Y + fifthCheckSize);

            using Pen pen = new Pen(State.ForeColor, State.PenThickness);
            Graphics.DrawLine(pen, first, second);
            Graphics.DrawLine(pen, second, third);
        }

        private void RenderInputBorder(InputFieldItem inputFieldItem, RectangleF bounds)
        {
            // The border is drawn only when a style is set, the width is non-zero and the colour
            // is neither Transparent nor Empty.
            if (inputFieldItem.BorderStyle != InputBorderStyle.None && inputFieldItem.BorderWidth != 0 && inputFieldItem.BorderColor != Color.Transparent && inputFieldItem.BorderColor != Color.Empty)
            {
                // BorderWidth is in points: divided by 72 and multiplied by DeviceInfo.DpiX, so
                // 1.5 pt at 96 DPI gives a 2 px pen, or about 2.08 when printing at 100.
                Pen pen = new Pen(inputFieldItem.BorderColor, inputFieldItem.BorderWidth / 72 * DeviceInfo.DpiX) { DashStyle = inputFieldItem.BorderStyle.ToDashStyle() };
                // The rectangle snaps to whole pixels inside the float bounds: (10.4, 5.2, 50.9,
                // 20.7) becomes (11, 6, 50, 20).
                Rectangle r = new Rectangle(Point.Ceiling(bounds.Location), Size.Truncate(bounds.Size));
                Graphics.DrawRectangle(pen, r);
            }
        }

        /// <summary>
        /// Renders the main text item type. It chooses an auto-fitting RText when the
        /// ClearTypeGridFit bit of the rendering hint is set and the text is not rotated, otherwise
        /// a plain RText or one with State's tab stops when any exist. The auto-fit variant takes
        /// no tab stops.
        /// </summary>
        private void RenderDrawText2(DrawText2 canvasItem, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            if (string.IsNullOrEmpty(canvasItem.Text))
            {
                return;
            }

            var font = fonts.GetOrAdd(State.Font, key => State.Font.ToGdi());

            RText text = ((State.TextRenderingHint & TextRenderingHint.CClearTypeGridFit) != 0 && 0 == State.TextAngle) ?
                new RTextWithAutoFit(canvasItem.Text, font, State.ForeColor) :
                (State.TabStops == null || 0 == State.TabStops.Length ?
                    new RText(canvasItem.Text, font, State.ForeColor) :
                    new RText(canvasItem.Text, font, State.ForeColor, State.TabStops.Select(t => new RText.TabStop(t.Position, (RText.TabType)(byte)t.Type, t.Leading)))
                );

            // One-shot height measurement: the flag is cleared so later renders of the same item
            // skip it. The item's height can only grow to the paragraph height at its current
            // width, and this happens before Bounds is read below. The runs are cleared so the
            // text is laid out again with the full property set that follows.
            if (canvasItem.MeasureTextHeight)
            {
                canvasItem.MeasureTextHeight = false;
                text.TextAngle = TextAngle;
                text.WrapMode = State.WrapMode;
                text.Kinsoku = State.EnableKinsoku;
                text.Alignment = State.TextAlignment;
                text.VertAlignment = State.VerticalTextAlignment;
                text.TextJustify = State.TextJustify;
                text.CharacterSpacing = State.CharacterSpacing;
                text.LineSpacing = State.LineSpacing;
                text.Padding = State.Padding.ToGdiPadding();
                var size = text.GetParagraphSize(graphicsCache, canvasItem.Width);
                canvasItem.Height = Math.Max(size.Height, canvasItem.Height);
                text.ClearRuns();
            }

            var bounds = canvasItem.Bounds;
            bounds.Offset(Origin);

            // Every property is assigned again after the optional measurement, so both paths
            // render with the same settings, including the font and text.
            text.m_bFormatted = false;
            text.Font = font;
            text.TextColor = State.ForeColor;
            text.Printing = Printing;
            text.TextAngle = TextAngle;
            text.WrapMode = State.WrapMode;
            text.Kinsoku = State.EnableKinsoku;
            text.VerticalText = State.VerticalText;
            text.Alignment = State.TextAlignment;
            text.TextJustify = State.TextJustify;
            text.VertAlignment = State.VerticalTextAlignment;
            text.Text = canvasItem.Text;
            text.RightToLeft = State.RightToLeft;
            text.CharacterSpacing = State.CharacterSpacing;
            text.LineSpacing = State.LineSpacing;
            text.Padding = State.Padding.ToGdiPadding();

            if (-1 != canvasItem.SelectionOffset)
            {
                text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
                GdiHelpers.ApplySelectionColors(State, canvasItem, text);
            }

            // Multi-paragraph processing is turned off here and in input-field text, then the text
            // goes through the ScaleX-aware path.
            text.MultiParagraphProcessing = false;

            RenderWithScale(bounds, text);
        }

        /// <summary>
        /// TextOut gives only a start point, so the text gets a 10000 by 10000 inch box, in effect
        /// unbounded to the right and downward. A selection range is set without selection colours,
        /// and ScaleX is not applied.
        /// </summary>
        private void RenderTextOut(TextOut canvasItem, ConcurrentDictionary<ReportFont, Font> fonts)
        {
            if (string.IsNullOrEmpty(canvasItem.Text))
            {
                return;
            }

            var bounds = new RectangleF(canvasItem.X, canvasItem.Y, 10000, 10000);
            bounds.Offset(Origin);

            RText text = new RText(canvasItem.Text, fonts.GetOrAdd(State.Font, key => State.Font.ToGdi()), State.ForeColor)
            {
                m_bFormatted = false,
                Printing = Printing,
                TextAngle = TextAngle,
                WrapMode = State.WrapMode,
                Kinsoku = State.EnableKinsoku,
                Alignment = State.TextAlignment,
                VertAlignment = State.VerticalTextAlignment,
                RightToLeft = State.RightToLeft
            };

            if (-1 != canvasItem.SelectionOffset)
            {
                text.Selection = new RText.SelectionRange(canvasItem.SelectionOffset, canvasItem.SelectionLength);
            }

            text.Render(graphicsCache, bounds);
        }

        /// <summary>
        /// These overloads add Origin before the base conversion. The shape, image and clip
        /// branches of Render use them, so those bounds are relative to Origin.
        /// </summary>
        private RectangleF InchesToDevice(RectangleF value)
        {
            value.Offset(Origin);
            return base.InchesToDevice(value);
        }

        private PointF InchesToDevice(PointF value)
        {
            return base.InchesToDevice(new PointF(value.X + Origin.X, value.Y + Origin.Y));
        }

        public override void Render(CanvasItem item)
        {
            // base.Render runs before this method reads State or dispatches on the item.
            base.Render(item);
            // Fonts created while rendering this one item are collected here and disposed at the
            // end of the call; nested Render calls from a Table use their own dictionaries.
            var fonts = new ConcurrentDictionary<ReportFont, Font>();

            if (item is ResetContext)
            {
                // A ResetContext item resets the renderer and removes all clipping.
                Reset(null);
            }
            else if (item is PenStyle)
            {
                // Style items only mark the cached pen or brush dirty; it is rebuilt from State on
                // its next use.
                penDirty = true;
            }
            else if (item is ForeColor)
            {
                penDirty = true;
            }
            else if (item is BackColor)
            {
                brushDirty = true;
            }
            else if (item is PenWidth)
            {
                penDirty = true;
            }
            else if (item is IntersectClip intersectClip && intersectClip != null)
            {
                // IntersectClip can only narrow the clip; only a ClipRect restore or a reset
                // widens it again.
                var rcIntersect = InchesToDevice(intersectClip.Bounds);
                Graphics.IntersectClip(rcIntersect);
            }
            else if (item is Ellipse ellipse && ellipse != null)
            {
                var innerRect = InchesToDevice(ellipse.Bounds);

                // The fill is drawn before the outline so the outline lies on top of it.
                if (!State.BackStyleTransparent)
                {
                    Graphics.FillEllipse(Brush, innerRect.X, innerRect.Y, innerRect.Width, innerRect.Height);
                }

                if (!State.PenStyleTransparent)
                {
                    // Inset alignment keeps the stroke inside the ellipse bounds. It is set back
                    // to Center because the same Pen draws lines and other shapes.
                    Pen.Alignment = PenAlignment.Inset;
                    Graphics.DrawEllipse(Pen, innerRect.X, innerRect.Y, innerRect.Width, innerRect.Height);
                    Pen.Alignment = PenAlignment.Center;
                }
            }
            else if (item is RoundRect roundRect && roundRect != null)
            {
                var rcRect = InchesToDevice(roundRect.Bounds);
                // R1 and R2 give the width and height of the corner ellipses in inches. Each is
                // clamped to the rectangle's size, and only when both are zero is a plain
                // rectangle drawn.
                var sizeCorner = base.InchesToDevice(new SizeF(roundRect.R1, roundRect.R2));

                if (rcRect.Width < sizeCorner.Width)
                {
                    sizeCorner.Width = rcRect.Width;
                }

                if (rcRect.Height < sizeCorner.Height)
                {
                    sizeCorner.Height = rcRect.Height;
                }

                if (sizeCorner.IsEmpty)
                {
                    if (!State.BackStyleTransparent)
                    {
                        Graphics.FillRectangle(Brush, rcRect.X, rcRect.Y, rcRect.Width, rcRect.Height);
                    }

                    if (!State.PenStyleTransparent)
                    {
                        Pen.Alignment = PenAlignment.Inset;
                        Graphics.DrawRectangle(Pen, rcRect.X, rcRect.Y, rcRect.Width, rcRect.Height);
                        Pen.Alignment = PenAlignment.Center;
                    }
                }
                else
                {
                    using var gp = new GraphicsPath();
                    gp.StartFigure();
                    // Four quarter arcs go clockwise from the top-right corner (270, 0, 90 and 180
                    // degrees); the path joins arc ends with straight edges and CloseFigure adds
                    // the last top edge.
                    gp.AddArc(rcRect.Right - sizeCorner.Width, rcRect.Top, sizeCorner.Width, sizeCorner.Height, 270, 90);
                    gp.AddArc(rcRect.Right - sizeCorner.Width, rcRect.Bottom - sizeCorner.Height, sizeCorner.Width, sizeCorner.Height, 360, 90);
                    gp.AddArc(rcRect.Left, rcRect.Bottom - sizeCorner.Height, sizeCorner.Width, sizeCorner.Height, 90, 90);
                    gp.AddArc(rcRect.Left, rcRect.Top, sizeCorner.Width, sizeCorner.Height, 180, 90);
                    gp.CloseFigure();

                    if (!State.BackStyleTransparent)
                    {
                        Graphics.FillPath(Brush, gp);
                    }

                    if (!State.PenStyleTransparent)
                    {
                        Pen.Alignment = PenAlignment.Inset;
                        Graphics.DrawPath(Pen, gp);
                        Pen.Alignment = PenAlignment.Center;
                    }

                    gp.Dispose();
                }
            }
            else if (item is RoundRectEx roundRectEx && roundRectEx != null)
            {
                var rcRect = InchesToDevice(roundRectEx.Bounds);
                var sizeTopLeftCorner = base.InchesToDevice(new SizeF(roundRectEx.TopLeftCornerWidth, roundRectEx.TopLeftCornerHeight));
                var sizeBottomLeftCorner = base.InchesToDevice(new SizeF(roundRectEx.BottomLeftCornerWidth, roundRectEx.BottomLeftCornerHeight));
                var sizeTopRightCorner = base.InchesToDevice(new SizeF(roundRectEx.TopRightCornerWidth, roundRectEx.TopRigthCornerHeight));
                var sizeBottomRightCorner = base.InchesToDevice(new SizeF(roundRectEx.BottomRightCornerWidth, roundRectEx.BottomRightCornerHeight));
                // Each corner is clamped to the rectangle's size on its own, so corners of
                // different sizes stay independent.
                sizeTopLeftCorner.Width = Math.Min(sizeTopLeftCorner.Width, rcRect.Width);
                sizeTopLeftCorner.Height = Math.Min(sizeTopLeftCorner.Height, rcRect.Height);
                sizeBottomLeftCorner.Width = Math.Min(sizeBottomLeftCorner.Width, rcRect.Width);
                sizeBottomLeftCorner.Height = Math.Min(sizeBottomLeftCorner.Height, rcRect.Height);
                sizeTopRightCorner.Width = Math.Min(sizeTopRightCorner.Width, rcRect.Width);
                sizeTopRightCorner.Height = Math.Min(sizeTopRightCorner.Height, rcRect.Height);
                sizeBottomRightCorner.Width = Math.Min(sizeBottomRightCorner.Width, rcRect.Width);
                sizeBottomRightCorner.Height = Math.Min(sizeBottomRightCorner.Height, rcRect.Height);


                // A plain rectangle is drawn only when all four corner sizes are zero; otherwise a
                // path is built corner by corner.
                if (sizeTopLeftCorner.IsEmpty && sizeBottomLeftCorner.IsEmpty && sizeTopRightCorner.IsEmpty && sizeBottomRightCorner.IsEmpty)
                {
                    if (!State.BackStyleTransparent)
                    {
                        Graphics.FillRectangle(Brush, rcRect.X, rcRect.Y, rcRect.Width, rcRect.Height);
                    }

                    if (!State.PenStyleTransparent)
                    {
                        Pen.Alignment = PenAlignment.Inset;
                        Graphics.DrawRectangle(Pen, rcRect.X, rcRect.Y, rcRect.Width, rcRect.Height);
                        Pen.Alignment = PenAlignment.Center;
                    }
                }
                else
                {
                    using var gp = new GraphicsPath();
                    gp.StartFigure();
                    // A corner at or below Precision in either direction gets a zero-length line
                    // at the exact corner point instead of an arc. The path still passes through
                    // that corner, so the neighbouring edges meet at a square angle: a top-right
                    // corner of 0.005 by 20 is drawn square.
                    if (sizeTopRightCorner.Width > Precision && sizeTopRightCorner.Height > Precision)
                        gp.AddArc(rcRect.Right - sizeTopRightCorner.Width, rcRect.Top, sizeTopRightCorner.Width, sizeTopRightCorner.Height, 270, 90);
                    else
                        gp.AddLine(rcRect.Right, rcRect.Top, rcRect.Right, rcRect.Top);
                    if (sizeBottomRightCorner.Width > Precision && sizeBottomRightCorner.Height > Precision)
                        gp.AddArc(rcRect.Right - sizeBottomRightCorner.Width, rcRect.Bottom - sizeBottomRightCorner.Height, sizeBottomRightCorner.Width, sizeBottomRightCorner.Height, 360, 90);
                    else
                        gp.AddLine(rcRect.Right, rcRect.Bottom, rcRect.Right, rcRect.Bottom);
                    if (sizeBottomLeftCorner.Width > Precision && sizeBottomLeftCorner.Height > Precision)
                        gp.AddArc(rcRect.Left, rcRect.Bottom - sizeBottomLeftCorner.Height, sizeBottomLeftCorner.Width, sizeBottomLeftCorner.Height, 90, 90);
                    else
                        gp.AddLine(rcRect.Left, rcRect.Bottom, rcRect.Left, rcRect.Bottom);
                    if (sizeTopLeftCorner.Width > Precision && sizeTopLeftCorner.Height > Precision)
                        gp.AddArc(rcRect.Left, rcRect.Top, sizeTopLeftCorner.Width, sizeTopLeftCorner.Height, 180, 90);
                    else
                        gp.AddLine(rcRect.Left, rcRect.Top, rcRect.Left, rcRect.Top);
                    gp.CloseFigure();

                    if (!State.BackStyleTransparent)
                    {
                        Graphics.FillPath(Brush, gp);
                    }

                    if (!State.PenStyleTransparent)
                    {
                        Pen.Alignment = PenAlignment.Inset;
                        Graphics.DrawPath(Pen, gp);
                        Pen.Alignment = PenAlignment.Center;
                    }

                    gp.Dispose();
                }
            }
            else if (item is ClipRect clipRect && clipRect != null)
            {
                // Graphics.Clip returns a copy of the clip region, so the pushed region is not
                // changed by later IntersectClip calls. Any ClipRect not of type Save restores the
                // most recent saved clip in full.
                if (CanvasType.Save == item.Type)
                {
                    Region region = Graphics.Clip;
                    stkClipRegions.Push(region);
                }
                else if (stkClipRegions.Count > 0)
                {
                    Region region = (Region)stkClipRegions.Pop();
                    Graphics.SetClip(region, CombineMode.Replace);
                }
            }
            else if (item is Rect rect && rect != null)
            {
                var innerRect = InchesToDevice(rect.Bounds);

                if (!State.BackStyleTransparent)
                {
                    Graphics.FillRectangle(Brush, innerRect);
                }

                if (!State.PenStyleTransparent)
                {
                    // Unlike Ellipse and RoundRect, plain Rect strokes are centred on the edge,
                    // half inside and half outside the bounds.
                    Pen.Alignment = PenAlignment.Center;
                    Graphics.DrawRectangle(Pen, innerRect.X, innerRect.Y, innerRect.Width, innerRect.Height);
                    Pen.Alignment = PenAlignment.Center;
                }
            }
            else if (item is ResourcedCanvasItem resourcedCanvasItem && resourcedCanvasItem != null)
            {
                // Images are loaded once per InnerKey and cached in the shared dictionary. A load
                // that returns null is stored too, so later items with that key read null from the
                // cache and are skipped without another load.
                Image image = null;
                if (_resources != null)
                {
                    if (!_resources.TryGetValue(resourcedCanvasItem.InnerKey, out var resource))
                    {
                        image = ImageUtils.LoadImage(resourcedCanvasItem);
                        _resources[resourcedCanvasItem.InnerKey] = image;
                    }
                    else
                    {
                        image = (Image)resource;
                    }
                }
                else
                {
                    image = ImageUtils.LoadImage(resourcedCanvasItem);
                }

                if (image == null)
                {
                    // Returning here skips the font cleanup at the end, which holds nothing in
                    // this branch.
                    return;
                }

                Graphics.DrawImage(image, InchesToDevice(resourcedCanvasItem.Bounds));
            }
            else if (item is LineItem line && line != null)
            {
                // Lines are stroked only; with a transparent pen nothing is drawn.
                if (State.PenStyleTransparent)
                {
                    return;
                }

                var point1 = InchesToDevice(new PointF(line.X1, line.Y1));
                var point2 = InchesToDevice(new PointF(line.X2, line.Y2));
                Graphics.DrawLine(Pen, point1, point2);
            }
            else if (item is BorderItem borderItem && borderItem != null)
            {
                // Border bounds stay in inches, offset by Origin; BorderRenderer gets the four
                // side widths and the Printing flag to do its own conversion.
                var borderBounds = borderItem.Bounds;
                borderBounds.Offset(Origin);
                BorderRenderer.Render(borderItem.InternalBorder,
                    Graphics,
                    borderBounds,
                    borderItem.TopBorderWidth,
                    borderItem.LeftBorderWidth,
                    borderItem.BottomBorderWidth,
                    borderItem.RightBorderWidth,
                    Printing);
            }
            else if (item is FillRect fillRect && fillRect != null)
            {
                Graphics.FillRectangle(Brush, InchesToDevice(fillRect.Bounds));
            }
            else if (item is SVG svg && svg != null)
            {
                // SVG is rasterised at 96 pixels per inch into a transparent bitmap, truncating
                // the size: 2 by 1 inches gives 192 by 96 pixels. The result is saved as PNG into
                // memory and read back as a GDI Image.
                MemoryStream stream = new MemoryStream();
                using (var image = new GcBitmap((int)(svg.Bounds.Width * 96), (int)(svg.Bounds.Height * 96), false))
                {
                    image.ApplyLicenseKey("YOUR_LICENSE_KEY");
                    var dest = new RectangleF(0, 0, image.Width, image.Height);
                    using (var graphics = image.CreateGraphics(Color.Transparent))
                    {
                        using (GcSvgDocument document = GcSvgDocument.FromString(svg.SvgData))
                        {
                            graphics.DrawSvg(document, dest);
                        }
                    }
                    image.SaveAsPng(stream);
                }
                // The stream is rewound so Image.FromStream reads the PNG from its start.
                stream.Position = 0;

                var svgBounds = InchesToDevice(svg.Bounds);


                // The three destination points are the upper-left, upper-right and lower-left
                // corners of the device bounds; the whole source image is stretched to fill them.
                using (Image img = Image.FromStream(stream))
                    Graphics.DrawImage(img, new PointF[] { new PointF(svgBounds.X, svgBounds.Y), new PointF(svgBounds.X + svgBounds.Width, svgBounds.Y), new PointF(svgBounds.X, svgBounds.Y + svgBounds.Height) }, new RectangleF(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            }
            else if (item is Table table && table != null)
            {
                // Renders a table: each visible cell's page is drawn through recursive Render
                // calls, then the table's border lines go on top. Origin and the Graphics state
                // are saved first and restored in the outer finally, so cell and border
                // coordinates are relative to the table's location only while the table is drawn.
                var origin = Origin;
                GraphicsState state = Graphics.Save();
                try
                {
                    Origin = table.Bounds.Location;

                    var rows = table.Rows;
                    var rowCount = rows.Count;
                    for (var i = 0; i < rowCount; i++)
                    {
                        var row = rows[i];
                        // Each cell page gets this page's UserPreferences, so hyperlinks inside
                        // cells follow the same settings that RenderDrawTextLink reads from the
                        // item's page.
                        foreach (PageCell cell in row.Cells)
                        {
                            cell.Page.UserPreferences = Page.UserPreferences;
                        }
                        var cells = row.Cells;
                        var cellCount = cells.Count;
                        for (var j = 0; j < cellCount; j++)
                        {
                            // Entries that are not PageCell instances and hidden cells are
                            // skipped.
                            if (!(cells[j] is PageCell cell))
                            {
                                continue;
                            }

                            if (!cell.Visible)
                            {
                                continue;
                            }

                            // Despite its name, this holds the current Page, which is begun again
                            // after the cell so rendering continues on the outer page.
                            var userPreferences = Page;
                            // Each cell is isolated: the Graphics state and a clone of State are
                            // saved, the outer page is ended and the cell page begun, and all its
                            // items render recursively, nested tables included. The finally block
                            // restores all three even if a cell item throws.
                            GraphicsState cellState = Graphics.Save();
                            RenderState renderState = State.Clone();
                            try
                            {
                                EndPage();
                                BeginPage(cell.Page);
                                foreach (var canvasItem in cell.Page.CanvasItems)
                                {
                                    Render(canvasItem);
                                }
                                EndPage();
                            }
                            finally
                            {
                                Graphics.Restore(cellState);
                                BeginPage(userPreferences);
                                State = renderState;
                            }
                        }
                    }

                    var dpiX = Graphics.DpiX;
                    var dpiY = Graphics.DpiY;
                    var point1 = PointF.Empty;
                    var point2 = PointF.Empty;
                    // Border line coordinates are inches relative to Origin, scaled by 100 when
                    // printing or by the Graphics DPI otherwise, without going through
                    // InchesToDevice. E.g. a start of (0.5, 0.25) with Origin (1, 2) at 96 DPI
                    // gives (48+96, 24+192) = (144, 216).
                    var offsetX = Origin.X * (_printing ? printingDeviceXAndY : dpiX);
                    var offsetY = Origin.Y * (_printing ? printingDeviceXAndY : dpiY);
                    using Pen p = new Pen(Color.Black);
                    SmoothingMode saveMode = Graphics.SmoothingMode;
                    try
                    {
                        // Square caps extend each line end by half the pen width, so borders that
                        // meet at a corner join without a notch.
                        p.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);
                        // High-quality smoothing is used only for the border lines; the previous
                        // mode is restored in the finally block.
                        Graphics.SmoothingMode = SmoothingMode.HighQuality;
                        ArrayList borderLines = table.BorderLines;
                        int borderLineCount = borderLines.Count;
                        for (var i = 0; i < borderLineCount; i++)
                        {
                            var borderLine = borderLines[i] as BorderLine;
                            point1.X = borderLine.StartPoint.X * (_printing ? printingDeviceXAndY : dpiX);
                            point1.Y = borderLine.StartPoint.Y * (_printing ? printingDeviceXAndY : dpiY);
                            point1.X += offsetX;
                            point1.Y += offsetY;
                            point2.X = borderLine.EndPoint.X * (_printing ? printingDeviceXAndY : dpiX);
                            point2.Y = borderLine.EndPoint.Y * (_printing ? printingDeviceXAndY : dpiY);
                            point2.X += offsetX;
                            point2.Y += offsetY;

                            p.Color = borderLine.Color;
                            // Line thickness is in inches and uses the horizontal DPI for every
                            // line: 0.01 in at 96 DPI gives a 0.96 px pen.
                            p.Width = borderLine.Thickness * (_printing ? printingDeviceXAndY : dpiX);
                            p.DashStyle = borderLine.Style.ToGdi();
                            Graphics.DrawLine(p, point1, point2);
                        }
                    }
                    finally
                    {
                        Graphics.SmoothingMode = saveMode;
                        p.Dispose();
                    }
                }
                finally
                {
                    Origin = origin;
                    Graphics.Restore(state);
                }
            }
            else if (item is DrawText2 drawText2)
            {
                // The type tests in this chain run in order and the first match wins, so only one
                // branch handles each item.
                RenderDrawText2(drawText2, fonts);
            }
            else if (item is InputFieldItem inputField)
            {
                RenderInputField(inputField, fonts);
            }
            else if (item is DrawTextLink drawTextLink)
            {
                RenderDrawTextLink(drawTextLink, fonts);
            }
            else if (item is DrawText drawText)
            {
                RenderDrawText(drawText, fonts);
            }
            else if (item is TextOut textOut)
            {
                RenderTextOut(textOut, fonts);
            }
            // Disposes every GDI Font created for this item; the Render calls made for table cells
            // have already cleaned up their own fonts.
            foreach (var font in fonts.Values)
            {
                font.Dispose();
            }
        }
    }
}
