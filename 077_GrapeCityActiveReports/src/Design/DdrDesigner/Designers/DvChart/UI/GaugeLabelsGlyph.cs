/*
 * Draws a side panel listing the selected plot's custom labels as flat buttons and turns clicks on
 * those buttons into designer selections. The panel sits just right of the designer's client area,
 * directly below the series panel. Paint rebuilds the button list from the designer on every call
 * and records each button's rectangle. GetObjectAtPoint hit-tests against those recorded
 * rectangles, so hits always match the most recent paint. A hit selects the label value for that
 * index and reports CustomLabel through the constructor's callback; a miss selects the designer's
 * component.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class GaugeLabelsGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Supplied by the owner and called with CustomLabel whenever a click lands on a label
        /// button.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

        public GaugeLabelsGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> callback)
            : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.GaugeGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(ChartDataSmartPanel.Values_PointLabels_16);
            _changeSelectedEncodingType = callback;
        }

        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null)
                {
                    // With no designer there is nothing to measure against, so an empty rectangle
                    // is returned.
                    return default(Rectangle);
                }

                int itemHeight = GetItemsHeight();
                var bounds = DesignerHelpers.GetClientRectangle(_designer);
                // Vertically the panel starts where the series panel ends.
                var glyphBounds = new Rectangle(bounds.Left, _adorner.SeriesGlyph.Bounds.Bottom, GetItemWidth(bounds), itemHeight);
                // Moves the panel from the client rectangle's left edge to just past its right
                // edge.
                glyphBounds.X += bounds.Width;
                return glyphBounds;
            }
        }

        /// <summary>
        /// One row per custom label plus two more, with a floor of three rows: 4 labels at a row
        /// height of 20 give 6 × 20 = 120, while 0 or 1 label gives 3 × 20 = 60.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int itemHeight = GetItemHeight();
            if (_designer.SelectedPlot.Config.CustomLabels.Count > 1)
            {
                itemHeight *= _designer.SelectedPlot.Config.CustomLabels.Count + 2;
            }
            else
            {
                itemHeight *= 3;
            }

            return itemHeight;
        }

        public override Guid UIContext => UIContexts.DvChartCustomLabelUIContext;

        internal override object GetObjectAtPoint(Point point)
        {
            int index = -1;
            // Takes the first button whose last painted bounds contain the point; index stays -1
            // on a miss or before any paint.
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
                _designer.SelectedItem = _designer.GetPlotCustomLabelValue(index);
                _changeSelectedEncodingType(PlotGlyphType.CustomLabel);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // On a hit this is the label value just selected; otherwise the designer's component.
            return index >= 0 ? _designer.SelectedItem : _designer.Component;
        }

        public override void Paint(PaintEventArgs e)
        {
            Rectangle aRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);

            e.Graphics.FillRectangle(AdornerBorderBrush, aRect);

            // Insetting by half the border on every side and then moving the top back up leaves
            // the frame visible on the left, right and bottom only.
            aRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
            aRect.Y -= AdornerBorderWidth / 2;

            // Buttons are rebuilt from the designer's current labels on each paint, so the list
            // follows changes to the plot.
            _items.Clear();

            int headerPositionIndex;
            // The out value is the index of the button drawn with the selection outline; an index
            // matching no button draws no outline.
            var labels = _designer.GetPlotCustomLabel(out headerPositionIndex);
            foreach (string s in labels)
            {
                _items.Add(new MenuItem { Text = s });
            }

            // DrawHeader uses the text and image set in the constructor and returns the area below
            // it, which is then filled as the item background.
            Rectangle headerRect = DrawHeader(e.Graphics, aRect);

            e.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

            var itemHeight = GetItemHeight();
            var fieldItemPosX = headerRect.Left;
            var fieldItemPosY = headerRect.Top;
            var fieldItemWidth = headerRect.Width;
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                // Each button is inset by the horizontal padding on both sides and offset down by
                // the vertical padding; slots are stacked one row height apart.
                var itemRect = new Rectangle(fieldItemPosX + FieldItemsHorzPadding, fieldItemPosY + FieldItemsVertPadding,
                    fieldItemWidth - 2 * FieldItemsHorzPadding, itemHeight);
                // These stored bounds are what GetObjectAtPoint tests against later.
                item.Bounds = itemRect;
                ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);

                itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                e.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
                fieldItemPosY += itemHeight;

                // The outline is drawn on the text-inset rectangle, inside the button face.
                if (headerPositionIndex == i)
                    e.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
            }

            int freeSpace = headerRect.Height - itemHeight * _items.Count;
            fieldItemPosY += freeSpace;
        }
    }
}
