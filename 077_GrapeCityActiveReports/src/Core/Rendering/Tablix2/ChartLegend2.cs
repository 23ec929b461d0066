/*
 * Builds a chart legend from series views plus extra custom entries, then arranges the entries as
 * a grid of vertical stacks inside a horizontal stack. Prepare gathers and prepares the entries
 * into legendItems. BuildLayout then gives this element a fresh layout with new columns on every
 * pass, so columns from an earlier pass never linger. Draw records the legend's area, in pixels,
 * with a measurement context when one is given.
 */
#pragma warning disable 1591

using System.Collections;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal class ChartLegend2 : ChartElementBase
    {
        /// <summary>
        /// Column makes MaxItemsPerColRow columns. Row makes enough columns that each row holds at
        /// most MaxItemsPerColRow entries. Table aims for a roughly square grid.
        /// </summary>
        public enum ItemsLayout { Column, Row, Table }
        private LegendItemCollection customLegendItems;
        public LegendItemCollection CustomLegendItems
        {
            get { return this.customLegendItems; }
            set { this.customLegendItems = value; }
        }

        /// <summary>
        /// BuildLayout reads this as a column count or as a row length, depending on InnerLayout;
        /// it starts at 1.
        /// </summary>
        private int maxItemsPerColRow = 1;
        public int MaxItemsPerColRow
        {
            get { return this.maxItemsPerColRow; }
            set { this.maxItemsPerColRow = value; }
        }
        /// <summary>
        /// Holds the LegendItem3 entries in layout order, series entries first and custom entries
        /// after; Prepare rebuilds it on each pass.
        /// </summary>
        private ArrayList legendItems;

        private SeriesViewCollection seriesViews;
        public SeriesViewCollection SeriesViews
        {
            get
            {
                // Created on first access, so callers can add views without setting up the
                // collection.
                if (this.seriesViews == null)
                {
                    this.seriesViews = new SeriesViewCollection();
                }

                return this.seriesViews;
            }
        }

        private bool isHorizontal;
        public bool IsHorizontal
        {
            get { return this.isHorizontal; }
            set { this.isHorizontal = value; }
        }
        private ItemsLayout innerLayout;
        public ItemsLayout InnerLayout
        {
            get { return this.innerLayout; }
            set { this.innerLayout = value; }
        }
        /// <summary>
        /// Zero elasticity on both axes means a StackLayout holding the legend never gives it a
        /// share of spare room.
        /// </summary>
        public override float VerticalElasticity
        {
            get { return 0f; }
        }

        public override float HorizontalElasticity
        {
            get { return 0f; }
        }
        public override void Prepare(LayoutDevice device)
        {
            // The list is reused between passes; on the first pass it is sized to the number of
            // series views.
            if (this.legendItems != null)
            {
                this.legendItems.Clear();
            }
            else
            {
                this.legendItems = new ArrayList(this.SeriesViews.Count);
            }

            foreach (SeriesView r1 in this.SeriesViews)
            {
                // Skips a view that is hidden, has no series, has a hidden series, or is excluded
                // from the legend.
                if (!r1.Visible || r1.Series == null
                    || !r1.Series.Visible || !r1.DisplayInLegend)
                {
                    continue;
                }

                // The series renderer decides how many entries a view yields; a null result adds
                // none.
                LegendItem3[] items = r1.Series.Renderer.CreateLegendItems(r1);
                if (items != null)
                {
                    foreach (LegendItem3 item in items)
                    {
                        this.legendItems.Add(item);
                    }
                }
            }

            if (this.customLegendItems != null)
            {
                // Custom entries are wrapped so the layout treats them like series entries.
                foreach (LegendItem2 r in this.customLegendItems)
                {
                    this.legendItems.Add(new CustomLegendItem(r));
                }
            }

            foreach (LegendItem3 item in this.legendItems)
            {
                // The font is assigned before each entry's Prepare, so that call works with the
                // legend's font.
                item.Font = this.Font;
                item.Prepare(device);
            }
            // Columns are rebuilt only after every entry is prepared, and before the base
            // preparation runs.
            this.BuildLayout();
            base.Prepare(device);
        }

        private void BuildLayout()
        {
            // Replaces any earlier layout, so an empty legend ends with an empty horizontal stack.
            StackLayout.CreateLayout(this, StackLayout.Orientation.Horizontal);
            if (this.legendItems.Count == 0) return;
            int colCount;
            ChartElementBase[] cols;
            switch (this.InnerLayout)
            {
                case ItemsLayout.Column:
                    // Example with 7 entries and MaxItemsPerColRow 2: Column gives 2 columns, Row
                    // gives ceil(7/2) = 4 columns, and Table gives ceil(sqrt 7) = 3 columns.
                    colCount = this.MaxItemsPerColRow;
                    break;
                case ItemsLayout.Row:
                    colCount = (int)System.Math.Ceiling((float)this.legendItems.Count / (float)this.MaxItemsPerColRow);
                    break;
                default:
                    colCount = (int)System.Math.Ceiling(System.Math.Sqrt(this.legendItems.Count));
                    break;
            }

            cols = new ChartElementBase[colCount];
            for (int i = 0; i < colCount; i++)
            {
                ChartElementBase col = new ChartElementBase();
                StackLayout.CreateLayout(col, StackLayout.Orientation.Vertical);
                cols[i] = col;
                this.Layout.AddComponent(col, StackLayout.Alignment.Near);
            }

            if (this.IsHorizontal)
            {
                // Round-robin: entry i goes into column i mod colCount, so the entries read across
                // rows. For example, 7 entries in 3 columns fill them 3, 2, 2.
                int colIndex = 0;
                foreach (LegendItem3 r in this.legendItems)
                {
                    cols[colIndex].Layout.AddComponent(r);
                    if (++colIndex >= colCount) colIndex = 0;
                }
            }
            else
            {
                int colIndex = 0;
                // Fills each column up to itemsInCol before moving on; 7 entries in 3 columns give
                // itemsInCol 3 and columns of 3, 3, 1. Rounding up keeps curCol inside the array,
                // though trailing columns can stay empty: 5 entries in 4 columns give 2, 2, 1, 0.
                int itemsInCol = (int)System.Math.Ceiling((float)this.legendItems.Count / (float)colCount);
                int curCol = 0;
                foreach (LegendItem3 r in this.legendItems) //fill vertically
                {
                    cols[curCol].Layout.AddComponent(r);
                    if (++colIndex >= itemsInCol)
                    {
                        ++curCol;
                        colIndex = 0;
                    }
                }
            }
        }

        public override void Draw(DrawingDevice device, MeasurementContext measurementsContext)
        {
            base.Draw(device, measurementsContext);
            // Without a context, only the base drawing happens.
            if (measurementsContext == null) return;

            // Border weight counts only when a border line is actually drawn.
            float bw = 0;
            if (this.Border.Line.Style != LineStyle.None)
            {
                bw = this.Border.Line.Weight;
            }

            RectangleF bnds = this.BoundRect;
            // Inflating by the weight on each side makes the reported area include the border.
            bnds.Inflate(bw, bw);
            float horzTwip = measurementsContext.TwipsPerPixelX;
            float vertTwip = measurementsContext.TwipsPerPixelY;
            // Converts twips to pixels; for example, X = 1440 at 15 twips per pixel becomes 96.
            RectangleF rect = new RectangleF(
                bnds.X / horzTwip,
                bnds.Y / vertTwip,
                bnds.Width / horzTwip,
                bnds.Height / vertTwip);

            measurementsContext.AddMeasure(new ChartPartArea(
                ChartParts.ChartLegend,
                rect,
                0));
        }
    }
}
