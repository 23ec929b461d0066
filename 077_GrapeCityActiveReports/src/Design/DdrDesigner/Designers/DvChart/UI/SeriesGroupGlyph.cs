/*
 * Draws the series grouping panel as a header and flat buttons, one per label from the designer,
 * and selects the matching grouping designer on click. The panel stacks below the category panel
 * when the adorner has categories, and below the series panel otherwise. It sits just right of the
 * designer's client area. Paint rebuilds the buttons and stores their rectangles, and
 * GetObjectAtPoint hit-tests those rectangles. A hit selects the grouping designer for that index
 * and reports SeriesGroup through the callback; a miss selects the designer's component.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class SeriesGroupGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Owner's callback, invoked with SeriesGroup when a grouping button is clicked.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedGlyphType;

        public SeriesGroupGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> callback)
            : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.SeriesGroupsGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartEncodings);
            _changeSelectedGlyphType = callback;
        }

        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null)
                {
                    return default(Rectangle);
                }

                Rectangle bounds = DesignerHelpers.GetClientRectangle(_designer);
                // The top edge follows whichever panel is above: the category panel if there are
                // categories, else the series panel.
                int top = _adorner.HasCategories() ? _adorner.CategoryGlyph.Bounds.Bottom : _adorner.SeriesGlyph.Bounds.Bottom;
                int itemHeight = GetItemsHeight();
                var glyphBounds = new Rectangle(bounds.Left, top, GetItemWidth(bounds), itemHeight);
                // Moves the panel past the client rectangle's right edge.
                glyphBounds.X += bounds.Width;

                return glyphBounds;
            }
        }

        /// <summary>
        /// One row per series grouping plus two, at least three rows: 2 groupings at row height 20
        /// give 4 × 20 = 80; 0 or 1 gives 60.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int itemHeight = GetItemHeight();
            if (_designer.SelectedPlot.SeriesGroupings.Count > 1)
            {
                itemHeight *= _designer.SelectedPlot.SeriesGroupings.Count + 2;
            }
            else
            {
                itemHeight *= 3;
            }

            return itemHeight; 
        }

        public override Guid UIContext => UIContexts.DvChartDetailsUIContext;

        internal override object GetObjectAtPoint(Point point)
        {
            int index = -1;
            // First button whose last painted bounds contain the point; -1 means no hit.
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
                // Selects the grouping designer at the hit index and reports the SeriesGroup type
                // to the owner.
                _designer.SelectedItem = GetSelectedComponent(index);
                _changeSelectedGlyphType(PlotGlyphType.SeriesGroup);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // Returns whatever is now selected: the grouping designer on a hit, the designer's
            // component on a miss.
            return _designer.SelectedItem;
        }

        /// <summary>
        /// Looks up the grouping designer by button index in the designer.
        /// </summary>
        private IComponent GetSelectedComponent(int index)
        {
            return _designer.GetPlotSeriesGroupDesigner(index);
        }

        public override void Paint(PaintEventArgs e)
        {
            Rectangle aRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);

            e.Graphics.FillRectangle(AdornerBorderBrush, aRect);

            // Only the sides are inset, so the inner area keeps the full height and the frame
            // shows on the left and right only, joining the panels above and below.
            aRect.Inflate(-AdornerBorderWidth / 2, 0);

            // Buttons are rebuilt from the designer's labels each paint, so hit testing follows
            // the current groupings.
            _items.Clear();

            int headerPositionIndex;
            // The out index names the grouping button that gets the selection outline; an index
            // outside the list outlines nothing.
            var labels = _designer.GetPlotSeriesGroupLabel(out headerPositionIndex);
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
                // Each button is padded in from both sides and down from its slot; slots step down
                // one row height each.
                var itemRect = new Rectangle(fieldItemPosX + FieldItemsHorzPadding, fieldItemPosY + FieldItemsVertPadding,
                    fieldItemWidth - 2 * FieldItemsHorzPadding, itemHeight);
                // Stored for later hit testing in GetObjectAtPoint.
                item.Bounds = itemRect;
                ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);

                itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                e.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
                fieldItemPosY += itemHeight;

                // The outline is drawn on the text-inset rectangle of the marked grouping.
                if (headerPositionIndex == i)
                    e.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
            }

            int freeSpace = headerRect.Height - itemHeight * _items.Count;
            fieldItemPosY += freeSpace;
        }
    }
}
