/*
 * Draws the categories strip directly under the chart: a header followed by one cell per category
 * value label, with the designer's selected value outlined. Paint lays out the cells and keeps
 * their area and widths, and GetObjectAtPoint walks the same layout to map a point to a category
 * index. A hit selects that category value on the designer and reports the Category type through
 * the callback; a miss selects the chart component itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class CategoryGlyph : BaseDataAdornerGlyph
    {
        #region Private fields

        /// <summary>
        /// Callback from the owner that records which kind of plot item was last selected.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

        // Cell area left after the header by the last Paint.
        private Rectangle _itemsRect;

        #endregion

        #region private fields

        /// <summary>
        /// Cell widths from the last Paint; empty until then, so hit testing finds no cell before
        /// the first paint.
        /// </summary>
        private int[] _itemWidths;

        #endregion

        #region public constructors

        public CategoryGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer)
        {
            _text = Resources.Ddr.Resources.DvChartCategoriesHeaderText;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartCategory);
            _itemWidths = Array.Empty<int>();
            _changeSelectedEncodingType = changeSelectedEncodingType;
        }

        #endregion

        #region overrides

        /// <summary>
        /// The strip spans the chart's client width, is DataAdornerHeight tall and starts at the
        /// chart's bottom edge; without a designer it is empty.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null)
                {
                    return new Rectangle();
                }

                Rectangle chartClientRect = ReportDesignHelpers.GetClientRectangle(_designer);
                var bounds = new Rectangle(chartClientRect.Left, chartClientRect.Top, chartClientRect.Width, DataAdornerHeight);
                bounds.Y += chartClientRect.Height;
                return bounds;
            }
        }

        public override Guid UIContext => UIContexts.DvChartCategoryUIContext;

        #endregion

        internal override object GetObjectAtPoint(Point p)
        {
            int selectedValueIndex = -1;
            // The cell area stored by Paint, so hit areas match the drawn cells.
            Rectangle bounds = _itemsRect;

            // Same origin, padding and spacing as Paint, so index i here is the cell drawn for
            // label i.
            int x = bounds.Left + FieldItemsHorzPadding;
            int y = bounds.Top + FieldItemsVertPadding;
            int height = bounds.Height - 2 * FieldItemsVertPadding;
            for (int i = 0; i < _itemWidths.Length; i++)
            {
                var textRect = new Rectangle(x, y, _itemWidths[i], height);
                if (textRect.Contains(p))
                {
                    selectedValueIndex = i;
                    break;
                }

                x += _itemWidths[i] + FieldItemsHorzSpace;
            }

            // A hit selects the category value at that index and tells the owner a category was
            // chosen; any other point, including the header and the gaps between cells, selects
            // the chart component.
            if (selectedValueIndex >= 0)
            {
                _designer.SelectedItem = _designer.GetPlotCategoryValue(selectedValueIndex);
                _changeSelectedEncodingType.Invoke(PlotGlyphType.Category);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            return selectedValueIndex >= 0 ? _designer.SelectedItem : _designer.Component;
        }

        public override void Paint(PaintEventArgs e)
        {
            // The painted area is pushed down by the outer padding, leaving a gap below the chart,
            // and shortened by the same amount to stay within Bounds.
            var bounds = new Rectangle(Bounds.Left, Bounds.Top + AdornerPaddingWidth, Bounds.Width,
                DataAdornerHeight - AdornerPaddingWidth);
            e.Graphics.FillRectangle(AdornerBorderBrush, bounds);
            // Half the border width of the gray band stays visible as a frame once the inner area
            // is drawn over it.
            bounds.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);

            int selectedValueIndex;
            // selectedValueIndex comes back from the designer and decides which cell gets the
            // highlight outline.
            List<string> itemTexts = _designer.GetPlotCategoryValueLabel(out selectedValueIndex);

            bounds = DrawHeader(e.Graphics, bounds);
            // Stored before the items are drawn so GetObjectAtPoint uses exactly this cell area.
            _itemsRect = bounds;

            e.Graphics.FillRectangle(AdornerBackgroundBrush, bounds);

            if (itemTexts != null && itemTexts.Count > 0)
            {
                _itemWidths = GetItemWidths(itemTexts, bounds.Width);

                int x = bounds.Left + FieldItemsHorzPadding;
                int y = bounds.Top + FieldItemsVertPadding;
                int height = bounds.Height - 2 * FieldItemsVertPadding;

                for (int i = 0; i < _itemWidths.Length; i++)
                {
                    var textRect = new Rectangle(x, y, _itemWidths[i], height);
                    // Cells are drawn at full width, then the text is inset by the same padding
                    // that measuring added.
                    ControlPaint.DrawButton(e.Graphics, textRect, ButtonState.Flat);
                    if (selectedValueIndex == i)
                    {
                        e.Graphics.DrawRectangle(SelectedAdornerPen, textRect);
                    }

                    textRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                    e.Graphics.DrawString(itemTexts[i], AdornerFont, AdornerItemTextBrush, textRect,
                        HorizontalTextFormat);
                    x += _itemWidths[i] + FieldItemsHorzSpace;
                }
            }
            else
            {
                // Clearing the widths makes later hit tests miss while there are no labels.
                _itemWidths = Array.Empty<int>();
            }
        }
    }
}
