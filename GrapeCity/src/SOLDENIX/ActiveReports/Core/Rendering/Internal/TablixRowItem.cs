/*
 * Builds the renderer's view of one tablix body row: its height from the row definition, and a
 * cell collection whose cells are created on demand. Each cell pairs the row's data scope with one
 * column member, looked up through the tablix data, and uses the row definition's cell at that
 * column's definition index. Also provides a tab strip component that either builds its navigation
 * item and slider from a definition and data scope, or wraps parts supplied by the caller.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix;
using Tablix = GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixRowItem : RenderComponentBase, ITablixRow
    {
        private Length height;
        private IItemCollection<ITablixCell> cells;
        public TablixRowItem(Tablix tablix, TablixRow rowDef, TablixMemberScope rowScope, IItemCollection<ScopedItems.ScopedItem<ReportItemData>> columns)
        {
            // Only tablix and rowDef are checked here; rowScope and columns go straight into the
            // cell collection, whose constructor reads columns.Count.
            if (tablix == null)
            {
                throw new ArgumentNullException("tablix");
            }
            if (rowDef == null)
            {
                throw new ArgumentNullException("rowDef");
            }
            Height = rowDef.Height;
            Cells = new TablixCellCollection(tablix, rowDef, rowScope, columns);
        }
        public Length Height
        {
            get => height;
            private set => height = value;
        }
        public IItemCollection<ITablixCell> Cells
        {
            get => cells;
            private set => cells = value;
        }
        /// <summary>
        /// Holds one slot per column. A slot stays null until its cell is first requested, and the
        /// created cell is returned on later reads.
        /// </summary>
        private class TablixCellCollection : IItemCollection<ITablixCell>
        {
            private readonly Tablix tablix;
            private readonly TablixRow rowDefinition;
            private readonly TablixCellItem[] cells;
            private readonly TablixMemberScope rowScope;
            private readonly IItemCollection<ScopedItems.ScopedItem<ReportItemData>> columns;

            public TablixCellCollection(Tablix tablix, TablixRow rowDefinition, TablixMemberScope rowScope, IItemCollection<ScopedItems.ScopedItem<ReportItemData>> columns)
            {
                this.tablix = tablix;
                this.rowDefinition = rowDefinition;
                this.rowScope = rowScope;
                this.columns = columns;
                // The array length is fixed by the column count at construction, and Count reports
                // this length.
                cells = new TablixCellItem[this.columns.Count];
            }

            public System.Collections.Generic.IEnumerator<ITablixCell> GetEnumerator()
            {
                // Enumeration goes through the indexer, so a full pass creates every cell not yet
                // created.
                for (var i = 0; i < Count; i++)
                {
                    yield return this[i];
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            public int Count => cells.Length;

            public ITablixCell this[int index]
            {
                get
                {
                    // Bounds are checked against the column collection that the array was sized
                    // from.
                    if (0 > index || index >= columns.Count)
                    {
                        throw new ArgumentOutOfRangeException("index");
                    }
                    if (cells[index] != null)
                    {
                        return cells[index];
                    }
                    var column = columns[index].Member;
                    // The column position selects the cache slot, while the column member's
                    // DefIndex selects which cell definition of the row is used.
                    var defIndex = column.DefIndex;
                    // The cell's data scope is the intersection of this row's scope and the column
                    // member, as resolved by the tablix data.
                    var cellScope = tablix.Data.GetCell(rowScope, column);
                    var cell = new TablixCellItem(tablix.Program.RenderingContext, rowDefinition.TablixCells[defIndex], cellScope);
                    return cells[index] = cell;
                }
            }
        }
    }

    internal class TabStripItem : ITabStrip
    {
        private INavigationItem navigationItem;
        private ISlider slider;
        public TabStripItem(IReportRenderingContext context, TabStrip definition, IDataScopeInternal dataScope)
        {
            // The navigation item is built in the given data scope, while the slider is built from
            // its definition alone.
            NavigationItem = new NavigationItemData(context, definition.NavigationItem, dataScope);
            Slider = new SliderItem(definition.Slider);
        }
        public TabStripItem(INavigationItem navigationItem, ISlider slider)
        {
            // Wraps parts that were already created, without reading any definition.
            NavigationItem = navigationItem;
            Slider = slider;
        }

        public INavigationItem NavigationItem
        {
            get => navigationItem;
            private set => navigationItem = value;
        }

        public ISlider Slider
        {
            get => slider;
            private set => slider = value;
        }
    }
}
