/*
 * Draws the legend panel as a vertical menu of up to three entries for color, shape and size, and
 * maps clicks to the matching legend component in the designer. The ShowColor, ShowShape and
 * ShowSize flags decide which entries Paint builds through GetMenu. GetMenu can also move the
 * active entry to follow the designer's current selection. Under the active entry, Paint draws one
 * sub-button with that legend's value label and records entry and sub-button rectangles.
 * GetObjectAtPoint and ActiveMenu index the menu list that Paint built, so they need Paint to have
 * run first. A click selects the active entry's component, reports its glyph type through the
 * callback and invalidates the behavior service so the panel repaints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed class LegendSeriesGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// Position in _menu of the expanded entry; set by clicks and by GetMenu when the
        /// designer's selection is a legend designer.
        /// </summary>
        private int _activeMenuIndex = 0;
        /// <summary>
        /// Replaced on every paint by GetMenu; null until the first paint.
        /// </summary>
        private List<MainMenuItem> _menu;
        private readonly Action<PlotGlyphType> _changeSelectedGlyphType;

        public LegendSeriesGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> callback)
            : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.LegendsGlyphLabel;
            _image = ImageHelper2.MakeTransparentCopy(CommonResources.DvChartEncodings);
            _changeSelectedGlyphType = callback;
        }

        /// <summary>
        /// Glyph type of the expanded entry; throws if _menu is still null or the index is outside
        /// the current menu.
        /// </summary>
        public PlotGlyphType ActiveMenu => _menu[_activeMenuIndex].GlyphType;
        /// <summary>
        /// These flags choose which entries GetMenu adds, always in color, shape, size order.
        /// </summary>
        public bool ShowColor { get; set; }
        public bool ShowShape { get; set; }
        public bool ShowSize { get; set; }

        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null)
                {
                    return default(Rectangle);
                }

                Rectangle bounds = DesignerHelpers.GetClientRectangle(_designer);
                // Fixed height of five rows plus three vertical paddings, whatever the number of
                // entries shown.
                int itemHeight = GetItemHeight() * 5 + FieldItemsVertPadding * 3;
                // Stacked directly below the series-group panel and moved past the client
                // rectangle's right edge.
                var glyphBounds = new Rectangle(bounds.Left, _adorner.SeriesGroupGlyph.Bounds.Bottom, GetItemWidth(bounds), itemHeight);
                glyphBounds.X += bounds.Width;

                return glyphBounds;
            }
        }

        /// <summary>
        /// Maps the active entry's type to its context id; any type other than color, shape or size
        /// throws.
        /// </summary>
        public override Guid UIContext
        {
            get
            {
                switch (ActiveMenu)
                {
                    case PlotGlyphType.Color:
                        return UIContexts.DvChartColorUIContext;
                    case PlotGlyphType.Shape:
                        return UIContexts.DvChartShapeUIContext;
                    case PlotGlyphType.Size:
                        return UIContexts.DvChartSizeUIContext;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        internal override object GetObjectAtPoint(Point point)
        {
            // Only main entries are hit-tested. A click elsewhere, including on the sub-button
            // under the active entry, leaves _activeMenuIndex unchanged, so it selects the already
            // active legend.
            for (int i = 0; i < _menu.Count; i++)
            {
                var item = _menu[i];
                if (item.Bounds.Contains(point))
                {
                    _activeMenuIndex = i;
                    break;
                }
            }

            if (_activeMenuIndex >= 0)
            {
                // Selects the component for the active legend and reports its type to the owner.
                _designer.SelectedItem = GetSelectedComponent(ActiveMenu);
                _changeSelectedGlyphType(ActiveMenu);
                // Invalidation forces a repaint so the newly active entry expands and takes the
                // highlight color.
                _designer.BehaviorService.Invalidate();
            }
            else
            {
                _designer.SelectedItem = _designer.Component;
            }

            return _designer.SelectedItem;
        }

        /// <summary>
        /// Returns the designer's value component for the given legend type; any other type throws.
        /// </summary>
        private IComponent GetSelectedComponent(PlotGlyphType type)
        {
            switch (type)
            {
                case PlotGlyphType.Color:
                    return _designer.GetPlotColorValue();
                case PlotGlyphType.Shape:
                    return _designer.GetPlotShapeValue();
                case PlotGlyphType.Size:
                    return _designer.GetPlotSizeValue();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public override void Paint(PaintEventArgs e)
        {
            Rectangle aRect = new Rectangle(Bounds.Left + AdornerPaddingWidth, Bounds.Top, DataAdornerWidth - AdornerPaddingWidth, Bounds.Height);

            e.Graphics.FillRectangle(AdornerBorderBrush, aRect);

            aRect.Inflate(-AdornerBorderWidth / 2, -AdornerBorderWidth / 2);
            // After the inset, moving the top back up leaves the frame on the left, right and
            // bottom.
            aRect.Y -= AdornerBorderWidth / 2;

            // The menu is rebuilt before drawing so the flags and the designer's selection are
            // picked up on every paint.
            _menu = GetMenu();

            Rectangle headerRect = DrawHeader(e.Graphics, aRect);

            e.Graphics.FillRectangle(AdornerBackgroundBrush, headerRect);

            if (_menu != null && _menu.Count > 0)
            {
                var itemHeight = GetItemHeight();
                var fieldItemPosX = headerRect.Left;
                var fieldItemPosY = headerRect.Top;
                var fieldItemWidth = headerRect.Width;
                for (int i = 0; i < _menu.Count; i++)
                {
                    var item = _menu[i];
                    // Only the active entry gets the caption color and the expanded sub-button;
                    // the others are light gray.
                    var isActive = _activeMenuIndex == i;
                    var itemRect = new Rectangle(fieldItemPosX, fieldItemPosY, fieldItemWidth, itemHeight);
                    item.Bounds = itemRect;
                    
                    e.Graphics.FillRectangle(new SolidBrush(isActive ?
                        Color.FromKnownColor(KnownColor.ActiveCaption) : Color.LightGray), itemRect);
                    itemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                    
                    // A null entry text is drawn as an empty string.
                    e.Graphics.DrawString(item.Text ?? "", AdornerFont, AdornerItemTextBrush, itemRect, HorizontalTextFormat);
                     
                    // Advance past the entry row before any sub-button, so the sub-button sits
                    // directly under its entry.
                    fieldItemPosY += itemHeight;
                    var subMenu = item.Item;
                    if (isActive)
                    {
                        int visibleItems = 0;
                        // The sub-button is drawn only when the legend has a value label;
                        // otherwise no extra row is used.
                        if (!string.IsNullOrEmpty(subMenu.Text))
                        {
                            visibleItems = 1;
                            var subItemRect = new Rectangle(fieldItemPosX + FieldItemsHorzPadding, fieldItemPosY + FieldItemsVertPadding,
                                fieldItemWidth - 2*FieldItemsHorzPadding, itemHeight);
                            subMenu.Bounds = subItemRect;
                            ControlPaint.DrawButton(e.Graphics, subItemRect, ButtonState.Flat);

                            subItemRect.Inflate(-ItemTextPadding.Width, -ItemTextPadding.Height);
                            e.Graphics.DrawString(subMenu.Text, AdornerFont, AdornerItemTextBrush, subItemRect, HorizontalTextFormat);
                            fieldItemPosY += itemHeight;

                            // The sub-button is outlined when the designer's current selection is
                            // the active legend's value component.
                            if (_designer.SelectedItem == GetSelectedComponent(ActiveMenu)) 
                                e.Graphics.DrawRectangle(SelectedAdornerPen, subItemRect);
                        }

                        // The rows used are the entries plus at most one sub-button; that count
                        // feeds the leftover-height figure.
                        int freeSpace = headerRect.Height - itemHeight * (_menu.Count + visibleItems);
                        fieldItemPosY += freeSpace;
                    }
                }
            }
        }

        /// <summary>
        /// Reads all three value labels up front and builds entries only for enabled flags.
        /// </summary>
        private List<MainMenuItem> GetMenu()
        {
            string colorLabel = _designer.GetPlotColorValueLabel();
            string shapeLabel = _designer.GetPlotShapeValueLabel();
            string sizeLabel = _designer.GetPlotSizeValueLabel();

            var menu = new List<MainMenuItem>();
            if (ShowColor)
            {
                // The active index follows the designer when its current selection is the color
                // legend designer.
                if (_designer.SelectedItem == _designer.SelectedPlot.ColorLegendDesigner) _activeMenuIndex = 0;
                menu.Add(new MainMenuItem(PlotGlyphType.Color)
                { 
                    Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ColorLegendGlyphLabel,
                    Item = new MenuItem { Text = colorLabel }
                });
            }
            if (ShowShape)
            {

                // Likewise, a selected shape legend designer makes index 1 active.
                if (_designer.SelectedItem == _designer.SelectedPlot.ShapeLegendDesigner) _activeMenuIndex = 1;
                menu.Add(new MainMenuItem(PlotGlyphType.Shape)
                { 
                    Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ShapeLegendGlyphLabel,
                    Item = new MenuItem { Text = shapeLabel }
                });
            }
            if (ShowSize)
            {

                // The size entry's index is 2 after a shape entry, otherwise 1.
                if (_designer.SelectedItem == _designer.SelectedPlot.SizeLegendDesigner) _activeMenuIndex = ShowShape ? 2 : 1;
                menu.Add(new MainMenuItem(PlotGlyphType.Size)
                { 
                    Text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.SizeLegendGlyphLabel,
                    Item = new MenuItem { Text = sizeLabel }
                });
            }

            return menu;
        }

        /// <summary>
        /// A top-level menu entry carrying its legend type and the single sub-item shown when it is
        /// active.
        /// </summary>
        private class MainMenuItem: MenuItem
        {
            public MainMenuItem(PlotGlyphType glyph)
            {
                GlyphType = glyph;
            }

            public PlotGlyphType GlyphType { get; }
            /// <summary>
            /// Defaults to an empty sub-item, so Item is never null unless it is assigned null.
            /// </summary>
            public MenuItem Item { get; set; } = new MenuItem();
        }

        /// <summary>
        /// Text and last painted rectangle of one row; the bounds are kept for hit testing.
        /// </summary>
        private class MenuItem
        {
            public string Text { get; set; }
            public Rectangle Bounds { get; set; }
        }
    }
}
