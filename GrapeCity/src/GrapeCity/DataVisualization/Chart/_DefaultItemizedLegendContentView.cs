/*
 * Arranges the visible items of an itemized legend as rows when the orientation is horizontal, and
 * as columns for any other orientation. _measure measures each visible item view and, if no layout
 * exists yet, builds one row or one column of cells from them. For a wrapping legend, each
 * _enlarge call rearranges that layout one step and saves the previous arrangement in the shared
 * layout context, which _restore can put back. _layoutInnerContent then walks the rows or columns
 * and places each item view. _init drops both the layout and the saved copy, so the next _measure
 * rebuilds from scratch.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart {
    public class _DefaultItemizedLegendContentView : _ItemizedLegendContentView {
        /// <summary>
        /// Column layout used when the orientation is not horizontal; built by _measure only while
        /// it is null, changed by _enlarge and _restore, and reset to null by _init.
        /// </summary>
        private LegendItemLayoutColumns _generatedColumns;

        /// <summary>
        /// Row layout used for horizontal orientation, with the same lifecycle as
        /// _generatedColumns.
        /// </summary>
        private LegendItemLayoutRows _generatedRows;

        /// <summary>
        /// Holds the rows or columns as they were just before the latest _enlarge step, so _restore
        /// can reinstate them; only one step is kept because every _enlarge overwrites it.
        /// </summary>
        private readonly LegendItemLayoutContext legendItemLayoutContext;

        /// <summary>
        /// Visible item views collected by the latest _measure, in the order _legendItemViews
        /// returned them.
        /// </summary>
        private System.Collections.Generic.List<ILegendItemView> _layoutedItemViews;

        public _DefaultItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data)
            : base(itemizedLegendView, data, default) {
            // The context is created once per instance and reused; _init only clears its saved
            // rows and columns.
            this.legendItemLayoutContext = new LegendItemLayoutContext();
        }

        public override System.Collections.Generic.List<ILegendItemView> _layoutedLegendItemViews() {
            return this._layoutedItemViews;
        }

        /// <summary>
        /// Forces the next _measure to regenerate the layout from the current items instead of
        /// reusing an enlarged one.
        /// </summary>
        public override void _init(ISize rect) {
            this._generatedColumns = null;
            this._generatedRows = null;
            LegendItemLayoutContext ctx = this.legendItemLayoutContext;
            // With both saved copies cleared, a _restore before the next _enlarge leaves the
            // layout unchanged.
            ctx.rows = null;
            ctx.cols = null;
        }

        /// <summary>
        /// Builds a single column holding one cell per item, in item order; wrapping into more
        /// columns happens later through _enlarge.
        /// </summary>
        private LegendItemLayoutColumns _generateSymbolColumn(System.Collections.Generic.List<ILegendItemView> items) {
            // The panel receives the legend title position, replaced by None when the legend has
            // no title.
            GrapeCity.DataVisualization.Options.Position labelPosition = this._itemizedLegendView()._titlePosition();
            if (!this._itemizedLegendView()._hasTittle()) {
                labelPosition = GrapeCity.DataVisualization.Options.Position.None;
            }
            bool firstSymbolColumn;
            // The symbol is counted inside the cell only when the orientation is not horizontal
            // and the label sits at Top or Bottom; in every other case this is false.
            if (this._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal) {
                firstSymbolColumn = false;
            } else if (this._itemizedLegendView()._labelPosition() == GrapeCity.DataVisualization.Options.Position.Top) {
                firstSymbolColumn = true;
            } else {
                firstSymbolColumn = this._itemizedLegendView()._labelPosition() == GrapeCity.DataVisualization.Options.Position.Bottom;
            }
            LegendItemLayoutColumns panel = new LegendItemLayoutColumns(firstSymbolColumn, labelPosition);
            LegendItemLayoutColumn column = new LegendItemLayoutColumn(panel);
            panel.push(column);
            {
                System.Collections.Generic.List<ILegendItemView>.Enumerator itemEnumerator = items.GetEnumerator();
                try {
                    while (itemEnumerator.MoveNext()) {
                        ILegendItemView item = itemEnumerator.Current;
                        ISize cellSize = item.itemSize;
                        // When the symbol is not counted, its width is taken off the cell: an item
                        // of 80x20 with a 12x12 symbol gives a 68x20 cell.
                        if (!firstSymbolColumn) {
                            cellSize = new Size(item.itemSize.width - item.symbolSize.width, item.itemSize.height);
                        }
                        _LegendItemLayoutRect layoutRect = new _LegendItemLayoutRect(cellSize, item);
                        column.push(layoutRect);
                    }
                }
                finally {
                    itemEnumerator.Dispose();
                }
            }
            return panel;
        }

        /// <summary>
        /// Row counterpart of _generateSymbolColumn: a single row holding one cell per item, which
        /// _enlarge can later split into more rows.
        /// </summary>
        private LegendItemLayoutRows _generateSymbolRow(System.Collections.Generic.List<ILegendItemView> items) {
            GrapeCity.DataVisualization.Options.Position labelPosition = this._itemizedLegendView()._titlePosition();
            if (!this._itemizedLegendView()._hasTittle()) {
                labelPosition = GrapeCity.DataVisualization.Options.Position.None;
            }
            bool firstSymbolRow;
            // The symbol is counted inside the cell only for horizontal orientation with the label
            // at Right or Left.
            if (this._orientation() != GrapeCity.DataVisualization.Chart.Orientation.Horizontal) {
                firstSymbolRow = false;
            } else if (this._itemizedLegendView()._labelPosition() == GrapeCity.DataVisualization.Options.Position.Right) {
                firstSymbolRow = true;
            } else {
                firstSymbolRow = this._itemizedLegendView()._labelPosition() == GrapeCity.DataVisualization.Options.Position.Left;
            }
            LegendItemLayoutRows rows = new LegendItemLayoutRows(firstSymbolRow, labelPosition);
            LegendItemLayoutRow row = new LegendItemLayoutRow(rows);
            rows.push(row);
            {
                System.Collections.Generic.List<ILegendItemView>.Enumerator itemEnumerator = items.GetEnumerator();
                try {
                    while (itemEnumerator.MoveNext()) {
                        ILegendItemView item = itemEnumerator.Current;
                        ISize cellSize = item.itemSize;
                        // Otherwise the symbol height is taken off the cell: an item of 60x30 with
                        // a 10x10 symbol gives a 60x20 cell.
                        if (!firstSymbolRow) {
                            cellSize = new Size(item.itemSize.width, item.itemSize.height - item.symbolSize.height);
                        }
                        _LegendItemLayoutRect layoutRect = new _LegendItemLayoutRect(cellSize, item);
                        row.push(layoutRect);
                    }
                }
                finally {
                    itemEnumerator.Dispose();
                }
            }
            return rows;
        }

        /// <summary>
        /// Performs one wrapping step and returns the room it gained along the wrapping direction,
        /// or null when no step applies. A vertical legend trades height for width through its
        /// columns, and a horizontal one trades width for height through its rows.
        /// </summary>
        public override ISize _enlarge() {
            if (!this._itemizedLegendView()._wrapping()) {
                return base._enlarge();
            }
            if (this._itemizedLegendView()._isVertical()) {
                if (this._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal) {
                    // A vertical legend only wraps a column layout, so with horizontal orientation
                    // no step is possible.
                    return null;
                }
                double tmp = this._generatedColumns.height;
                double width = this._generatedColumns.width;
                // Copy taken before enlarge so that _restore can undo exactly this step.
                this.legendItemLayoutContext.cols = this._generatedColumns.copy(this._generatedColumns.Columns);
                this._generatedColumns.enlarge();
                double rtn = tmp - this._generatedColumns.height;
                // The gain is limited by a side title. Example: height 200 shrinks to 120 with a
                // 150-high title at Left, so rtn is 200 - 150 = 50 instead of 80.
                if (this._generatedColumns.height < this._itemizedLegendView().titleSize.height && (this._itemizedLegendView()._titlePosition() == GrapeCity.DataVisualization.Options.Position.Right || this._itemizedLegendView()._titlePosition() == GrapeCity.DataVisualization.Options.Position.Left)) {
                    rtn = tmp - this._itemizedLegendView().titleSize.height;
                }
                // Whatever width the extra columns add is carried into the legend view's own size,
                // so it stays in step with the layout.
                this._itemizedLegendView().size.width += this._generatedColumns.width - width;
                // Zero or negative means the step saved no height, which the caller sees as null.
                if (rtn <= 0d) {
                    return null;
                }
                return new Size(this._itemizedLegendView().size.width, rtn);
            } else {
                if (this._orientation() != GrapeCity.DataVisualization.Chart.Orientation.Horizontal) {
                    return null;
                }
                double height = this._generatedRows.height;
                double tmp = this._generatedRows.width;
                // Same save-then-enlarge order as the column branch, so _restore can undo this row
                // step.
                this.legendItemLayoutContext.rows = this._generatedRows.copy(this._generatedRows.Rows);
                this._generatedRows.enlarge();
                double rtn = tmp - this._generatedRows.width;
                // With a title at Top or Bottom, the width gain stops at the title width.
                if (this._generatedRows.width < this._itemizedLegendView().titleSize.width && (this._itemizedLegendView()._titlePosition() == GrapeCity.DataVisualization.Options.Position.Top || this._itemizedLegendView()._titlePosition() == GrapeCity.DataVisualization.Options.Position.Bottom)) {
                    rtn = tmp - this._itemizedLegendView().titleSize.width;
                }
                // Added row height is carried into the legend view's size.
                this._itemizedLegendView().size.height += this._generatedRows.height - height;
                if (rtn <= 0d) {
                    return null;
                }
                return new Size(rtn, this._itemizedLegendView().size.height);
            }
        }

        /// <summary>
        /// Undoes the latest _enlarge step by putting the saved rows or columns back and shifting
        /// the legend view's size by the width or height difference. It does nothing when no copy
        /// is saved.
        /// </summary>
        public override void _restore() {
            if (this._itemizedLegendView()._isVertical()) {
                if (this._orientation() != GrapeCity.DataVisualization.Chart.Orientation.Horizontal && this.legendItemLayoutContext.cols != default) {
                    double rtn = this._generatedColumns.width;
                    this._generatedColumns.Columns = this.legendItemLayoutContext.cols;
                    // Called after the list is replaced so the panel's width reflects the restored
                    // columns before the difference is applied.
                    this._generatedColumns.onColumChange();
                    this._itemizedLegendView().size.width += this._generatedColumns.width - rtn;
                }
            } else {
                if (this._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal && this.legendItemLayoutContext.rows != default) {
                    double tmp = this._generatedRows.height;
                    this._generatedRows.Rows = this.legendItemLayoutContext.rows;
                    this._generatedRows.onRowChange();
                    this._itemizedLegendView().size.height += this._generatedRows.height - tmp;
                }
            }
        }

        /// <summary>
        /// Reports the size of the current layout; it relies on _measure having built rows or
        /// columns for the current orientation.
        /// </summary>
        public override ISize calcInnerContentSize() {
            ISize size = default;
            switch (this._orientation()) {
                case GrapeCity.DataVisualization.Chart.Orientation.Horizontal:
                    size = new Size(this._generatedRows.width, this._generatedRows.height);
                    break;
                default:
                    size = new Size(this._generatedColumns.width, this._generatedColumns.height);
                    break;
            }
            return size;
        }

        /// <summary>
        /// Measures every visible item, records them for layout, and returns the size of the row or
        /// column layout built from them.
        /// </summary>
        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize) {
            System.Nullable<double> limitWidth = default;
            // A width limit applies only to vertical legends. A set group maximum is capped by the
            // suggested width (maximum 300, suggested 250 gives 250); otherwise a fixed group
            // width is used; otherwise there is no limit.
            if (this._itemizedLegendView()._isVertical()) {
                System.Nullable<double> groupWidth = this._itemizedLegendView()._legendListView()._groupWidth();
                System.Nullable<double> groupMaxWidth = this._itemizedLegendView()._legendListView()._groupMaxWidth();
                if (groupMaxWidth.HasValue) {
                    // With a maximum set, the maximum is capped by the suggested width.
                    limitWidth = GrapeCity.DataVisualization.TypeScript.Math.min(new System.Nullable<double>[]{groupMaxWidth, new System.Nullable<double>((double)suggestedSize.width)});
                } else if (groupWidth.HasValue) {
                    limitWidth = groupWidth;
                }
            }
            ISize measuredSize = new Size(0d, 0d);
            System.Collections.Generic.List<ILegendItemView> legendItemViews = new System.Collections.Generic.List<ILegendItemView>();
            {
                System.Collections.Generic.List<ILegendItemView>.Enumerator itemEnumerator = this._legendItemViews().GetEnumerator();
                try {
                    while (itemEnumerator.MoveNext()) {
                        ILegendItemView itemView = itemEnumerator.Current;
                        if (itemView._isVisible()) {
                            legendItemViews.push(itemView);
                            // Items whose text is clipped are measured without any bound.
                            ISize remainSize = new Size(double.MaxValue, double.MaxValue);
                            if (itemView._textOverflow() != GrapeCity.DataVisualization.Options.TextOverflow.Clip) {
                                remainSize = suggestedSize.clone();
                                // limitSize refers to the same object as remainSize, so setting
                                // its width changes the size that is passed on.
                                ISize limitSize = remainSize;
                                // Without a group limit, the plot area width bounds the text.
                                limitSize.width = limitWidth.HasValue ? (double)limitWidth.Value : this._itemizedLegendView()._getPlotAreaView()._getRectangle().width;
                                remainSize = this._itemizedLegendView()._calculateMeasureSize(render, remainSize, itemView._textOverflow());
                            }
                            itemView._measure(render, remainSize);
                        }
                    }
                }
                finally {
                    itemEnumerator.Dispose();
                }
            }
            // Stored before the layout is chosen so _layoutedLegendItemViews matches the items
            // that were just measured.
            this._layoutedItemViews = legendItemViews;
            switch (this._orientation()) {
                case GrapeCity.DataVisualization.Chart.Orientation.Horizontal:
                    // An existing layout is reused, so sizes from earlier _enlarge steps survive
                    // repeated measuring until _init clears it.
                    if (this._generatedRows == default) {
                        this._generatedRows = this._generateSymbolRow(legendItemViews);
                    }
                    measuredSize.height = this._generatedRows.height;
                    measuredSize.width = this._generatedRows.width;
                    return new _RectangleViewMetricsResult(measuredSize);
                default:
                    if (this._generatedColumns == default) {
                        this._generatedColumns = this._generateSymbolColumn(legendItemViews);
                    }
                    measuredSize.height = this._generatedColumns.height;
                    measuredSize.width = this._generatedColumns.width;
                    return new _RectangleViewMetricsResult(measuredSize);
            }
        }

        /// <summary>
        /// Places the item views inside the rectangle, working row by row for horizontal
        /// orientation and column by column otherwise. Each cell is offset by its margins and
        /// advanced by its full extent including those margins.
        /// </summary>
        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutInnerContent(render, rectangle, context);
            double left = rectangle.left;
            double top = rectangle.top;
            switch (this._orientation()) {
                case GrapeCity.DataVisualization.Chart.Orientation.Horizontal:
                    if (this._generatedRows != default) {
                        {
                            System.Collections.Generic.List<LegendItemLayoutRow>.Enumerator rowEnumerator = this._generatedRows.Rows.GetEnumerator();
                            try {
                                while (rowEnumerator.MoveNext()) {
                                    LegendItemLayoutRow row = rowEnumerator.Current;
                                    // Item views in this row receive the row's largest symbol
                                    // height through the context, so their symbols can share one
                                    // size.
                                    context._legendSymbolSize = new Size(0d, row.maxSymbolHeight);
                                    double x = left;
                                    {
                                        System.Collections.Generic.List<_LegendItemLayoutRect>.Enumerator cellEnumerator = row.items.GetEnumerator();
                                        try {
                                            while (cellEnumerator.MoveNext()) {
                                                _LegendItemLayoutRect cell = cellEnumerator.Current;
                                                IMargin margin = row.margin(cell);
                                                // Cell height is the row height minus vertical
                                                // margins: a 30-high row with margins of 4 on top
                                                // and 2 on the bottom gives a cell of 26 placed at
                                                // top + 4.
                                                cell.view._layout(render, new Rect(x + margin.left, top + margin.top, cell.width, row._height() - margin.top - margin.bottom), context);
                                                x += cell.width + margin.left + margin.right;
                                            }
                                        }
                                        finally {
                                            cellEnumerator.Dispose();
                                        }
                                    }
                                    // Rows stack downward, each starting where the previous row's
                                    // height ends.
                                    top += row._height();
                                }
                            }
                            finally {
                                rowEnumerator.Dispose();
                            }
                        }
                    }
                    break;
                default:
                    if (this._generatedColumns != default) {
                        {
                            System.Collections.Generic.List<LegendItemLayoutColumn>.Enumerator columnEnumerator = this._generatedColumns.Columns.GetEnumerator();
                            try {
                                while (columnEnumerator.MoveNext()) {
                                    LegendItemLayoutColumn column = columnEnumerator.Current;
                                    // Item views in this column receive the column's largest
                                    // symbol width through the context.
                                    context._legendSymbolSize = new Size(column.maxSymbolWidth, 0d);
                                    double y = top;
                                    {
                                        System.Collections.Generic.List<_LegendItemLayoutRect>.Enumerator cellEnumerator = column.items.GetEnumerator();
                                        try {
                                            while (cellEnumerator.MoveNext()) {
                                                _LegendItemLayoutRect cell = cellEnumerator.Current;
                                                IMargin margin = column.margin(cell);
                                                // Cell width is the column width minus horizontal
                                                // margins, and the cell keeps its own height.
                                                cell.view._layout(render, new Rect(left + margin.left, y + margin.top, column._width() - margin.left - margin.right, cell.height), context);
                                                y += cell.height + margin.top + margin.bottom;
                                            }
                                        }
                                        finally {
                                            cellEnumerator.Dispose();
                                        }
                                    }
                                    // Columns are placed left to right, each offset by the
                                    // previous column's width.
                                    left += column._width();
                                }
                            }
                            finally {
                                columnEnumerator.Dispose();
                            }
                        }
                    }
                    break;
            }
            // Cleared after layout so the symbol size of the last row or column does not stay in
            // the shared context for later users.
            context._legendSymbolSize = null;
        }
    }
}
