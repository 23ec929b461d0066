/*
 * Draws the data series panel as a header and a list of flat buttons, and maps clicks on them to
 * series designers. It sits just right of the designer's client area, at the top by default. With
 * DrawAtBottom set, it starts at the bottom of the gauge pointers panel instead, and its frame is
 * drawn without top and bottom edges. SetHeader and SetIcon replace the header text and image set
 * by the constructor. Paint rebuilds the buttons from the designer's series labels and records
 * their rectangles, which GetObjectAtPoint then hit-tests. A hit selects that series' designer and
 * reports Series through the callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class SeriesGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Owner's callback, invoked with Series when a series button is clicked.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedEncodingType;
        /// <summary>
        /// Read by both Bounds and Paint, so it changes placement and frame shape together.
        /// </summary>
        public bool DrawAtBottom;
        
        public SeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> callback)
            : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.SeriesGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartValues);
            _changeSelectedEncodingType = callback;
        }

        /// <summary>
        /// Replaces the header text; it takes effect on the next paint.
        /// </summary>
        public void SetHeader(string header)
        {
            _text = header;
        }

        /// <summary>
        /// Stores a transparent copy of the icon as the header image.
        /// </summary>
        public void SetIcon(Bitmap icon)
        {
            _image = ImageHelper2.MakeTransparentCopy(icon);
        }

        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null)
                {
                    return default(Rectangle);
                }

                int itemHeight = GetItemsHeight();
                var bounds = DesignerHelpers.GetClientRectangle(_designer);
                // Placed at the client rectangle's top unless DrawAtBottom moves it below the
                // gauge pointers panel.
                var glyphBounds = new Rectangle(bounds.Left, bounds.Top, GetItemWidth(bounds), itemHeight);
                if (DrawAtBottom)
                {
                    glyphBounds.Y = _adorner.GaugePointersGlyph.Bounds.Bottom;
                }
                // Shifts the panel past the right edge of the client rectangle.
                glyphBounds.X += bounds.Width;
                return glyphBounds;
            }
        }

        /// <summary>
        /// One row per data series plus two, at least three rows: 5 series at row height 20 give 7
        /// × 20 = 140; one series gives 60.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int itemHeight = GetItemHeight();
            if (_designer.SelectedPlot.DataSeries.Count > 1)
            {
                itemHeight *= _designer.SelectedPlot.DataSeries.Count + 2;
            }
            else
            {
                itemHeight *= 3;
            }

            return itemHeight;
        }

        public override Guid UIContext => UIContexts.DvChartValuesUIContext;

        internal override object GetObjectAtPoint(Point point)
        {
            int index = -1;
            // First button whose painted bounds contain the point; -1 when none do or nothing has
            // been painted.
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                if (item.Bounds.Contains(point))
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                // Selects the designer for the series at that index and reports the Series type to
                // the owner.
                _designer.SelectedItem = _designer.GetPlotSeriesDesigner(index);
                _changeSelectedEncodingType(PlotGlyphType.Series);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // Returns the series designer on a hit, the designer's component otherwise.
            return index >= 0 ? _designer.SelectedItem : _designer.Component;
        }

        public override void Paint(PaintEventArgs e)
        {
            Rectangle aRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);

            e.Graphics.FillRectangle(AdornerBorderBrush, aRect);

            // Below the pointers panel, only the sides are inset, so the inner area spans the full
            // height and the frame shows only on the left and right.
            if (DrawAtBottom)
            {
                aRect.Inflate(-AdornerBorderWidth / 2, 0);
            }
            else
            {
                // At the top, the height is grown back by half the border after the inset, so the
                // frame shows on the top and sides.
                aRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                aRect.Height += AdornerBorderWidth / 2;
            }

            // Buttons are rebuilt from the designer's current labels on each paint.
            _items.Clear();

            int headerPositionIndex;
            // The out index marks the series button that gets the selection outline; an index
            // outside the list outlines nothing.
            var labels = _designer.GetSeriesLabels(out headerPositionIndex);
            foreach (string s in labels)
            {
                _items.Add(new MenuItem { Text = s });
            }

            Rectangle headerRect = DrawHeader(e.Graphics, aRect);

            e.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

            var itemHeight = GetItemHeight();
            var fieldItemPosX = headerRect.Left;
            var fieldItemPosY = headerRect.Top;
            var fieldItemWidth = headerRect.Width;
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                // Padded in from both sides and down from the slot top; slots advance one row
                // height per series.
                var itemRect = new Rectangle(fieldItemPosX + FieldItemsHorzPadding, fieldItemPosY + FieldItemsVertPadding, 
                    fieldItemWidth - 2*FieldItemsHorzPadding, itemHeight);
                // Saved so GetObjectAtPoint can hit-test this button.
                item.Bounds = itemRect;
                ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
                itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                 
                e.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
                fieldItemPosY += itemHeight;

                // The outline is drawn on the text-inset rectangle of the marked series.
                if (headerPositionIndex == i)
                    e.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
            }

            int freeSpace = headerRect.Height - itemHeight * _items.Count;
            fieldItemPosY += freeSpace;
        }
    }
}
