/*
 * Category box of the chart data adorner, placed just under the series glyph and shifted right by
 * the client width. It lists the selected plot's category labels as flat buttons stacked without
 * gaps and outlines the one the designer reports as selected. A click on a button selects the plot
 * category designer at that index and reports the Category glyph type through the callback. A
 * click anywhere else selects the chart component. Items are rebuilt on every paint, so clicks are
 * matched against the last painted bounds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using Font = System.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class CategoryGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Supplied by DataAdorner to record which kind of glyph was last clicked.
        /// </summary>
        private readonly Action<PlotGlyphType> _changeSelectedEncodingType;

        public CategoryGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedEncodingType)
            : base(designer, adorner)
        {
            _text = Resources.Ddr.Resources.CategoriesGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartCategory);
            _changeSelectedEncodingType = changeSelectedEncodingType;
        }

        public override Rectangle Bounds
        {
            get
            {
                // Without a designer the bounds are empty, so hit testing and painting cover
                // nothing.
                if (_designer == null)
                {
                    return new Rectangle();
                }

                // Gets the designer non-scaled client rectangle.
                Rectangle clientRect = DesignerHelpers.GetClientRectangle(_designer);

                // Sets the Bounds's left field to start exactly 
                // at the left client rectangle's point.
                var left = clientRect.Left;

                // Sets the Bounds's top field to start exactly at 
                // the adorner's bottom rectangle border.
                var top = _adorner.SeriesGlyph.Bounds.Bottom;

                var width = GetItemWidth(clientRect);
                var height = GetItemsHeight();

                var result = new Rectangle(left, top, width, height);
                // Moves the box to the right edge of the client area. A client rectangle at left
                // 10 and width 300 puts the box at X 310.
                result.X += clientRect.Width;

                return result;
            }
        }

        /// <summary>
        /// With more than one category grouping the box gets one row per grouping plus two;
        /// otherwise it gets three rows. With 4 groupings and a 24-pixel row that is 6 * 24 = 144.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int height = GetItemHeight();
            if (_designer.SelectedPlot.CategoryGroupings.Count > 1)
            {
                height *= _designer.SelectedPlot.CategoryGroupings.Count + 2;
            }
            else
            {
                height *= 3;
            }

            return height;
        }

        public override Guid UIContext => UIContexts.DvChartCategoryUIContext;

        internal override object GetObjectAtPoint(Point position)
        {
            // Takes the first item whose last painted bounds contain the point.
            int index = -1;
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Bounds.Contains(position))
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                // SelectedItem is assigned before the callback, so the new category designer is
                // already selected when the glyph type changes.
                _designer.SelectedItem = _designer.GetPlotCategoryDesigner(index);
                _changeSelectedEncodingType.Invoke(PlotGlyphType.Category);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // Returns the category designer on a hit and the chart component on a miss, the same
            // object just put in SelectedItem.
            return index < 0 ? _designer.Component : _designer.SelectedItem;
        }

        public override void Paint(PaintEventArgs pe)
        {
            // The border-coloured rectangle starts AdornerPaddingWidth right of the bounds and
            // ends DataAdornerWidth from the left edge. The inner area painted over it leaves the
            // border visible.
            Rectangle rect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);
            pe.Graphics.FillRectangle(AdornerBorderBrush, rect);

            if (_adorner.HasLegends() ||
                _adorner.HasSeriesGroupings())
            {
                // When a legend or series group box follows below, only the sides are inset, so no
                // bottom border separates the boxes.
                rect.Inflate(-AdornerBorderWidth / 2, 0);
            }
            else
            {
                // Shrinking both ways and then moving up by half the border keeps the top edge and
                // leaves a full border strip at the bottom only. With Y 0, height 100 and border
                // 4, this gives Y 0 and height 96.
                rect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
                rect.Y -= AdornerBorderWidth / 2;
            }

            int selectedIndex;
            List<string> names = _designer.GetPlotCategoryValueLabel(out selectedIndex);

            // Rebuilt from the current labels on every paint.
            _items.Clear();
            foreach (var name in names)
            {
                _items.Add(new MenuItem() { Text = name });
            }

            rect = DrawHeader(pe.Graphics, rect);

            pe.Graphics.FillRectangle(AdornerBackgroundBrush, rect);

            int itemHeight = GetItemHeight();

            int left = rect.Left;
            int top = rect.Top;
            int width = rect.Width;

            int itemWidth;
            for (int i = 0; i < _items.Count; i++)
            {
                // Each button spans the inner width minus padding on both sides. The first button
                // is lowered by the vertical padding, and later ones follow directly below.
                itemWidth = width - (2 * FieldItemsHorzPadding);
                MenuItem item = _items[i];
                Rectangle itemRect = new Rectangle(left + FieldItemsHorzPadding, top + FieldItemsVertPadding, itemWidth, itemHeight);
                item.Bounds = itemRect;

                ControlPaint.DrawButton(pe.Graphics, itemRect, ButtonState.Flat);
                itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                pe.Graphics.DrawString(item.Text, AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);

                top += itemHeight;

                // The outline is drawn on the text-inset rectangle, inside the button's flat
                // border.
                if (selectedIndex == i)
                {
                    // draw rectangle around item
                    pe.Graphics.DrawRectangle(SelectedAdornerPen, itemRect);
                }
            }
        }
    }
}
