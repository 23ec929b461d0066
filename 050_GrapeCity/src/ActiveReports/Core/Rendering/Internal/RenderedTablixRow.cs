/*
 * Exposes a tablix body row for rendering: its height from the row definition and a cell
 * collection with one slot per column. A cell is built the first time its index is read. The
 * column's data member selects the cell definition and, together with the row member, the data
 * context from the tablix data. The cell is then cached, so later reads return the same instance.
 * Enumeration goes through the indexer, so it fills the cache as well.
 */
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
    internal sealed class RenderedTablixRow : RenderComponent, ITablixRow
    {
        /// <summary>
        /// Only tablix and rowDef are null-checked here. The columns collection must also be
        /// non-null, because its Count sizes the cell cache.
        /// </summary>
        public RenderedTablixRow(Tablix tablix, TablixRow rowDef, TablixDataMember rowMember, IItemCollection<TablixBodyImpl.TablixItem<RenderedTablixColumn>> columns)
        {
            if (tablix == null)
            {
                throw new ArgumentNullException("tablix");
            }

            if (rowDef == null)
            {
                throw new ArgumentNullException("rowDef");
            }
            this.Height = rowDef.Height;
            this.Cells = new TablixCellCollection(tablix, rowDef, rowMember, columns);
        }

        #region ITablixRow Members
        public Length Height
        {
            get;
            private set;
        }

        public IItemCollection<ITablixCell> Cells { get; private set; }
        #endregion

        #region Private Types
        private class TablixCellCollection : IItemCollection<ITablixCell>
        {
            public TablixCellCollection(Tablix tablix, TablixRow rowDef, TablixDataMember rowMember, IItemCollection<TablixBodyImpl.TablixItem<RenderedTablixColumn>> columns)
            {
                this.tablix = tablix;
                this.rowDef = rowDef;
                this.rowMember = rowMember;
                this.columns = columns;
                // Count reports this array length, so it reflects the number of columns at
                // construction.
                cellCache = new RenderedTablixCell[this.columns.Count];
            }

            private readonly Tablix tablix;
            private readonly TablixRow rowDef;
            private readonly RenderedTablixCell[] cellCache; //A cell for every column
            private readonly TablixDataMember rowMember;
            private readonly IItemCollection<TablixBodyImpl.TablixItem<RenderedTablixColumn>> columns;

            #region IReadOnlyList<ITablixCell> Members

            public int Count
            {
                get { return cellCache.Length; }
            }

            public ITablixCell this[int index]
            {
                get
                {
                    // The index is checked against the live column collection before the cache is
                    // touched.
                    if (0 > index || index >= this.columns.Count)
                        throw new ArgumentOutOfRangeException("index");

                    if (cellCache[index] != null)
                        return cellCache[index];

                    var columnDataMember = this.columns[index].Member;

                    // DefIndex points into the row definition's TablixCells. The cell definition
                    // is chosen by this index, not by the column's display position.
                    var columnDef = columnDataMember.DefIndex;
                    // The data context is the intersection of this row's member and the column's
                    // member.
                    var dataContext = this.tablix.Data.GetCell(this.rowMember, columnDataMember);
                    var cell = new RenderedTablixCell(this.tablix.Program.RenderingContext, this.rowDef.TablixCells[columnDef], dataContext);
                    // The assignment stores the new cell and also returns it.
                    return cellCache[index] = cell;
                }
            }
            #endregion

            #region IEnumerable<ITablixCell> Members

            /// <summary>
            /// Cells are yielded one at a time, so partial enumeration creates only the cells it
            /// reaches.
            /// </summary>
            public IEnumerator<ITablixCell> GetEnumerator()
            {
                for (int i = 0; i < this.Count; i++)
                {
                    yield return this[i];
                }
            }
            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
            #endregion
        }
        #endregion Private Types
    }
}
