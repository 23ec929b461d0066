/*
 * The Categories panel of the chart adorner. It sits just right of the chart's client area, below
 * the series panel. Its height grows with the number of category groupings in the selected plot.
 * Clicking an item selects that category's designer and reports the Category encoding type through
 * the callback.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commanding;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal sealed partial class CategoryGlyph : BaseDataAdornerGlyph
    {
        /// <summary>
        /// The text and icon set here are what DrawHeader paints.
        /// </summary>
        public CategoryGlyph(DvChartDesigner designer, DataAdorner adorner, Action<PlotGlyphType> changeSelectedEncodingType) : base(designer, adorner)
        {
            _text = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.CategoriesGlyphLabel;
            _image = ImageTools.MakeTransparentCopy(CommonResources.DvChartCategory);
            _changeSelectedEncodingType = changeSelectedEncodingType;
        }

        /// <summary>
        /// Returns an empty rectangle before a designer is attached. x starts at the client left
        /// and is then shifted by the client width, so the panel sits just outside the right edge.
        /// Its top lines up with the bottom of the series panel.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                if (_designer == null) return new ();
                var totalBounds = DesignerHelper.GetClientRectangle(_designer);
                var x = totalBounds.Left;
                var y = _adorner.SeriesGlyph.Bounds.Bottom;
                var r = new Rectangle(x, y, GetItemWidth(totalBounds), GetItemsHeight());
                r.X += totalBounds.Width;
                return r;
            }
        }

        /// <summary>
        /// One row for each grouping plus two. A single grouping or none gives three rows: for
        /// example, 3 groupings give 5 rows and 1 grouping gives 3.
        /// </summary>
        protected override int GetItemsHeight()
        {
            int itemsHeight = GetItemHeight();
            if (_designer.SelectedPlot.CategoryGroupings.Count > 1)
                itemsHeight *= (_designer.SelectedPlot.CategoryGroupings.Count + 2);
            else
                itemsHeight *= 3;
            return itemsHeight;
        }

        public override Guid UIContext => DesignUIContexts.DvChartCategoryUIContext;

        /// <summary>
        /// The first item containing the point wins. A hit selects the category designer at that
        /// index, and a miss selects the whole chart.
        /// </summary>
        internal override object? GetObjectAtPoint(Point p)
        {
            var index = -1;
            for (var i = 0; i < _items.Count; i++)
            {
                if (_items[i].Bounds.Contains(p))
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                _designer.SelectedItem = _designer.GetPlotCategoryDesigner(index);
                _changeSelectedEncodingType(PlotGlyphType.Category);
            }
            else
                _designer.SelectedItem = _designer.Component;

            return index < 0 ? _designer.Component : _designer.SelectedItem;
        }
    }
}
