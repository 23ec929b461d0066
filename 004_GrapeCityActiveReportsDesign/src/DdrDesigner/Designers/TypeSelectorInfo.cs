/*
 * Lays out and paints a grid of selectable types on the designer surface, each shown as an image
 * with a caption under a common title, and maps mouse points back to the chosen type.
 * TypeSelectorGlyph owns a TypeSelectorInfo built from the designer and a list of TypeInfo items.
 * On paint, the glyph re-runs the layout whenever its bounds have changed, then draws the
 * background, borders, title and each item. TypeSelectorInfo.Layout measures the title, sizes one
 * cell from the first item, finds a row and column count that fits and gives each item its cell
 * through TypeInfo.Layout. Hit testing reads the rectangles from the last layout.
 */
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class TypeSelectorInfo
    {
        /// <summary>
        /// Pixel spacing used both for the cell size in Layout and for the positions set in
        /// TypeInfo.Layout, so changing one value shifts both.
        /// </summary>
        internal static readonly float SpaceBetweenImageAndText = 5f;
        internal static readonly float RightAndLeftImageMargin = 10f;
        internal static readonly float TopAndBottomMargin = 5f;

        private readonly string _text;
        private RectangleF _textArea;

        private readonly ReportComponentDesigner _designer;
        private static Font _titleFont;
        private static Font _chartTypeFont;
        private readonly List<TypeInfo> _typeInfos = new List<TypeInfo>();

        public TypeSelectorInfo(ReportComponentDesigner designer, List<TypeInfo> typeInfos)
        {
            _designer = designer;
            _text = Resources.CommonResources.ChartSelectorTitle;
            _typeInfos = typeInfos;
        }

        /// <summary>
        /// Reserves the top of area for the title at its measured height and lays out the items in
        /// what remains. It needs at least one item, because the cell size comes from the first
        /// one.
        /// </summary>
        public void Layout(RectangleF area)
        {
            using var graphics = _designer.CreateGraphics();
            _textArea = area;
            var descriptionTextArea = graphics.MeasureString(_text, TitleFont, area.Size);
            _textArea.Height = descriptionTextArea.Height;
            area.Height -= descriptionTextArea.Height;
            area.Y += descriptionTextArea.Height;

            // Every cell takes the first item's size: its image plus caption height, 10 wider on
            // each side, and 5 taller above, below and between image and caption. A 48x48 image
            // with a 13-high caption gives a 68x76 cell.
            var firstItem = _typeInfos[0];
            var imageSize = new SizeF(firstItem.Image.Width, firstItem.Image.Height);
            imageSize.Height += graphics.MeasureString(firstItem.Text, ChartTypeFont, area.Size).Height;
            imageSize.Width += RightAndLeftImageMargin * 2;
            imageSize.Height += TopAndBottomMargin * 2 + SpaceBetweenImageAndText;
            var layout = GetLayoutAreas(area, imageSize, _typeInfos.Count);
            // An empty result means no grid fits, so Paint skips the title and items and HitTest
            // returns null.
            HasTypesToRender = layout.Length != 0;
            for (var i = 0; i < layout.Length; i++)
            {
                _typeInfos[i].Layout(layout[i], graphics);
            }
            if (layout.Length != 0)
            {
                // Moves the title so it ends 5 above the first cell, which sits lower once the
                // grid is centered vertically in the free space.
                _textArea.Y = layout[0].Top - (_textArea.Height + SpaceBetweenImageAndText);
            }
        }

        /// <summary>
        /// Starts from a near-square grid and returns cells for the first row and column count
        /// whose full size fits area, or an empty array if none fits.
        /// </summary>
        private static RectangleF[] GetLayoutAreas(RectangleF area, SizeF size, int count)
        {
            // Initial guess: floor(sqrt(count)) rows of count/rows columns, plus one row for any
            // remainder. For 5 items this is 2 rows of 2 with remainder 1, so 3 rows by 2 columns.
            var rows = (int)Math.Sqrt(count);
            int rem;
            var columns = Math.DivRem(count, rows, out rem);
            if (rem > 0)
            {
                rows++;
            }

            if (area.Width >= size.Width * columns && area.Height >= size.Height * rows)
            {
                return CalculateLayoutAreas(count, rows, columns, area, size);
            }

            // Tries fewer rows next, rounding columns up so rows*columns still covers count; for 5
            // items that is 2x3, then 1x5.
            var nextRows = rows;
            while ((rows = rows - 1) > 0)
            {
                columns = Math.DivRem(count, rows, out rem);
                if (rem > 0)
                {
                    columns++;
                }

                if (area.Width >= size.Width * columns && area.Height >= size.Height * rows)
                {
                    return CalculateLayoutAreas(count, rows, columns, area, size);
                }
            }

            // Then tries more rows than the initial guess, down to one item per row; for 5 items
            // that is 4x2, then 5x1.
            rows = nextRows;
            while ((rows = rows + 1) <= count)
            {
                columns = Math.DivRem(count, rows, out rem);
                if (rem > 0)
                {
                    columns++;
                }

                if (area.Width >= size.Width * columns && area.Height >= size.Height * rows)
                {
                    return CalculateLayoutAreas(count, rows, columns, area, size);
                }
            }

            return new RectangleF[0];
        }

        /// <summary>
        /// Centers the whole grid in area, puts the count % columns leftover items in row 0
        /// centered, and fills full rows below. Returns exactly count rectangles, in item order.
        /// </summary>
        private static RectangleF[] CalculateLayoutAreas(int count, int rows, int columns, RectangleF area, SizeF size)
        {
            int rem;
            Math.DivRem(count, columns, out rem);
            var left = area.Left + (area.Width - size.Width * columns) / 2;//Оффсет по ширине
            var top = area.Top + (area.Height - size.Height * rows) / 2;//Оффсет по высоте
            int i = 0;
            var layoutAreas = new RectangleF[count];
            // Half the empty slots of the top row, in cell widths: 5 items in 3 columns leave 2 on
            // top, so mod is 0.5 and they sit at left + 0.5w and left + 1.5w.
            float mod = (columns - rem) / 2.0f;
            for (int r = 0; r < rem; r++, i++)
            {
                layoutAreas[i] = new RectangleF(left + (r + mod) * size.Width, top, size.Width, size.Height);
            }

            // Full rows start at row 0 when there is no remainder, otherwise at row 1. The break
            // and the i < count test stop once every item has a cell, so extra rows of a taller
            // grid stay empty.
            for (var r = rem == 0 ? 0 : 1; r < rows && i < count; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    layoutAreas[i++] = new RectangleF(left + c * size.Width, top + r * size.Height, size.Width, size.Height);
                    if (i >= count)
                        break;
                }
            }

            return layoutAreas;
        }

        /// <summary>
        /// Returns the first item whose image or caption rectangle contains location, or null when
        /// nothing was laid out or no item is hit.
        /// </summary>
        public TypeInfo HitTest(PointF location)
        {
            if (!HasTypesToRender)
            {
                return null;
            }

            foreach (var item in _typeInfos)
            {
                if (item.ImageArea.Contains(location) || item.TextArea.Contains(location))
                {
                    return item;
                }
            }
            return null;
        }

        public IEnumerable TypeInfos => _typeInfos;

        public string Text => _text;

        public RectangleF TextArea => _textArea;
        public bool HasTypesToRender { get; private set; }
        /// <summary>
        /// Both fonts are created on first use and shared by all instances: the title at 12 point
        /// bold, captions at 8 point, in the family named by the resource.
        /// </summary>
        public static Font TitleFont => _titleFont ?? (_titleFont = new Font(Resources.CommonResources.TypeSelectorLabelsFont, 12, FontStyle.Bold));
        public static Font ChartTypeFont => _chartTypeFont ?? (_chartTypeFont = new Font(Resources.CommonResources.TypeSelectorLabelsFont, 8));

        public static Brush BackgroundColorBrush => Brushes.AliceBlue;
        public static Brush ForeColorBrush => Brushes.Black;
    }

    internal sealed class TypeInfo
    {
        private RectangleF _textArea;
        private RectangleF _imageArea;

        /// <summary>
        /// The image rectangle takes the image size, and the caption width is the image width plus
        /// both side margins, which matches the cell width computed in TypeSelectorInfo.Layout.
        /// </summary>
        public TypeInfo(string text, Image image, Enum type, Enum subtype)
        {
            _imageArea.Height = image.Height;
            _imageArea.Width = image.Width;
            _textArea.Width = image.Width + TypeSelectorInfo.RightAndLeftImageMargin * 2;
            Image = image;
            Text = text;
            Type = type;
            Subtype = subtype;
        }

        public string Text { get; }

        public RectangleF TextArea => _textArea;

        public Image Image { get; }

        public RectangleF ImageArea => _imageArea;

        public Enum Type { get; }

        public Enum Subtype { get; }

        /// <summary>
        /// Centers the image horizontally, 5 below the cell top, and places the caption across the
        /// full cell width at area.Y + image height + 5. The caption height is re-measured within
        /// the cell size.
        /// </summary>
        public void Layout(RectangleF area, Graphics graphics)
        {
            _imageArea = new RectangleF(new PointF(area.X + (area.Width - Image.Width) / 2,
                area.Y + TypeSelectorInfo.TopAndBottomMargin),
                _imageArea.Size);
            _textArea = new RectangleF(new PointF(area.X, area.Y + Image.Height + TypeSelectorInfo.SpaceBetweenImageAndText), _textArea.Size);
            _textArea = new RectangleF(_textArea.Left, _textArea.Top, _textArea.Width,
                graphics.MeasureString(Text, TypeSelectorInfo.ChartTypeFont, area.Size).Height);
        }
    }

    internal sealed partial class TypeSelectorGlyph : ControlBodyGlyph
    {
        private readonly ReportComponentDesigner _designer;
        private readonly TypeSelectorInfo _typeSelectorInfo;
        private RectangleF _lastBoundsLayout;
        private readonly Behavior.Behavior _behavior;

        public override Behavior.Behavior Behavior => _behavior;

        internal override bool CanBeTransparent => false;

        public TypeSelectorGlyph(ReportComponentDesigner designer, Behavior.Behavior behavior, List<TypeInfo> typeInfos)
            : base(designer.BehaviorService, designer, null)
        {
            _designer = designer;
            _typeSelectorInfo = new TypeSelectorInfo(designer, typeInfos);
            _behavior = behavior;
        }

        /// <summary>
        /// Records the bounds used, so Paint lays out again only when they change.
        /// </summary>
        private void Update()
        {
            _typeSelectorInfo.Layout(Bounds);
            _lastBoundsLayout = Bounds;
        }

        public override void Paint(PaintEventArgs eventArgs)
        {
            base.Paint(eventArgs);
            if (PaintSelectionOnly(eventArgs))
            {
                return;
            }
            if (_lastBoundsLayout != Bounds)
            {
                Update();
            }

            // The background and borders are drawn even when no grid fits; only the title and
            // items depend on HasTypesToRender.
            eventArgs.Graphics.FillRectangle(TypeSelectorInfo.BackgroundColorBrush, Bounds);
            DesignerUtilities.RenderBorders(eventArgs.Graphics, _designer);

            if (!_typeSelectorInfo.HasTypesToRender)
            {
                return;
            }

            // One centered format serves the title and every caption, and it is disposed after
            // drawing.
            using (var strFormat = new StringFormat(StringFormat.GenericDefault)
            {
                Alignment = StringAlignment.Center
            })
            {
                eventArgs.Graphics.DrawString(_typeSelectorInfo.Text,
                    TypeSelectorInfo.TitleFont,
                    TypeSelectorInfo.ForeColorBrush,
                    _typeSelectorInfo.TextArea,
                    strFormat);

                foreach (TypeInfo item in _typeSelectorInfo.TypeInfos)
                {
                    eventArgs.Graphics.DrawImage(item.Image, item.ImageArea);
                    eventArgs.Graphics.DrawString(item.Text,
                        TypeSelectorInfo.ChartTypeFont,
                        TypeSelectorInfo.ForeColorBrush,
                        item.TextArea,
                        strFormat);
                }
            }
        }

        /// <summary>
        /// Points outside the glyph's bounds return null before any item is tested.
        /// </summary>
        internal TypeInfo GetTypeAtPoint(Point point)
        {
            if (!Bounds.Contains(point))
            {
                return null;
            }
            TypeInfo info = _typeSelectorInfo.HitTest(point);
            return info != null ? info : null;
        }

        /// <summary>
        /// Shows a hand cursor over any item's image or caption, and the base cursor elsewhere.
        /// </summary>
        public override Cursor GetHitTest(Point point)
        {
            return GetTypeAtPoint(point) == null ? base.GetHitTest(point) : Cursors.Hand;
        }
    }
}
