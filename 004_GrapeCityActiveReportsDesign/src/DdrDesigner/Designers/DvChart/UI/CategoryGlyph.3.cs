using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    /// <summary>
    /// Data adornment for the chart categories.
    /// </summary>
    internal sealed class CategoryGlyph : BaseDataAdornerGlyph
    {
        // Button area left after the header by the last Paint.
        private Rectangle _itemsRect;

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryGlyph"/> class.
        /// </summary>
        /// <param name="designer">Parent designer.</param>
        /// <param name="changeSelectedEncodingType">Action which should be called on an adornment click.</param>
        public CategoryGlyph(DvChartDesigner designer, Action<PlotGlyphType> changeSelectedEncodingType)
            : base(designer)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DvChartCategoriesHeaderText;
            _image = ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.DvChartCategory);
            // Starts with no buttons until the first Paint supplies widths.
            _itemWidths = new int[0];
            _changeSelectedEncodingType = changeSelectedEncodingType;
        }

        /// <summary>
        /// Adornment bounds.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                // Without a designer there is no client area, so an empty rectangle is returned.
                if (_designer == null)
                {
                    return default(Rectangle);
                }

                Rectangle clientRect = DesignerUtilities.GetClientRectangle(_designer);
                Rectangle adornerHeaderRect = new Rectangle(
                    clientRect.Left,
                    clientRect.Top,
                    clientRect.Width,
                    DataAdornerHeight);
                // The adornment sits directly below the chart client area, one DataAdornerHeight
                // tall.
                adornerHeaderRect.Y += clientRect.Height;
                return adornerHeaderRect;
            }
        }

        /// <summary>
        /// Context for the undo/redo operation.
        /// </summary>
        public override Guid UIContext => DvChartUIContexts.DvChartCategoryUIContext;

        /// <summary>
        /// Gets the object at the given point.
        /// </summary>
        /// <param name="pt">The point to test.</param>
        /// <returns>The selected category value, or the chart component.</returns>
        internal override object GetObjectAtPoint(Point pt)
        {
            int selIndex = -1;
            Rectangle itemRect = _itemsRect;
            // The hit test uses the button area stored by Paint and repeats its paddings and
            // spacing so a click lands on the button drawn there; change both methods together.
            int itemLeft = itemRect.Left + FieldItemsHorzPadding;
            int itemTop = itemRect.Top + FieldItemsVertPadding;
            int itemHeight = itemRect.Height - (2 * FieldItemsVertPadding);

            // _itemWidths is the array the last Paint stored, so before the first Paint, or after
            // a Paint with no labels, it is empty and every click selects the chart.
            for (int i = 0; i < _itemWidths.Length; i++)
            {
                Rectangle rItem = new Rectangle(itemLeft, itemTop, _itemWidths[i], itemHeight);
                if (rItem.Contains(pt))
                {
                    selIndex = i;
                    break;
                }

                // Each button starts after the previous width plus FieldItemsHorzSpace; with
                // widths 40 and 60 and spacing 4, the second button starts 44 pixels past the
                // first.
                itemLeft += _itemWidths[i] + FieldItemsHorzSpace;
            }

            if (selIndex >= 0)
            {
                _designer.SelectedItem = _designer.GetPlotCategoryValue(selIndex);
                _changeSelectedEncodingType(PlotGlyphType.Category);
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            // The same index is returned as was stored in SelectedItem, and a miss always yields
            // the chart component.
            return selIndex < 0 ? _designer.Component : _designer.SelectedItem;
        }

        /// <summary>
        /// Paints the <see cref="CategoryGlyph"/>.
        /// </summary>
        /// <param name="e">The <see cref="PaintEventArgs"/> to raise the event</param>
        public override void Paint(PaintEventArgs e)
        {
            Rectangle headerRect = new Rectangle(
                Bounds.Left,
                Bounds.Top + AdornerPaddingWidth,
                Bounds.Width,
                DataAdornerHeight - AdornerPaddingWidth);
            e.Graphics.FillRectangle(AdornerBorderBrush, headerRect);

            // Inflate by half of border width to avoid drawing over the bounds.
            headerRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);

            List<string> itemText = _designer.GetPlotCategoryValueLabel(out var selIndex);

            // DrawHeader returns the area left for the buttons, so the background and button
            // layout use the rectangle after the header.
            headerRect = DrawHeader(e.Graphics, headerRect);
            _itemsRect = headerRect;

            e.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

            if (itemText != null && itemText.Count > 0)
            {
                // The widths are kept so that GetObjectAtPoint can hit-test the buttons drawn
                // here.
                _itemWidths = GetItemWidths(itemText, headerRect.Width);

                int itemLeft = headerRect.Left + FieldItemsHorzPadding;
                int itemTop = headerRect.Top + FieldItemsVertPadding;
                int itemHeight = headerRect.Height - (2 * FieldItemsVertPadding);

                for (int i = 0; i < _itemWidths.Length; i++)
                {
                    Rectangle rItem = new Rectangle(itemLeft, itemTop, _itemWidths[i], itemHeight);
                    ControlPaint.DrawButton(e.Graphics, rItem, ButtonState.Normal | ButtonState.Flat);
                    if (selIndex == i)
                    {
                        e.Graphics.DrawRectangle(SelectedAdornerPen, rItem);
                    }

                    // The label is inset by ItemTextPadding so the text does not touch the button
                    // edge.
                    rItem.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                    e.Graphics.DrawString(itemText[i], AdornerFont, AdornerItemTextBrush, rItem, HorizontalTextFormat);

                    itemLeft += _itemWidths[i] + FieldItemsHorzSpace;
                }
            }
            else
            {
                // Clearing the widths stops clicks from matching buttons that are no longer drawn.
                _itemWidths = new int[0];
            }
        }
    }
}
