/*
 * Shared layout and drawing helpers for the data adorner panels shown beside the chart. The static
 * constructor converts point and inch lengths into unscaled display units once, and creates the
 * shared font, pen and brushes. Subclasses supply _text, _image and Bounds. DrawHeader paints the
 * header strip and returns the space left below it. GetItemWidths measures item labels with the
 * adorner window's graphics and gives all items an equal width when they do not fit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal abstract partial class BaseDataAdornerGlyph : Glyph
    {
        /// <summary>
        /// The order of these assignments matters. AdornerPaddingWidth reads AdornerBorderWidth,
        /// and DataAdornerHeight reads HeaderHeight and the padding values, so each must be set
        /// before the lines that use it.
        /// </summary>
        static BaseDataAdornerGlyph()
        {
            FieldItemsHorzSpace = ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));
            FieldItemsVertSpace = ConversionService.ToDisplayHeightUnscaled(new Length("1pt"));
            FieldItemsHorzPadding = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
            FieldItemsVertPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
            AdornerBorderWidth = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
            ItemTextPadding = new Size(ConversionService.ToDisplayWidthUnscaled(new Length("1pt")),
                ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));
            AdornerFont = new Font("Tahoma", 10);
            SelectedAdornerPen = new Pen(Brushes.DarkBlue, 2);
            AdornerItemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
            // The header is one and a half font heights tall, the same as an item row in
            // GetItemHeight.
            HeaderHeight = AdornerFont.Height * 3 / 2;
            AdornerBackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
            HeaderIconLeftTopPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
            AdornerBorderBrush = new SolidBrush(Color.DarkGray);
            AdornerPaddingWidth = AdornerBorderWidth / 2 +
                                  ConversionService.ToDisplayWidthUnscaled(new Length("4pt"));
            // The panel is 1.5 inches wide plus the padding. DataAdornerHeight adds one row,
            // vertical padding on both sides, the border, the padding and the header.
            DataAdornerWidth = ConversionService.ToDisplayWidthUnscaled(new Length("1.5in")) + AdornerPaddingWidth;
            DataAdornerHeight = AdornerFont.Height * 3 / 2 + FieldItemsVertPadding * 2 + AdornerBorderWidth +
                                AdornerPaddingWidth + HeaderHeight;
            EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources));
        }

        public override Cursor GetHitTest(Point point)
        {
            if (!Bounds.Contains(point))
                return null;
            return Behavior.Cursor;
        }

        public override Control ComponentDesigner => _designer;

        public override IComponent Component => _designer.Component;

        /// <summary>
        /// The icon is inset by the padding from the header's top-left corner. The text starts
        /// after the icon with that padding on both sides. The returned rectangle is the area of b
        /// below the header.
        /// </summary>
        protected Rectangle DrawHeader(Graphics g, Rectangle b)
        {
            var header = new Rectangle(b.X, b.Y, b.Width, HeaderHeight);
            //draw background
            g.FillRectangle(new SolidBrush(Color.WhiteSmoke), header);
            //Draw icon
            var iconRect = new Rectangle(header.X + HeaderIconLeftTopPadding, header.Y + HeaderIconLeftTopPadding,
                _image.Width, _image.Height);
            g.DrawImage(_image, iconRect);
            //draw text
            var textRect = header;
            textRect.X += _image.Width + HeaderIconLeftTopPadding * 2;
            g.DrawString(_text, AdornerFont, new SolidBrush(Color.Black),
                textRect, TextFormat);
            return new Rectangle(b.X, b.Y + HeaderHeight, b.Width, b.Height - HeaderHeight);
        }

        /// <summary>
        /// If the measured widths plus gaps and padding reach maxWidth, every item gets the same
        /// width: the space left divided by item count plus one. For example, with maxWidth 200, 3
        /// items, a gap of 1 and padding of 3, each width is (200−5)/4 = 48.
        /// </summary>
        protected int[] GetItemWidths(List<string> items, int maxWidth)
        {
            var totalItemWidth = MeasureStringsHorizontally(items, out var widths);
            if (totalItemWidth + ((items.Count - 1) * FieldItemsHorzSpace + FieldItemsHorzPadding) >= maxWidth)
            {
                widths[0] = (maxWidth - ((items.Count - 1) * FieldItemsHorzSpace + FieldItemsHorzPadding)) /
                            (items.Count + 1);
                // A width that rounds down to zero is replaced by two gaps, so items stay visible
                // and clickable.
                if (widths[0] == 0)
                    widths[0] = FieldItemsHorzSpace * 2;
                for (var i = 1; i < widths.Length; i++)
                    widths[i] = widths[0];
            }

            return widths;
        }

        protected virtual int GetItemsHeight()
        {
            return GetItemHeight();
        }

        /// <summary>
        /// A non-positive width is passed through unchanged. Otherwise the fixed panel width is
        /// used, whatever the rectangle's actual width.
        /// </summary>
        protected int GetItemWidth(Rectangle r)
        {
            if (r.Width <= 0)
                return r.Width;
            return DataAdornerWidth;
        }

        protected int GetItemHeight()
        {
            //extra height for top and bottom padding
            return AdornerFont.Height * 3 / 2;
        }

        /// <summary>
        /// Gives 0 and an empty array when there are no items or no behavior service to measure
        /// with.
        /// </summary>
        private int MeasureStringsHorizontally(List<string> items, out int[] widths)
        {
            widths = new int[0];
            if (items == null || items.Count == 0)
                return 0;
            if (_designer.BehaviorService == null)
                return 0;
            widths = new int[items.Count];
            var total = 0;
            var graphics = _designer.BehaviorService.AdornerWindowGraphics;
            var state = graphics.Save();
            try
            {
                // Measuring in pixels keeps the widths in display units. The saved state is
                // restored in finally because the adorner window's graphics object is shared.
                graphics.PageUnit = GraphicsUnit.Pixel;
                for (var i = 0; i < items.Count; i++)
                {
                    // Each width includes text padding on both sides of the label.
                    widths[i] = MeasureStringHorizontally(graphics, items[i]) + ItemTextPadding.Width * 2;
                    total += widths[i];
                }
            }
            finally
            {
                graphics.Restore(state);
            }

            return total;
        }

        /// <summary>
        /// Rounds the measured width up and never returns less than MinWidth. A null string or
        /// graphics gives 0.
        /// </summary>
        protected int MeasureStringHorizontally(Graphics g, string s)
        {
            if (s == null || g == null)
                return 0;
            return Math.Max(MinWidth,
                (int)Math.Ceiling(g.MeasureString(s, AdornerFont, new PointF(), HorizontalTextFormat).Width));
        }

        /// <summary>
        /// Each read returns a new copy: left-aligned, vertically centered and trimmed with an
        /// ellipsis. This is the format used for header text.
        /// </summary>
        protected StringFormat TextFormat
        {
            get
            {
                var f = StringFormat.GenericDefault.Clone() as StringFormat;
                f.Trimming = StringTrimming.EllipsisCharacter;
                f.LineAlignment = StringAlignment.Center;
                f.Alignment = StringAlignment.Near;
                return f;
            }
        }

        /// <summary>
        /// Centered with no wrapping, so a label is measured as a single line.
        /// </summary>
        protected StringFormat HorizontalTextFormat
        {
            get
            {
                var f = StringFormat.GenericDefault.Clone() as StringFormat;
                f.Trimming = StringTrimming.EllipsisCharacter;
                f.LineAlignment = StringAlignment.Center;
                f.Alignment = StringAlignment.Center;
                f.FormatFlags = StringFormatFlags.NoWrap;
                return f;
            }
        }

        /// <summary>
        /// Holds the rectangle of one item, which the subclasses use for hit testing clicks.
        /// </summary>
        protected class MenuItem
        {
            public Rectangle Bounds { get; set; }
        }
    }
}
