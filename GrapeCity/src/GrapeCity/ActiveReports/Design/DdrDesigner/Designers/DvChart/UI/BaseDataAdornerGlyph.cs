/*
 * Supplies the shared drawing and layout code for the data strips that a chart designer shows next
 * to a chart, each with a header of icon and caption above a row of item cells. Derived glyphs set
 * the protected image and caption, then in their paint code call DrawHeader to get the area left
 * below the header and GetItemWidths to size the cells. Widths are measured on the behavior
 * service's adorner window graphics with the same no-wrap format later used to draw the text.
 * Fixed metrics come from static fields computed once from point and inch lengths.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ConversionService = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal abstract class BaseDataAdornerGlyph : Glyph
    {

        #region private fields

        /// <summary>
        /// Spacing, padding and border sizes are converted once from point lengths into display
        /// units and shared by every glyph instance.
        /// </summary>
        protected static readonly int FieldItemsHorzSpace = ConversionService.ToDisplayWidthUnscaled(new Length("1pt"));
        protected static readonly int FieldItemsVertSpace = ConversionService.ToDisplayHeightUnscaled(new Length("1pt"));
        protected static readonly int FieldItemsHorzPadding = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
        protected static readonly int FieldItemsVertPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
        protected static readonly int AdornerBorderWidth = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
        protected static readonly Size ItemTextPadding = new (ConversionService.ToDisplayWidthUnscaled(new Length("1pt")), ConversionService.ToDisplayHeightUnscaled(new Length("1pt")));
        protected static readonly Font AdornerFont = new ("Tahoma", 10);
        protected static readonly Pen SelectedAdornerPen = new (Brushes.DarkBlue, 2);
        protected static readonly Brush AdornerItemTextBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
        /// <summary>
        /// The header band is one and a half font heights tall, the same height GetItemHeight gives
        /// an item row.
        /// </summary>
        protected static readonly int HeaderHeight = AdornerFont.Height * 3 / 2;
        protected static readonly Brush AdornerBackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
        protected static readonly int HeaderIconLeftTopPadding = ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
        protected static readonly Brush AdornerBorderBrush = new SolidBrush(Color.DarkGray);
        /// <summary>
        /// The outer padding covers half the border plus a 4pt gap; derived glyphs offset their
        /// painted area by it.
        /// </summary>
        protected static readonly int AdornerPaddingWidth = AdornerBorderWidth / 2 + ConversionService.ToDisplayWidthUnscaled(new Length("4pt"));
        protected static readonly int DataAdornerWidth = ConversionService.ToDisplayWidthUnscaled(new Length("1.5in")) + AdornerPaddingWidth;
        /// <summary>
        /// Total strip height stacks one item row, the vertical padding above and below it, the
        /// border, the outer padding and the header band.
        /// </summary>
        protected static readonly int DataAdornerHeight = AdornerFont.Height * 3 / 2 + FieldItemsVertPadding * 2 + AdornerBorderWidth + AdornerPaddingWidth + HeaderHeight;

        #endregion

        #region Protected fields

        protected DvChartDesigner _designer;
        protected Image _image;
        protected string _text;

        #endregion

        static BaseDataAdornerGlyph()
        {
            // Runs once, after the static field initializers above and before any glyph instance
            // is built.
            EmbeddedResourceManager.InjectTo(typeof(Resources.Ddr.Resources));
        }

        #region public constructors

        /// <summary>
        /// The base glyph is tied to the designer's behavior, whose cursor GetHitTest returns.
        /// </summary>
        protected BaseDataAdornerGlyph(DvChartDesigner designer) : base(designer.Behavior)
        {
            _designer = designer;
        }

        #endregion

        #region overrides

        public override Cursor GetHitTest(Point p)
        {
            // Returning null tells the caller this glyph does not claim the point; any point
            // inside Bounds gets the behavior's cursor.
            if (!Bounds.Contains(p))
            {
                return null;
            }

            return Behavior.Cursor;
        }

        public override Control ComponentDesigner => _designer;

        public override IComponent Component => _designer.Component;

        #endregion

        #region Protected methods

        /// <summary>
        /// Paints the header band across the top of bounds and returns the part of bounds below it
        /// for the items; _image and _text must be set first, as derived constructors do.
        /// </summary>
        protected Rectangle DrawHeader(Graphics g, Rectangle bounds)
        {
            var headerRectangle = new Rectangle(bounds.X, bounds.Y, bounds.Width, HeaderHeight);
            g.FillRectangle(new SolidBrush(Color.WhiteSmoke), headerRectangle);

            var imageRect = new Rectangle(headerRectangle.X + HeaderIconLeftTopPadding,
                headerRectangle.Y + HeaderIconLeftTopPadding, _image.Width, _image.Height);
            g.DrawImage(_image, imageRect);

            var textRect = headerRectangle;
            // The caption starts right of the icon, with the icon padding repeated on both sides
            // of it.
            textRect.X += _image.Width + HeaderIconLeftTopPadding * 2;
            g.DrawString(_text, AdornerFont, new SolidBrush(Color.Black),
                textRect, TextFormat);

            // For example, bounds 100 high with a 20 pixel header leave a rectangle 80 high that
            // starts 20 pixels lower.
            return new Rectangle(bounds.X, bounds.Y + HeaderHeight, bounds.Width, bounds.Height - HeaderHeight);
        }

        /// <summary>
        /// Returns one width per text: the measured widths when they fit in width, otherwise an
        /// equal share for each item.
        /// </summary>
        protected int[] GetItemWidths(System.Collections.Generic.List<string> itemTexts, int width)
        {
            int[] itemWidths;
            int fieldsWidth = MeasureStringsHorizontally(itemTexts, out itemWidths);
            // The fit test adds the gaps between items and one padding to the measured total; an
            // empty width array, as when measuring was skipped, is returned untouched.
            if (itemWidths.Length > 0 && fieldsWidth + ((itemTexts.Count - 1) * FieldItemsHorzSpace + FieldItemsHorzPadding) >= width)
            {
                // not all fields fit so divide adorner into equal parts
                itemWidths[0] = (width - (itemTexts.Count - 1) * FieldItemsHorzSpace - FieldItemsHorzPadding) / itemTexts.Count;
                // With width 100, three items, a spacing of 1 and a padding of 3, each share is
                // (100 - 2 - 3) / 3 = 31; a share that comes out exactly zero is replaced by twice
                // the spacing.
                if (itemWidths[0] == 0)
                {
                    itemWidths[0] = FieldItemsHorzSpace * 2;
                }

                // Every other item copies the first item's share.
                for (int i = 1; i < itemWidths.Length; i++)
                {
                    itemWidths[i] = itemWidths[0];
                }
            }

            return itemWidths;
        }

        protected int GetItemHeight()
        {
            return AdornerFont.Height * 3 / 2;
        }

        /// <summary>
        /// Fills widths with each text's measured width plus text padding on both sides and returns
        /// their sum; null or empty input, or no behavior service, gives an empty array and zero.
        /// </summary>
        int MeasureStringsHorizontally(System.Collections.Generic.List<string> strings, out int[] widths)
        {
            widths = Array.Empty<int>();

            if (strings == null || strings.Count == 0)
            {
                return 0;
            }

            //We need to check whether DesignBehavior window is opened or not.
            if (_designer.BehaviorService == null)
            {
                return 0;
            }

            widths = new int[strings.Count];
            var fieldsWidth = 0;
            var g = _designer.BehaviorService.AdornerWindowGraphics;
            // The adorner window graphics belongs to the behavior service, so its state is saved
            // here and restored in finally even if measuring throws.
            var gs = g.Save();

            try
            {
                // Widths are measured in pixels whatever page unit the shared graphics had before.
                g.PageUnit = GraphicsUnit.Pixel;

                for (var i = 0; i < strings.Count; i++)
                {
                    // The padding added on each side here is the same amount CategoryGlyph.Paint
                    // insets each cell by before drawing its text.
                    widths[i] = MeasureStringHorizontally(g, strings[i]) + ItemTextPadding.Width * 2;
                    fieldsWidth += widths[i];
                }
            }
            finally
            {
                g.Restore(gs);
            }

            return fieldsWidth;
        }

        protected int MeasureStringHorizontally(Graphics g, string str)
        {
            if (str == null || g == null)
            {
                return 0;
            }

            // Measures from a zero origin with the no-wrap format and rounds up, so the cell is
            // not narrower than the measured text.
            return (int)Math.Ceiling(g.MeasureString(str, AdornerFont, new PointF(), HorizontalTextFormat).Width);
        }

        protected StringFormat TextFormat
        {
            get
            {
                // Each access clones the generic default, so the settings below do not change the
                // shared instance; the result centres text vertically, aligns it left and trims
                // with an ellipsis.
                var format = StringFormat.GenericDefault.Clone() as StringFormat;
                Debug.Assert(format != null, "format != null");
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Near;
                return format;
            }
        }

        protected StringFormat HorizontalTextFormat
        {
            get
            {
                var format = StringFormat.GenericDefault.Clone() as StringFormat;
                Debug.Assert(format != null, "format != null");
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                // No-wrap keeps each item on one line, matching the format its width was measured
                // with.
                format.FormatFlags = StringFormatFlags.NoWrap;
                return format;
            }
        }

        #endregion
    }
}
