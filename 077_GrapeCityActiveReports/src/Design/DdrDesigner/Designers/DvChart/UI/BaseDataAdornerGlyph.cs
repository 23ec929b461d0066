/*
 * Common base for the chart data adorner's boxes, which list items such as category labels under a
 * header with an icon and a caption. Helpers draw that header, size the item rows, measure label
 * widths in pixels, and hit-test against Bounds. Layout sizes, font, pens and brushes are static
 * and are computed once from point and inch lengths converted to display pixels. Derived glyphs
 * set _image and _text, fill _items with text and bounds during Paint, and resolve clicks against
 * those bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using Font = System.Drawing.Font;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal abstract class BaseDataAdornerGlyph : Glyph
    {
        protected DvChartDesigner _designer;
        protected DataAdorner _adorner;

        /// <summary>
        /// Rebuilt by derived Paint methods. Clicks are matched against the bounds from the most
        /// recent paint, so before the first paint no item can be hit.
        /// </summary>
        protected List<MenuItem> _items = new List<MenuItem>();

        /// <summary>
        /// Must be set before DrawHeader runs, which reads its Width and Height.
        /// </summary>
        protected Image _image;

        protected string _text;

        protected BaseDataAdornerGlyph(DvChartDesigner designer, DataAdorner adorner) : base(designer.Behavior)
        {
            _designer = designer;

            _adorner = adorner;
        }

        public override Cursor GetHitTest(Point point)
        {
            if (!Bounds.Contains(point))
            {
                return null;
            }

            return Behavior.Cursor;
        }

        public override Control ComponentDesigner => _designer;

        public override IComponent Component => _designer.Component;

        /// <summary>
        /// Fills a HeaderHeight band at the top, draws the icon inset by the padding, and draws the
        /// caption to the right of the icon after two paddings. It returns the part of rect below
        /// the band, so (0, 0, 150, 100) with a header height of 24 gives (0, 24, 150, 76).
        /// </summary>
        protected Rectangle DrawHeader(Graphics graph, Rectangle rect)
        {
            var header = new Rectangle(rect.X, rect.Y, rect.Width, HeaderHeight);
            graph.FillRectangle(new SolidBrush(Color.WhiteSmoke), header);

            var imgRect = new Rectangle(header.X + HeaderIconLeftTopPadding, header.Y + HeaderIconLeftTopPadding,
                _image.Width, _image.Height);
            graph.DrawImage(_image, imgRect);

            var labelRect = header;
            labelRect.X += _image.Width + HeaderIconLeftTopPadding * 2;
            graph.DrawString(_text, AdornerFont, new SolidBrush(Color.Black), labelRect, TextFormat);

            return new Rectangle(rect.X, rect.Y + HeaderHeight, rect.Width, rect.Height - HeaderHeight);
        }

        /// <summary>
        /// If the measured widths plus gaps and outer padding reach maxWidth, every item gets one
        /// equal width instead. That width is the room left after the gaps and padding, divided
        /// into names.Count + 1 shares. For example, with 3 names, maxWidth 100, a gap of 1 and
        /// padding of 2: (100 - 2 - 2) / 4 = 24 each. A share that rounds to 0 becomes two gaps
        /// wide.
        /// </summary>
        protected int[] GetItemWidths(List<string> names, int maxWidth)
        {
            var totalWidth = MeasureStringsHorizontally(names, out var widths);
            var viewNeeds = totalWidth + ((names.Count - 1) * FieldItemsHorzSpace + FieldItemsHorzPadding);
            if (viewNeeds >= maxWidth)
            {
                widths[0] = (maxWidth - (names.Count - 1) * FieldItemsHorzSpace - FieldItemsHorzPadding) / (names.Count + 1);
                if (widths[0] == 0)
                {
                    widths[0] = FieldItemsHorzSpace * 2;
                }
                for (int i = 1; i < widths.Length; i++)
                {
                    widths[i] = widths[0];
                }
            }

            return widths;
        }

        /// <summary>
        /// Height of the whole item list. The base gives one row, and CategoryGlyph overrides it to
        /// size by category groupings.
        /// </summary>
        protected virtual int GetItemsHeight()
        {
            return GetItemHeight();
        }

        /// <summary>
        /// Any positive client width yields the fixed DataAdornerWidth, whatever its size. A zero
        /// or negative client width is passed through, giving a glyph with no width.
        /// </summary>
        protected int GetItemWidth(Rectangle rect)
        {
            if (rect.Width <= 0)
            {
                return rect.Width;
            }
            return DataAdornerWidth;
        }

        protected int GetItemHeight()
        {
            // One row is 1.5 font line heights with integer division, so a 16-pixel font gives 24.
            return AdornerFont.Height * 3 / 2;
        }

        /// <summary>
        /// Returns 0 with an empty widths array when there are no names or no behavior service.
        /// Otherwise it measures on the shared adorner window Graphics in pixel units and restores
        /// that Graphics afterwards, so other drawing keeps its page unit. Each width includes the
        /// text padding on both sides.
        /// </summary>
        private int MeasureStringsHorizontally(List<string> names, out int[] widths)
        {
            widths = new int[0];
            if (names == null || names.Count == 0)
            {
                return 0;
            }
            if (_designer.BehaviorService == null)
            {
                return 0;
            }

            widths = new int[names.Count];
            int totalWidth = 0;
            Graphics graph = _designer.BehaviorService.AdornerWindowGraphics;
            GraphicsState savedState = graph.Save();
            try
            {
                graph.PageUnit = GraphicsUnit.Pixel;

                for (int i = 0; i < names.Count; i++)
                {
                    widths[i] = MeasureStringHorizontally(graph, names[i]) + ItemTextPadding.Width * 2;
                    totalWidth += widths[i];
                }

                return totalWidth;
            }
            finally
            {
                graph.Restore(savedState);
            }
        }

        /// <summary>
        /// Rounds up and never returns less than 10 pixels, so empty labels still get a clickable
        /// width. Null text or graphics yields 0.
        /// </summary>
        protected int MeasureStringHorizontally(Graphics graph, string text)
        {
            const int minWidth = 10;

            if (text == null || graph == null)
            {
                return 0;
            }

            // Uses the same centred, non-wrapping format that draws item text, so measured widths
            // match what is painted.
            SizeF actualTextSize = graph.MeasureString(text, AdornerFont, new PointF(), HorizontalTextFormat);
            return Math.Max(minWidth, (int)Math.Ceiling(actualTextSize.Width));
        }

        /// <summary>
        /// A new instance on each access, left-aligned and vertically centred with an ellipsis;
        /// DrawHeader uses it for the caption.
        /// </summary>
        protected StringFormat TextFormat => new StringFormat(StringFormat.GenericDefault)
        {
            Trimming = StringTrimming.EllipsisCharacter,
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Near,
        };

        protected StringFormat HorizontalTextFormat => new StringFormat(StringFormat.GenericDefault)
        {
            Trimming = StringTrimming.EllipsisCharacter,
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Center,
            FormatFlags = StringFormatFlags.NoWrap
        };

        /// <summary>
        /// One listed entry: its label and the rectangle it occupied in the last paint.
        /// </summary>
        protected class MenuItem
        {
            public string Text { get; set; }

            public Rectangle Bounds { get; set; }
        }

        protected static readonly int FieldItemsHorzSpace;

        protected static readonly int FieldItemsVertSpace;

        protected static readonly int FieldItemsHorzPadding;

        protected static readonly int FieldItemsVertPadding;

        protected static readonly int AdornerBorderWidth;

        protected static readonly Size ItemTextPadding;

        protected static readonly Font AdornerFont;

        protected static readonly Pen SelectedAdornerPen;

        protected static readonly Brush AdornerItemTextBrush;

        protected static readonly int HeaderHeight;

        protected static readonly Brush AdornerBackgroundBrush;

        protected static readonly int HeaderIconLeftTopPadding;

        protected static readonly Brush AdornerBorderBrush;

        protected static readonly int AdornerPaddingWidth;

        protected static readonly int DataAdornerWidth;

        protected static readonly int DataAdornerHeight;

        /// <summary>
        /// Lengths go through the unscaled conversion, so these sizes do not follow the designer's
        /// zoom. The static constructor runs once, before the first glyph is created.
        /// </summary>
        static BaseDataAdornerGlyph()
        {
            FieldItemsHorzSpace = DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));
            FieldItemsVertSpace = DdrDesigner.Tools.ConversionService.ToDisplayHeightUnscaled(new Length("1pt"));
            FieldItemsHorzPadding = DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
            FieldItemsVertPadding = DdrDesigner.Tools.ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
            AdornerBorderWidth = DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));

            ItemTextPadding = new Size(DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("1pt")), DdrDesigner.Tools.ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));

            AdornerFont = new Font("Tahoma", 10f);

            SelectedAdornerPen = new Pen(Brushes.DarkBlue, 2);

            AdornerItemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));

            HeaderHeight = AdornerFont.Height * 3 / 2;

            AdornerBackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));

            HeaderIconLeftTopPadding = DdrDesigner.Tools.ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));

            AdornerBorderBrush = new SolidBrush(Color.DarkGray);

            // Half the border width plus 4pt, used as the gap on the left of each box.
            AdornerPaddingWidth = (AdornerBorderWidth / 2) + DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("4pt"));

            DataAdornerWidth = DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("1.5in")) + AdornerPaddingWidth;

            // One item row, vertical padding above and below, one border, the side padding and the
            // header make up the default box height.
            DataAdornerHeight = (AdornerFont.Height * 3 / 2) + (FieldItemsVertPadding * 2) + AdornerBorderWidth + AdornerPaddingWidth +
                                HeaderHeight;

            EmbeddedResourceManager.InjectTo(typeof(Resources.Ddr.Resources));
        }
    }
}
