/*
 * Draws a side panel listing the selected plot's pointers as flat buttons and maps clicks on them
 * to designer selections. The panel is anchored at the top of the area just right of the
 * designer's client rectangle. Paint rebuilds the buttons from the designer's pointer labels and
 * stores each one's rectangle. GetObjectAtPoint reads those stored rectangles, so it depends on a
 * prior paint. A hit selects the pointer value for that index and reports Pointer through the
 * callback; a miss selects the designer's component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class GaugePointersGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Owner's callback, invoked with Pointer when a pointer button is clicked.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

        public GaugePointersGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> callback)
            : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.GaugePointersGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartValues);
            _changeSelectedEncodingType = callback;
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
                // Top-anchored at the client rectangle's top, unlike panels that stack below
                // another glyph.
                var glyphBounds = new Rectangle(bounds.Left, bounds.Top, GetItemWidth(bounds), itemHeight);
                // Shifts the panel from the client rectangle's left edge to just past its right
                // edge.
                glyphBounds.X += bounds.Width;

                return glyphBounds;
            }
        }

        /// <summary>
        /// One row per pointer plus two more, never fewer than three rows: 3 pointers at row height
        /// 18 give 5 × 18 = 90; a single pointer gives 3 × 18 = 54.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int itemHeight = GetItemHeight();
            if (_designer.SelectedPlot.Config.Pointers.Count > 1)
            {
                itemHeight *= _designer.SelectedPlot.Config.Pointers.Count + 2;
            }
            else
            {
                itemHeight *= 3;
            }

            return itemHeight;
        }

        public override Guid UIContext => UIContexts.DvChartPointerUIContext;

        internal override object GetObjectAtPoint(Point point)
        {
            int index = -1;
            // First button whose last painted bounds contain the point wins; -1 means no hit,
            // including when nothing has been painted yet.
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
                _designer.SelectedItem = _designer.GetPlotPointerValue(index);
                _changeSelectedEncodingType(PlotGlyphType.Pointer);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // Returns the pointer value on a hit, the designer's component otherwise.
            return index >= 0 ? _designer.SelectedItem : _designer.Component;
        }

        public override void Paint(PaintEventArgs e)
        {
            var aRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);

            e.Graphics.FillRectangle(AdornerBorderBrush, aRect);

            // Halving the border on every side and then growing the height back by half keeps the
            // inner area flush with the bottom, so the frame shows on the top and sides only.
            aRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
            aRect.Height += AdornerBorderWidth / 2;

            // Cleared and refilled each paint so stale pointers drop out of hit testing.
            _items.Clear();

            int headerPositionIndex;
            // The out index marks which pointer button gets the selection outline; an index
            // outside the list outlines nothing.
            List<string> labels = _designer.GetPlotPointerLabel(out headerPositionIndex);
            foreach (string s in labels)
            {
                _items.Add(new MenuItem { Text = s });
            }

            // Returns the area under the header where the buttons are laid out.
            Rectangle headerRect = DrawHeader(e.Graphics, aRect);

            e.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

            var itemHeight = GetItemHeight();
            var fieldItemPosX = headerRect.Left;
            var fieldItemPosY = headerRect.Top;
            var fieldItemWidth = headerRect.Width;
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                // Button rectangle: padded in from both sides and down from the slot top, one row
                // height tall; each slot starts one row below the last.
                var itemRect = new Rectangle(fieldItemPosX + FieldItemsHorzPadding, fieldItemPosY + FieldItemsVertPadding,
                    fieldItemWidth - 2 * FieldItemsHorzPadding, itemHeight);
                // Saved for GetObjectAtPoint's hit test.
                item.Bounds = itemRect;
                ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);

                itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                e.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
                fieldItemPosY += itemHeight;

                // Highlight goes on the text-inset rectangle of the marked pointer.
                if (headerPositionIndex == i)
                    e.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
            }

            int freeSpace = headerRect.Height - itemHeight * _items.Count;
            fieldItemPosY += freeSpace;
        }
    }
}
