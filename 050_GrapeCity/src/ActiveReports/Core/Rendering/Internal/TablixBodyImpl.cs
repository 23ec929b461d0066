/*
 * Presents a tablix body as rendered columns and rows, built from the owner's definition and its
 * runtime column and row leaf members. Columns and rows are created on first access and cached, so
 * later reads return the same collections. Each path first checks that the number of column or row
 * definitions equals the number of leaf members in the matching definition hierarchy. It then maps
 * each runtime leaf to the definition at its DefIndex. Rows receive the cached column items so
 * that each row can pair its cells with the columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix;
using Tablix = GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixBodyImpl : ITablixBody
    {
        private readonly Tablix owner;
        private IItemCollection<ITablixColumn> columnCollection;
        private IItemCollection<ITablixRow> rowCollection;
        private IItemCollection<TablixItem<RenderedTablixColumn>> columnItems;

        public TablixBodyImpl(Tablix owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Projects the cached column items to their runtime objects; the first read forces
        /// ColumnItems and can throw its validation exception.
        /// </summary>
        public IItemCollection<ITablixColumn> ColumnCollection => columnCollection ??
                                                                  (columnCollection = ColumnItems
                                                                      .Select(c => c.RuntimeObject)
                                                                      .ToItemCollection());

        public IItemCollection<ITablixRow> RowCollection => rowCollection ??
                                                            (rowCollection = CreateRows().ToLazyItemCollection());

        private IItemCollection<TablixItem<RenderedTablixColumn>> ColumnItems
        {
            get
            {
                if (columnItems != null)
                    return columnItems;

                // Leaves are counted from the definition hierarchy, not from the runtime
                // ColumnLeafs, so the check compares definitions with the declared structure.
                var columnDefs = owner.Definition.TablixBody.TablixColumns;
                var leafs = owner.Definition.TablixColumnHierarchy.TablixMembers
                    .CollectLeafNodes(member => member.IsLeaf(), member => member.TablixMembers).ToList();
                if (columnDefs.Count != leafs.Count)
                    throw new Exception("Validation: Expected the same number of column definitions and leaf members");

                return columnItems = owner.ColumnLeafs
                    .Select(cl => new TablixItem<RenderedTablixColumn>
                    {
                        RuntimeObject = new RenderedTablixColumn(columnDefs[cl.DataMember.DefIndex]),
                        Member = cl.DataMember
                    }).ToItemCollection();
            }
        }

        public bool IgnoreCellPageBreaks => false;

        private IEnumerable<ITablixRow> CreateRows()
        {
            var rowDefs = owner.Definition.TablixBody.TablixRows;
            var leafs = owner.Definition.TablixRowHierarchy.TablixMembers
                .CollectLeafNodes(member => member.IsLeaf(), member => member.TablixMembers).ToList();
            if (rowDefs.Count != leafs.Count)
                throw new Exception("Validation: Expected the same number of row definitions and leaf members");

            // Select is deferred, so each RenderedTablixRow is constructed only when the sequence
            // is enumerated.
            return owner.RowLeafs.Select(rl =>
                new RenderedTablixRow(owner, rowDefs[rl.DataMember.DefIndex], rl.DataMember, ColumnItems));
        }

        internal struct TablixItem<T>
        {
            public T RuntimeObject;
            public TablixDataMember Member;
        }
    }
}
